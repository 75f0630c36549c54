/*
 * Lists the user's orders and shows one order's details. GetOrder sets the state filter and
 * GetNetOrder posts it with the search text to GlobalClass.NetworkApi; the XML reply becomes
 * OrderData items for OPage. ShowInformation swaps to the detail window and asks for "orderinfo"
 * on the clicked item, whose GameObject name is the order id. The header fields are filled from
 * the item's ManageOrderBase, and the CreatProducts coroutine builds product rows and then closes
 * the waiting box. The detail load stores OrderItem, PayUrl, OrderNumber and BigImage, and Pay,
 * UpdateItemState and ShowBigImage read them back later. Start caches the detail text references,
 * so it must run before any detail method.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class ManageOrderAdmin : MonoBehaviour
{
    public InputField SelectInput;
    public OrderPage OPage;
    public Text TypeText;
    public GameObject NullText;

    public RectTransform ProductList;
    public GameObject OrderWindows;
    public GameObject OrderInformation;
    private string BigImage;     //存放订单封面大图地址
    private Image SceneImage;
    private Text NumberText;
    private Text TimeText;
    private Text WayText;
    private Text OtherExpensesText;
    private Text ProductTotalText;
    private Text TotalText;
    private Text PayText;
    private Text StateText;
    private Text NameAndPhoneText;
    private Text AddressText;
    private Text NoteText;
    private GameObject PayBtn;

    /// <summary>
    /// Current state filter sent as "state": "all" or a code "0" to "8".
    /// </summary>
    public string State = "all";
    /// <summary>
    /// Last search text sent through Select, kept so an unchanged query does not refetch.
    /// </summary>
    private string SelectText = string.Empty;
    /// <summary>
    /// Set from the PayUrl attribute of an orderinfo reply; if a reply lacks that attribute, the
    /// previous value is kept.
    /// </summary>
    private string PayUrl = string.Empty;
    /// <summary>
    /// Encoded order number of the order in the detail view, posted by Pay as field "c".
    /// </summary>
    private string OrderNumber = string.Empty;
    /// <summary>
    /// The list row whose details are open; UpdateItemState and the pay callback use it.
    /// </summary>
    private GameObject OrderItem;

    void Start()
    {
        // Every detail reference is found by a fixed path under OrderInformation, so renaming a
        // child in the prefab breaks these lookups.
        SceneImage = OrderInformation.transform.Find("OrderPanel/Product/SceneImage").GetComponent<Image>();
        NumberText = OrderInformation.transform.Find("OrderPanel/Other/NumberText").GetComponent<Text>();
        TimeText = OrderInformation.transform.Find("OrderPanel/Other/TimeText").GetComponent<Text>();
        WayText = OrderInformation.transform.Find("OrderPanel/Other/WayText").GetComponent<Text>();
        OtherExpensesText = OrderInformation.transform.Find("OrderPanel/Other/OtherExpensesText").GetComponent<Text>();
        ProductTotalText = OrderInformation.transform.Find("OrderPanel/Other/ProductTotalText").GetComponent<Text>();
        TotalText = OrderInformation.transform.Find("OrderPanel/Other/TotalText").GetComponent<Text>();
        PayText = OrderInformation.transform.Find("OrderPanel/Other/PayText").GetComponent<Text>();
        StateText = OrderInformation.transform.Find("OrderPanel/Other/StateText").GetComponent<Text>();
        NameAndPhoneText = OrderInformation.transform.Find("OrderPanel/Other/NameAndPhoneText").GetComponent<Text>();
        AddressText = OrderInformation.transform.Find("OrderPanel/Other/AddressText").GetComponent<Text>();
        NoteText = OrderInformation.transform.Find("OrderPanel/Other/NoteText").GetComponent<Text>();

        PayBtn = OrderInformation.transform.Find("OrderPanel/Product/PayBtn").gameObject;
    }

    /// <summary>
    /// Turns a state code into its display label; any code not listed gives an empty string.
    /// </summary>
    string ConversionState(string _orderState)
    {
        string OrderState = string.Empty;
        switch (_orderState)
        {
            case "all":
                OrderState = "全部订单";
                break;
            case "0":
                OrderState = "订单确认中";
                break;
            case "1":
                OrderState = "未付款";
                break;
            case "2":
                OrderState = "已付款";
                break;
            case "3":
                OrderState = "处理中";
                break;
            case "4":
                OrderState = "已发货";
                break;
            case "5":
                OrderState = "已收货";
                break;
            case "6":
                OrderState = "退货";
                break;
            case "7":
                OrderState = "已完成";
                break;
            case "8":
                OrderState = "异常订单";
                break;
        }
        return OrderState;
    }

    public void GetOrder(string _state)
    {
        State = _state;
        TypeText.text = "当前分类：" + ConversionState(_state);
        GetNetOrder();
    }

    void GetNetOrder()
    {
        // Request fields: action "orderlist", user name, state filter, the live search box text,
        // and a fixed type of "1".
        WWWForm form = new WWWForm();
        form.AddField("a", "orderlist");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("state", State);
        form.AddField("select", SelectInput.text);

        form.AddField("type", "1");

        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("获取数据中...", www, delegate(WWW WWWResult)
        {
            // The waiting box is closed first, so it also goes away on a network error or a parse
            // failure.
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(WWWResult.text);

                    // Each child of the root "note" is one order whose data is carried in
                    // attributes. A missing attribute makes Attributes[...] null, so .Value
                    // throws, the catch shows the server-fault message, and OPage is not updated.
                    XmlNodeList xmlNodeList = xmldoc.SelectSingleNode("note").ChildNodes;
                    ArrayList list = new ArrayList();

                    // The empty-list hint shows exactly when the reply has no orders.
                    NullText.SetActive(xmlNodeList.Count == 0);

                    foreach (XmlNode node in xmlNodeList)
                    {
                        string oid = node.Attributes["id"].Value;
                        string orderid = node.Attributes["orderid"].Value;
                        string time = node.Attributes["time"].Value;
                        string total = node.Attributes["total"].Value;
                        string paid = node.Attributes["paid"].Value;
                        string state = node.Attributes["state"].Value;
                        string shipping = node.Attributes["shipping"].Value;
                        string remaks = node.Attributes["remaks"].Value;
                        string minthumb = node.Attributes["minthumb"].Value;
                        string thumb = node.Attributes["thumb"].Value;
                        string username = node.Attributes["username"].Value;
                        string phone = node.Attributes["phone"].Value;
                        string address = node.Attributes["address"].Value;
                        list.Add(new OrderData(oid, orderid, time, total, paid, state, shipping, remaks, minthumb, thumb, username, phone, address));
                    }

                    OPage.SetItems(list);
                }
                catch
                {
                    UguiMessageBox.Show("提示", "服务器故障，请重试");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接失败");
            }
        });
    }

    public void UpdateDate()
    {
        // Started by name as a coroutine, so this reuses GetNetOrder with the current State and
        // search text.
        StartCoroutine("GetNetOrder");
    }

    public void Select(InputField InputText)
    {
        // Only refetches when the query has changed, so submitting the same text twice sends one
        // request.
        if (InputText.text != this.SelectText)
        {
            SelectText = InputText.text;
            UpdateDate();
        }
    }

    #region 详细信息

    public void ShowInformation(GameObject Item)
    {
        // Hides the list and shows the detail window before the request, so the fields are blank
        // until the reply arrives.
        OrderWindows.SetActive(false);
        OrderInformation.SetActive(true);
        GetOrderInformation(Item);
    }

    void GetOrderInformation(GameObject Item)
    {
        OrderItem = Item;

        WWWForm form = new WWWForm();
        form.AddField("a", "orderinfo");
        // The row's GameObject name is used as the order id.
        form.AddField("id", Item.name);

        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("获取数据中...", www, delegate(WWW WWWResult)
        {
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(WWWResult.text);

                XmlNode xmlNote = xmldoc.SelectSingleNode("note");

                // PayUrl is optional in the reply.
                if (xmlNote.Attributes["PayUrl"] != null)
                {
                    this.PayUrl = xmlNote.Attributes["PayUrl"].Value;
                }

                XmlNodeList xmlNodeList = xmldoc.SelectSingleNode("note").ChildNodes;
                ManageOrderBase manageBase = Item.GetComponent<ManageOrderBase>();

                // When the server reports a State, the list data and the row are updated to match.
                if (xmlNote.Attributes["State"] != null)
                {
                    UpdateItemState(OrderItem, xmlNote.Attributes["State"].Value);
                }

                // "type" decides how CreatProducts builds rows: "0" uses the local product
                // catalogue, and any other value uses data sent in each row node.
                string type = xmlNote.Attributes["type"].Value;
                // Encodes the order number with PayKey; Pay posts the result as field "c".
                this.OrderNumber = GlobalClass.DESEnCodePHP(manageBase.OrderNumber, GlobalClass.PayKey);
                SceneImage.sprite = manageBase.MinImage;
                NumberText.text = "订单编号：" + manageBase.OrderNumber;
                TimeText.text = "下单时间：" + manageBase.OrderTime;
                WayText.text = "提货方式：" + manageBase.OrderWay;
                // Amounts are parsed as floats and shown with two decimals; for example, "12.5"
                // shows as "12.50".
                TotalText.text = "合计(元)：" + float.Parse(manageBase.OrderTotal).ToString("0.00");
                StateText.text = "订单状态：" + ConversionState(manageBase.OrderState);

                // States "0" and "1" still need payment, so the pay button is shown and the amount
                // is labelled as due; otherwise it is labelled as actually paid.
                if (manageBase.OrderState == "0" || manageBase.OrderState == "1")
                {
                    PayBtn.SetActive(true);
                    PayText.text = "需付款(元)：" + float.Parse(manageBase.OrderPay).ToString("0.00");
                }
                else
                {
                    PayBtn.SetActive(false);
                    PayText.text = "实际付款(元)：" + float.Parse(manageBase.OrderPay).ToString("0.00");
                }
                NameAndPhoneText.text = "姓名：" + manageBase.CustomerName + "       联系电话：" + manageBase.CustomerPhone;
                AddressText.text = "地址：" + manageBase.CustomerAddress;
                this.BigImage = manageBase.BigImage;

                // The waiting box stays open on success until CreatProducts closes it after the
                // last image loads.
                StartCoroutine(CreatProducts(type, xmlNodeList, manageBase.OrderTotal));
            }
            else
            {
                UguiWaitingBox.Close();
                UguiMessageBox.Show("提示", "网络连接错误");
            }
        });
    }

    /// <summary>
    /// Finds the OrderData whose OrderId equals OrderItem's name, sets its state, and writes the
    /// copy back into OPage.Items so stored list data and the row's display agree.
    /// </summary>
    void UpdateItemState(GameObject Item, string State)
    {
        for (int i = 0; i < OPage.Items.Count; i++)
        {
            OrderData Data = (OrderData)OPage.Items[i];
            if (Data.OrderId == OrderItem.name)
            {
                Data.OrderState = State;           
                OPage.Items[i] = Data;

                OrderItem.GetComponent<ManageOrderBase>().SetState(State);
                break;
            }
        }
    }

    /// <summary>
    /// Builds one row per "pro" node in reply order. Each image load yields, so rows are filled one
    /// after another and the coroutine spans several frames.
    /// </summary>
    IEnumerator CreatProducts(string Type, XmlNodeList nodes, string Total)
    {
        WWW LoadTexture = null;
        foreach (XmlNode node in nodes)
        {
            if (node.Name == "pro")
            {
                string ProductId = node.Attributes["proid"].Value;
                // Type "0" rows come from GlobalClass.ProductDictionary. A product id not in the
                // dictionary adds no row.
                if (Type == "0")
                {
                    if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
                    {
                        ProductData Data = GlobalClass.ProductDictionary[ProductId];
                        GameObject go = Instantiate(Resources.Load("Manage/OrderProductBase")) as GameObject;
                        go.name = ProductId;
                        go.transform.SetParent(this.ProductList, false);
                        go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + Data.Name + "\n规格：" + Data.Size;
                        go.transform.Find("PeiceText").GetComponent<Text>().text = node.Attributes["price"].Value;
                        go.transform.Find("SumText").GetComponent<Text>().text = node.Attributes["number"].Value;
                        go.transform.Find("NoteText").GetComponent<Text>().text = node.Attributes["remaks"].Value;

                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(Data.Image));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                        }
                        // A failed image load still gets the click handler; only the sprite is
                        // left unset.
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                    }
                }
                else
                {
                    // Rows for other types take title, extra text and an image URL from the node's
                    // attributes instead of the local catalogue.
                    GameObject go = Instantiate(Resources.Load("Manage/VIPOrderProductBase")) as GameObject;
                    go.name = ProductId;
                    go.transform.SetParent(this.ProductList, false);
                    go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + node.Attributes["title"].Value;
                    go.transform.Find("PeiceText").GetComponent<Text>().text = node.Attributes["price"].Value;
                    go.transform.Find("SumText").GetComponent<Text>().text = node.Attributes["number"].Value;
                    go.transform.Find("NoteText").GetComponent<Text>().text = node.Attributes["remaks"].Value;
                    go.transform.Find("ZengZhiText").GetComponent<Text>().text = node.Attributes["contemt"].Value;

                    LoadTexture = new WWW(node.Attributes["src"].Value);
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                    }
                    go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                }
            }
            else if (node.Name == "xml")
            {
                // The "xml" node holds the extra charge. Product total is the order total minus
                // that charge; for example, total "120" and other "20" gives "100.00".
                OtherExpensesText.text = "其他费用(元)：" + float.Parse(node.Attributes["other"].Value).ToString("0.00");
                ProductTotalText.text = "产品总价(元)：" + (float.Parse(Total) - float.Parse(node.Attributes["other"].Value)).ToString("0.00");
                NoteText.text = "备注：" + node.Attributes["remaks"].Value;
            }
        }
        // Closes the waiting box opened in GetOrderInformation once every row is built.
        UguiWaitingBox.Close();
    }

    public void Pay()
    {
        WWWForm form = new WWWForm();
        form.AddField("c", OrderNumber);
        Debug.Log(OrderNumber);
        WWW www = new WWW(PayUrl, form);
        UguiWaitingBox.Show("处理中...", www, delegate(WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                // The reply is "code*payload". For example, "1*abc" gives code "1" and passes
                // "abc" to PayController, while "-1*message" shows the message. Other codes do
                // nothing.
                string[] parts = WWWResult.text.Trim().Split('*');
                switch (parts[0])
                {
                    case "1":
                        if (parts[1] != string.Empty)
                        {
                            PayController.Show(parts[1], this.OrderNumber, delegate(string oid, bool success)
                            {
                                // On success the detail view and the list row both switch to state
                                // "2" and the pay button is hidden.
                                if (success)
                                {
                                    this.StateText.text = "订单状态：" + ConversionState("2");
                                    PayBtn.SetActive(false);
                                    UpdateItemState(OrderItem, "2");
                                }
                            });
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "服务器出错");
                        }
                        break;

                    case "-1":
                        UguiMessageBox.Show("提示", parts[1]);
                        break;
                }
            }
        });
    }

    void ShowProduct(Button Btn)
    {
        // The clicked image is a child of its row, and the row is named by product id, so the
        // parent's name is the lookup key. Ids not in the catalogue, such as rows from other
        // types, show nothing.
        string id = Btn.transform.parent.name;
        if (GlobalClass.ProductDictionary.ContainsKey(id))
        {
            ProductData Data = GlobalClass.ProductDictionary[id];
         
            string productCode = Data.Name;
            string productSize = Data.Size;
            string productInfor = string.Empty;
            // Code and size are each added only when non-empty, so the caption may have either
            // part, both or neither.
            if (!string.IsNullOrEmpty(productCode))
            {
                productInfor = "产品编号：" + productCode + "        ";
            }
            if (!string.IsNullOrEmpty(productSize))
            {
                productInfor += "产品尺寸：" + productSize;
            }
          
            string image = "file://" + GlobalClass.EscapeURL(Data.BigImage);
   
            uguiShowProduct.Show(image, productInfor);
        }
    }

    public void ShowBigImage()
    {
        uguiShowProduct.Show(BigImage, string.Empty);
    }

    public void CloseInformation()
    {
        // Resets every detail field, removes product rows and returns to the list, so the next
        // ShowInformation starts empty.
        SceneImage.sprite = null;
        NumberText.text = string.Empty;
        TimeText.text = string.Empty;
        WayText.text = string.Empty;
        ProductTotalText.text = string.Empty;
        TotalText.text = string.Empty;
        PayText.text = string.Empty;
        NameAndPhoneText.text = string.Empty;
        StateText.text = string.Empty;
        AddressText.text = string.Empty;
        BigImage = string.Empty;
        OtherExpensesText.text = string.Empty;
        NoteText.text = string.Empty;

        ClearList(ProductList);
        Resources.UnloadUnusedAssets();

        OrderWindows.SetActive(true);
        PayBtn.SetActive(false);
        OrderInformation.SetActive(false);
    }

    void ClearList(RectTransform List)
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same while this
        // loop runs and every child is reached.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching removes the doomed rows from the hierarchy right away, so new rows are not
        // laid out next to them before they are destroyed.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    #endregion
    //调用语音    
    public void ASR(InputField CallBackField)
    {
        // Hands the input field to ASRController, which fills it with recognised speech.
        ASRController.Show(CallBackField);
    }
}
