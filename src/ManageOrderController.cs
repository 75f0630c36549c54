/*
 * Runs the order screen for one plan folder. SetOrderInformation starts CreatOrder, which loads
 * the folder's scene image and ProgramList.xml and builds one product row per distinct product id.
 * Row price changes, deletions, and the other-expenses field all feed CalculateTotal, which keeps
 * OrderTotal and the total label current. Customer details come from manual entry, the customer
 * picker, or a scanned XML reply, and are held in the Customer fields. Sumbit checks the order,
 * SumbitNetWork posts it, and Pay handles the payment reply. The component references cached in
 * Start must be set before any other method runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml;

public class ManageOrderController : MonoBehaviour {
    /// <summary>
    /// Holds the first instance created; Awake never replaces it, so any later copies are not
    /// reachable through it.
    /// </summary>
    public static ManageOrderController Init;

    public RectTransform PlanWindows;
    public RectTransform OrderWindows;
    
    private Image SceneImage;
    private RectTransform ProductList;
    private ScrollRect ProductScrollRect;
    private Toggle DeleteProductSwitch;
    private InputField OtherExpenses;
    private Text Total;
    private InputField NameInput;
    private InputField PhoneInput;
    private InputField AddressInput;
    private InputField NoteInput;
    private Text AddressText;
    private GameObject AddressEdit;
    private GameObject AddressInformation;

    [HideInInspector]
    public string CustomerName;
    [HideInInspector]
    public string CustomerPhone;
    [HideInInspector]
    public string CustomerAddress;
    [HideInInspector]
    public double OrderTotal;

    /// <summary>
    /// Plan folder set by SetOrderInformation; ShowSceneImage, SumbitNetWork and SaveToPicture read
    /// SceneImage.jpg and ProgramList.xml from it.
    /// </summary>
    private string PlanPath = string.Empty;
    private string SceneNumber = string.Empty;
    /// <summary>
    /// Shipping choice sent as the "shipping" field; ChangeWay sets it to the name of the selected
    /// toggle's GameObject.
    /// </summary>
    public string Way = "0";
    /// <summary>
    /// Encrypted order id created in the payment prompt and read again by Pay once the payment
    /// reply arrives.
    /// </summary>
    private string OId = string.Empty;

    public string NetAddressUrl;

    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each lookup is a path under OrderWindows, so renaming or moving a child in the prefab
        // makes Find return null and the GetComponent call fail here.
        SceneImage = OrderWindows.Find("Product/SceneImage").GetComponent<Image>();
        ProductList = OrderWindows.Find("Product/ProductPanel/Viewport/List").GetComponent<RectTransform>();
        ProductScrollRect = OrderWindows.Find("Product/ProductPanel").GetComponent<ScrollRect>();
        DeleteProductSwitch = OrderWindows.Find("Product/ProductEditor/DeleteProductBtn").GetComponent<Toggle>();
        OtherExpenses = OrderWindows.Find("Other/Expenses/ExpensesInputField").GetComponent<InputField>();
        Total = OrderWindows.Find("Other/Total/TotalText").GetComponent<Text>();
        NameInput = OrderWindows.Find("Other/Address/AddressEditor/NameInputField").GetComponent<InputField>();
        PhoneInput = OrderWindows.Find("Other/Address/AddressEditor/PhoneInputField").GetComponent<InputField>();
        AddressInput = OrderWindows.Find("Other/Address/AddressEditor/AddressInputField").GetComponent<InputField>();
        NoteInput = OrderWindows.Find("Other/NoteInputField").GetComponent<InputField>();
        AddressText = OrderWindows.Find("Other/Address/AddressInformation/AddressText").GetComponent<Text>();
        AddressEdit = OrderWindows.Find("Other/Address/AddressEditor").gameObject;
        AddressInformation = OrderWindows.Find("Other/Address/AddressInformation").gameObject;
    }

    public void CloseOrderWindows()
    {
        // Puts every field back to its empty state so that the next SetOrderInformation starts a
        // clean order.
        SceneImage.sprite = null;
        ClearList(ProductList);
        DeleteProductSwitch.isOn = false;
        OtherExpenses.text = "0";
        Total.text = string.Empty;
        NameInput.text = string.Empty;
        PhoneInput.text = string.Empty;
        AddressInput.text = string.Empty;
        NoteInput.text = string.Empty;
        CustomerName = CustomerPhone = CustomerAddress = string.Empty;
        OrderTotal = 0;
        // Also hides the address summary and shows the editor; Sumbit reads the summary's active
        // state as "address confirmed".
        EditAddress();

        OrderWindows.gameObject.SetActive(false);
        PlanWindows.gameObject.SetActive(true);
    }

    public void SetNetInformation(string URL)
    {
        NetAddressUrl = URL;
    }

    private void ClearList(RectTransform List)
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every index is visited.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching right away makes childCount zero at once, so CalculateTotal or a rebuild in
        // the same frame does not count rows that are still waiting to be destroyed.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    public void OtherExpensesEndEdit()
    {
        // An empty field becomes "0" because CalculateTotal parses this text with double.Parse.
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }

    public void OtherExpensesEdit()
    {
        // Keeps at most two decimals: "12.345" has its point at index 2, which is less than 6 - 2
        // = 4, so the text becomes Substring(0, 5) = "12.34".
        if (OtherExpenses.text.Contains(".") && OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
        {
            OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
        }

        // Drops one leading zero unless a point follows it: "05" becomes "5", while "0.5" is left
        // as it is.
        if (OtherExpenses.text.Length > 1 && OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")
        {
            OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
        }
    }

    private void ShowProduct(Button Btn)
    {
        // The clicked button sits on the row's ProductImage child, and the row is named after its
        // product id, so the parent's name is the dictionary key.
        string uuid = Btn.transform.parent.name;
        string showUrl = string.Empty;
        string Information = string.Empty;

        if (GlobalClass.ProductDictionary.ContainsKey(uuid))
        {
            ProductData data = GlobalClass.ProductDictionary[uuid];
            string productCode = data.Name;
            string productSize = data.Size;
            if (!string.IsNullOrEmpty(productCode))
            {
                Information = "产品编号：" + productCode + "        ";
            }
            if (!string.IsNullOrEmpty(productSize))
            {
                Information += "产品尺寸：" + productSize;
            }
            // Shows the large image, while the list rows use data.Image at 60 by 60.
            showUrl = "file://" + GlobalClass.EscapeURL(data.BigImage);
            uguiShowProduct.Show(showUrl, Information);
        }
    }

    public void ShowSceneImage()
    {
        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(PlanPath + "/SceneImage.jpg"), "场景编号：" + SceneNumber);
    }


    public void SetOrderInformation(string _PlanName, string _SceneNumber, string _PlanPath)
    {
        PlanPath = _PlanPath;
        SceneNumber = _SceneNumber;
        // The coroutine finishes after this call returns; OrderWindows is activated only once the
        // list has been built.
        StartCoroutine(CreatOrder(_PlanName, _PlanPath));
    }

    IEnumerator CreatOrder(string planName, string planPath)
    {
        UguiWaitingBox.Show("信息采集中...");
        // Waits one frame so the waiting box can draw before the file loads start.
        yield return null;

        string imageurl = "file://" + GlobalClass.EscapeURL(planPath + "/SceneImage.jpg");
        WWW LoadTexture = new WWW(imageurl);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Scales the image to a fixed width of 200 while keeping its aspect ratio, so a 1000
            // by 500 texture gives a height of 500 * 200 / 1000 = 100.
            int height = Mathf.FloorToInt(LoadTexture.texture.height * 200f / LoadTexture.texture.width);
            SceneImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, height, true, true, false);
        }
        // Removes rows left from any previous order before the new rows are added.
        ClearList(ProductList);

        string xmlpath = planPath + "/ProgramList.xml";
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            XmlNode node;
            Hashtable Products = new Hashtable();

            #region 创建列表
            foreach (XmlNode xn in nodes)
            {
                node = xn;
                if (node.Name == "product")
                {
                    // Only the part before the first '*' is the id, so "abc*2" and "abc*5" both
                    // map to "abc" and share one row.
                    string ProductId = node.Attributes["name"].Value.Split('*')[0];

                    // The id is recorded before the dictionary lookup and the parent check, so a
                    // repeated, unknown or skipped id is looked at only once.
                    if (!Products.Contains(ProductId))
                    {
                        Products.Add(ProductId, null);
                        if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
                        {
                            ProductData data = GlobalClass.ProductDictionary[ProductId];
                            // Products under GlobalClass.UserProductPid get no row.
                            if (data.ParentId == GlobalClass.UserProductPid)
                            {
                                continue;
                            }
                            GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                            go.name = ProductId;
                            go.transform.SetParent(ProductList,false);
                            go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;
                            imageurl = "file://" + GlobalClass.EscapeURL(data.Image);
                            LoadTexture = new WWW(imageurl);
                            // Each row's thumbnail is awaited in turn, so rows appear one at a
                            // time while the waiting box stays open.
                            yield return LoadTexture;
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                            }
                            go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                            go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                            go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                            // An empty price is shown and parsed as "0"; any other value must
                            // parse as a float.
                            string Price = data.Price == string.Empty ? "0" : data.Price;
                            go.transform.Find("PriceInputField").GetComponent<InputField>().text = Price;
                            go.GetComponent<OrderProduct>().Price = float.Parse(Price);
                        }
                    }
                }
            }
            #endregion

            UguiWaitingBox.Close();
            OrderWindows.gameObject.SetActive(true);
            // The total is computed once here after all rows exist, because the prices above are
            // set directly on the rows.
            CalculateTotal();
        }
        else
        {
            UguiWaitingBox.Close();
            UguiMessageBox.Show("提示", LoadXml.error, UguiMessageButtonStyle.Ok, (UguiMessageButton MessageButton) => 
            {
                // When the XML cannot be read, the order window stays hidden and confirming the
                // message shows the plan window again.
                PlanWindows.gameObject.SetActive(true);
            });
        }
    }

    public void CalculateTotal()
    {
        double SumPrice = 0;
        // Adds up price times quantity for every row, then adds other expenses: two rows at 12.5×2
        // and 3×1 with expenses "4" give 32.00.
        for (int i = 0; i < ProductList.childCount; i++)
        {
            double ProductPrice = ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
            int ProductSum = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            SumPrice += ProductPrice * ProductSum;
        }
        SumPrice += double.Parse(OtherExpenses.text);

        // The label is rounded to two decimals, while OrderTotal keeps the full double that is
        // later sent as "total".
        Total.text = SumPrice.ToString("0.00");
        OrderTotal = SumPrice;
    }

    public void ChangeWay(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected toggle is made non-interactable so it cannot be clicked off again, and
            // its name becomes the shipping value.
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void SwitchDeleteProduct(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // Delete mode changes the toggle's ColorAnim normal color and shows or hides the
            // DeletePanel on every row.
            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(true);
            }
        }
        else
        {
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
            for (int i = 0; i < ProductList.childCount; i++)
            {
                ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(false);

            }
        }
    }

    private void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The button's grandparent is the row. Taking the row out of ProductList before
                // the deferred Destroy means CalculateTotal on the next line no longer counts it.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }

    public void SelectCustomer()
    {
        CustomerViewer.Show(delegate(string[] Results)
        {
            // The picker returns name, phone and address in that order.
            SetAddress(Results[0], Results[1], Results[2]);
        });
    }

    public void AddCustomer()
    {
        // The checks run in the order name, phone, address, and only the first empty field is
        // reported.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                    {
                        // Either answer applies the entered details to the order and shows the
                        // summary; only Ok also saves the customer to the server list.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);

                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            AddCustomer(CustomerName, CustomerPhone, CustomerAddress);
                        }
                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入地址");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请输入联系电话");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入姓名");
        }
    }

    private void AddCustomer(string cName, string cPhone, string cAddress)
    {
        // Posts to GlobalClass.NetworkApi with the action "addcustomer" and the current user name.
        WWWForm form = new WWWForm();
        form.AddField("a", "addcustomer");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("customername", cName);
        form.AddField("customerphone", cPhone);
        form.AddField("customeraddress", cAddress);
        WWW addcustomer = new WWW(GlobalClass.NetworkApi, form);

        UguiWaitingBox.Show("添加客户中...", addcustomer, delegate(WWW WWWResult) 
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply is '*'-separated: "1" means success, and "-1*text" shows the server's
                // text.
                string[] Result = WWWResult.text.Split('*');
                switch (Result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "客户添加成功");
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        // Retry calls this method again with the same values, so it repeats for as
                        // long as the user keeps choosing Ok.
                        AddCustomer(cName, cPhone, cAddress);
                    }
                });
            }
        });
    }

    public void EditAddress()
    {
        // Clearing the stored customer while the editor is shown means the order has no confirmed
        // address until AddCustomer, SetAddress or the customer picker fills it again.
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;

        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }

    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;

        // Showing the summary panel is what Sumbit takes as a confirmed delivery address.
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }

    #region 提交订单信息
    public void Sumbit()
    {
        // Checks run in this order: confirmed address, at least one row, then an extra
        // confirmation when the total is exactly zero.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                if (OrderTotal == 0)
                {
                    UguiMessageBox.Show("提示", "该订单合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton Ubtn) 
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            SumbitNetWork();
                        }
                    });
                }
                else 
                {
                    SumbitNetWork();
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请至少选择一个产品");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请确定收货信息");
        }
    }

    private void SumbitNetWork()
    {
        Debug.Log("sumbit");
        string pro = string.Empty;
        // Builds "id*price*qty*note" for each row and joins them with "$", so two rows give for
        // example "a*12.5*2*$b*3*1*x".
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct Temp = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string ProductPrice = Temp.Price.ToString();
            string ProductSum = Temp.Sum.ToString();
            string ProductNote = Temp.Note;
            string ProductUuid = ProductList.GetChild(i).name;
            pro += ProductUuid + "*" + ProductPrice + "*" + ProductSum + "*" + ProductNote;
            if (i != ProductList.childCount - 1) pro += "$";
        }

        // Both plan files are read in full at the moment of sending, so they must still exist in
        // PlanPath.
        byte[] imageBytes = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
        byte[] xmlBytes = File.ReadAllBytes(PlanPath + "/ProgramList.xml");

        WWWForm message = new WWWForm();
        message.AddField("a", "orderadd");
        message.AddBinaryData("post", imageBytes);
        // The image is sent as "post" and the plan XML as "paving" under its file name, together
        // with the text fields below.
        message.AddBinaryData("paving", xmlBytes, "ProgramList.xml");
        message.AddField("pro", pro);
        message.AddField("shipping", Way);
        message.AddField("other", OtherExpenses.text);
        message.AddField("remaks", NoteInput.text);
        message.AddField("sname", CustomerName);
        message.AddField("saddress", CustomerAddress);
        message.AddField("stel", CustomerPhone);
        message.AddField("total", OrderTotal.ToString("0.00"));
        message.AddField("username", UserDataHelper.User_Name);

        Debug.Log("post:" + imageBytes.Length + "\npro:" + pro + "\nshipping:" + Way + "\nother:" + OtherExpenses.text + "\nremaks:" + NoteInput.text
            + "\nsname:" + CustomerName + "\nsaddress:" + CustomerAddress + "\nstel:" + CustomerPhone + "\ntotal:" + OrderTotal + "\nusername:" + UserDataHelper.User_Name);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("提交订单中...", NetworkObject, delegate(WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                Debug.Log(WWWResult.text);
                // A success reply is expected as "1*orderNumber*paymentUrl"; "-1*text" shows the
                // server's text.
                string[] Result = WWWResult.text.Split('*');
                switch (Result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", "订单提交成功。\n订单编号是：" + Result[1] + "\n是否现在去付款？", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                        {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                message = new WWWForm();
                                // The order number is encrypted with GlobalClass.PayKey and stored
                                // in OId, because Pay passes the same value to PayController.
                                OId = GlobalClass.DESEnCodePHP(Result[1], GlobalClass.PayKey);
                                message.AddField("c", OId);

                                // The payment request goes to the URL the server returned, not to
                                // NetworkApi.
                                NetworkObject = new WWW(Result[2], message);
                                UguiWaitingBox.Show("处理中...", NetworkObject, Pay);
                            }
                        });
                        // Runs right after the prompt is shown, before the user answers; the
                        // prompt's callback uses the captured Result, so it does not need the
                        // order window.
                        CloseOrderWindows();
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统故障，请重试");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络连接错误，请重试");
            }
        });
    }

    private void Pay(WWW WWWResult)
    {
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(WWWResult.error))
        {
            Debug.Log(WWWResult.text);

            // The reply is trimmed before splitting, so a trailing newline does not end up in the
            // payment data; "1*data" opens PayController when data is not empty.
            string[] Result = WWWResult.text.Trim().Split('*');
            switch (Result[0])
            {
                case "1":
                    if (Result[1] != string.Empty)
                    {
                        PayController.Show(Result[1],OId);
                    }
                    else 
                    {
                        UguiMessageBox.Show("提示", "服务器出错");
                    }
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Result[1]);
                    break;
            }
        }
    }
    

    #endregion

    public void QRAddProduct()
    {
        QRViewer.Show(delegate(string Result)
        {
            // Only codes that contain GlobalClass.NetworkUrl are handled; the product id is read
            // from the "id" query parameter.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string uuid = GlobalClass.GetUrlParameter(Result, "id");
                if (uuid != string.Empty)
                {
                    for (int i = 0; i < ProductList.childCount; i++)
                    {
                        if (uuid == ProductList.GetChild(i).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            // Leaves the scan callback, so a product already in the list is not
                            // added twice.
                            return;
                        }
                    }
                    ArrayList productIds = new ArrayList();
                    productIds.Add(uuid);
                    StartCoroutine(CreatProduct(productIds));
                }
            }
        });
    }

    public void ShowAddProduct()
    {
        // Delete mode is turned off so that new rows are not created while the other rows show
        // their delete panels.
        DeleteProductSwitch.isOn = false;
        Hashtable ProductHT = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            // Passes the ids already in the list, so the picker knows which products the order
            // already holds.
            ProductHT.Add(ProductList.GetChild(i).name, null);
        }
        ProductViewer.Show(ProductHT, new UnityAction<ArrayList>(AddProductInList));
    }

    private void AddProductInList(ArrayList SelectProducts)
    {
        StartCoroutine(CreatProduct(SelectProducts));
    }

    /// <summary>
    /// Adds rows without checking for duplicates itself; both callers check against the current
    /// rows first.
    /// </summary>
    IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");

        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.ProductDictionary[ProductId];
                GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                go.name = ProductId;
                go.transform.SetParent(ProductList,false);
                go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n规格：" + data.Size;
                string imageurl = "file://" + GlobalClass.EscapeURL(data.Image);
                WWW LoadTexture = new WWW(imageurl);
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60, true, true, false);
                }
                go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                // Unlike CreatOrder, the price is only written into the field, and the row's own
                // PriceEndEdit is then asked to take it up.
                go.transform.Find("PriceInputField").GetComponent<InputField>().text = data.Price;
                go.GetComponent<OrderProduct>().PriceEndEdit();
            }
        }
        UguiWaitingBox.Close();
        // A normalized position of 0 scrolls the list to the bottom, where the new rows were
        // added.
        ProductScrollRect.verticalNormalizedPosition = 0f;
    }

    public void SaveToPicture()
    {
        // The file name is the last '/' segment of PlanPath plus "SceneImage", so
        // "/data/plans/P01" gives "P01SceneImage".
        string name = PlanPath.Split(new char[] { '/' })[PlanPath.Split(new char[] { '/' }).Length - 1] + "SceneImage";

        if (ImageViewer.SaveImage(PlanPath + "/SceneImage.jpg", name))
        {
            UguiNoticeBox.Show("图片已经保存到相册中");
        }
    }

    public void Add_Address()
    {
        // The scanned reply must be XML with a note/xml node whose name, tel, address and rem
        // attributes fill the address and the note field.
        QRCodeValidationView.Show(NetAddressUrl, delegate(string Result)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(Result);
            XmlNode addressNode = xmldoc.SelectSingleNode("note/xml");
            SetAddress(addressNode.Attributes["name"].Value, addressNode.Attributes["tel"].Value, addressNode.Attributes["address"].Value);
            NoteInput.text = addressNode.Attributes["rem"].Value;
        });
    }

}
