/*
 * Runs the order screen for one saved plan. SetOrderInformation starts CreatOrder, which reads the
 * plan folder's SceneImage.jpg and ProgramList.xml and builds one row under ProductList for each
 * distinct product. Each row's GameObject name is its product id, and each row's OrderProduct
 * raises PriceChange into CalculateTotal. The recipient comes from the input fields, the customer
 * list or a scanned template. SetAddress or the AddCustomer dialog locks it in by showing
 * AddressInformation, which Sumbit requires before SumbitNetWork posts the order and offers
 * payment through Pay. Start must have cached the child references before any of these run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Xml;
using System.IO;

public class OrderController : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first instance that wakes; later instances leave it pointing at the
    /// first.
    /// </summary>
    public static OrderController Init;

    public RectTransform UIWindows;

    public RectTransform OrderWindows;
    public RectTransform OrderUI;

    public ProgramListController ProgramListInit;

    /// <summary>
    /// Folder that holds SceneImage.jpg and ProgramList.xml. SetOrderInformation sets it; the scene
    /// preview, order submission, program list and picture saving read it.
    /// </summary>
    private string PlanPath = string.Empty;
    private string SceneNumber = string.Empty;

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

    /// <summary>
    /// The confirmed recipient. SetAddress or the AddCustomer dialog fills these, EditAddress
    /// empties them, and SumbitNetWork sends them as sname, stel and saddress.
    /// </summary>
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;

    /// <summary>
    /// Holds the last value computed by CalculateTotal; Sumbit asks for confirmation when it is
    /// zero.
    /// </summary>
    public float OrderTotal = 0;

    /// <summary>
    /// Set through SetNetInformation and handed to QRCodeValidationView by Add_Address.
    /// </summary>
    public string NetAddressUrl;

    /// <summary>
    /// Name of the shipping toggle that ChangeWay last saw switched on, sent as the shipping field;
    /// stays "0" until a toggle turns on.
    /// </summary>
    public string Way = "0";

    /// <summary>
    /// Order number encoded in SumbitNetWork's payment step, kept so Pay can pass it to
    /// PayController.
    /// </summary>
    private string OId = string.Empty;

    private void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }
    // Use this for initialization
    void Start()
    {
        // Looks up each child by a fixed path under OrderWindows, so these paths must match the
        // window's hierarchy; a renamed child makes Find return null and GetComponent throw.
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

    /// <summary>
    /// 关闭订单窗口
    /// </summary>
    public void CloseOrderWindows()
    {
        // Resets every field to its empty state, with other expenses back at "0" so CalculateTotal
        // can still parse it. It then hides the order UI and shows UIWindows again.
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
        // Clears the customer fields once more and swaps the address panel back to the editor, so
        // the next order starts without a confirmed recipient.
        EditAddress();
        OrderWindows.gameObject.SetActive(false);
        OrderUI.gameObject.SetActive(false);
        UIWindows.gameObject.SetActive(true);
    }

    public void SetNetInformation(string URL)
    {
        NetAddressUrl = URL;
    }

    /// <summary>
    /// 清除列表
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List)
    {
        // Destroy only takes effect at the end of the frame, so childCount stays fixed while this
        // loop runs.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching makes childCount zero right away, so rows added in the same frame, and
        // CalculateTotal, never count the rows waiting to be destroyed.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 其他费用编辑结束
    /// </summary>
    public void OtherExpensesEndEdit()
    {
        // An empty field becomes "0" so that the float.Parse in CalculateTotal has a number to
        // read.
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }
    /// <summary>
    /// 运算其他费用
    /// </summary>
    public void OtherExpensesEdit()
    {
        // Cuts the text to two decimal places. For "12.345" the dot is at index 2, which is less
        // than 5 − 2 = 3, so Substring(0, 5) leaves "12.34".
        if (OtherExpenses.text.Contains(".") && OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)
        {
            OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
        }
        // Drops one leading zero unless a dot follows it: "05" becomes "5", while "0.5" stays as
        // it is.
        if (OtherExpenses.text.Length > 1 && OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")
        {
            OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
        }
    }

    /// <summary>
    /// 显示产品大图
    /// </summary>
    /// <param name="Btn"></param>
    private void ShowProduct(Button Btn)
    {
        // The image button sits directly under its row, and the row's name is the product id.
        string ProductId = Btn.transform.parent.name;
        if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
        {
            ProductData data = GlobalClass.ProductDictionary[ProductId];
            string pname = data.Name;
            string psize = data.Size;
            string str_show = string.Empty;
            if (!string.IsNullOrEmpty(pname))
            {
                // The caption holds only the parts that are present; a missing name or size leaves
                // that part out.
                str_show = "产品编号：" + pname + "        ";
            }
            if (!string.IsNullOrEmpty(psize))
            {
                str_show += "产品尺寸：" + psize;
            }
            string path = "file://" + GlobalClass.EscapeURL(data.BigImage);
            uguiShowProduct.Show(path, str_show);
        }

    }

    /// <summary>
    /// 显示场景
    /// </summary>
    public void ShowSceneImage()
    {
        // Shows the full scene image from the plan folder, captioned with MainController.SceneId.
        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(PlanPath + "/SceneImage.jpg"), "场景编号：" + MainController.SceneId);
    }

    /// <summary>
    /// 从生成方案得到订单信息
    /// </summary>
    public void SetOrderInformation(string _PlanName, string _SceneNumber, string _PlanPath)
    {
        // Stores the plan folder before the coroutine starts, because later actions on this screen
        // read PlanPath.
        PlanPath = _PlanPath;
        SceneNumber = _SceneNumber;
        StartCoroutine(CreatOrder(_PlanName, _PlanPath));
    }

    /// <summary>
    /// 生成订单列表
    /// </summary>
    /// <param name="planName"></param>
    /// <param name="planPath"></param>
    /// <returns></returns>
    private IEnumerator CreatOrder(string planName, string planPath)
    {
        UguiWaitingBox.Show("信息采集中...");
        // Waits one frame so the waiting box can draw before the loads begin.
        yield return null;
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(planPath + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Keeps the aspect ratio at a width of 200. For a 1600×900 image, 200 × 900 / 1600 =
            // 112.5, which floors to 112.
            int scaledHeight = Mathf.FloorToInt(200 * (float)LoadTexture.texture.height / LoadTexture.texture.width);
            SceneImage.sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, scaledHeight);
        }
        // Clears rows left from an earlier plan before the XML rows are added.
        ClearList(ProductList);

        string xmlpath = planPath + "/ProgramList.xml";
        WWW xmlRequest = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return xmlRequest;
        if (string.IsNullOrEmpty(xmlRequest.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external entities and DTDs in the file are not fetched.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlRequest.text);
            // Products are the "product" children of the root "note" element; other child elements
            // are ignored.
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            System.Collections.Hashtable seenIds = new System.Collections.Hashtable();
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "product")
                {
                    // The id is the part of the name attribute before the first '*', so "A12*3"
                    // and "A12*5" both give "A12" and make a single row.
                    string ProductId = node.Attributes["name"].Value.Split(new char[] { '*' })[0];
                    if (!seenIds.Contains(ProductId))
                    {
                        // The id is recorded before the dictionary and parent checks, so a repeat
                        // of an unknown or skipped id is also passed over.
                        seenIds.Add(ProductId, null);
                        if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
                        {
                            ProductData data = GlobalClass.ProductDictionary[ProductId];
                            // Products whose ParentId equals GlobalClass.UserProductPid get no
                            // row.
                            if (data.ParentId == GlobalClass.UserProductPid)
                            {
                                continue;
                            }
                            GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                            go.name = ProductId;
                            // false keeps the prefab's local layout instead of keeping its world
                            // position under the list.
                            go.transform.SetParent(ProductList, false);
                            go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;
                            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.Image));
                            // Each thumbnail load yields, so rows appear one at a time. A failed
                            // load leaves the prefab's default image.
                            yield return LoadTexture;
                            if (string.IsNullOrEmpty(LoadTexture.error))
                            {
                                go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60);
                            }
                            go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                            go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                            go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                            // An empty catalogue price becomes "0". Price is set directly here,
                            // without PriceEndEdit, so no PriceChange fires; the single
                            // CalculateTotal after the loop updates the total instead.
                            string Price = data.Price == string.Empty ? "0" : data.Price;
                            go.transform.Find("PriceInputField").GetComponent<InputField>().text = Price;
                            go.GetComponent<OrderProduct>().Price = float.Parse(Price);
                        }
                    }
                }
            }
            CalculateTotal();

            UguiWaitingBox.Close();
            // The order window appears only after every row is built and totalled.
            OrderUI.gameObject.SetActive(true);
            OrderWindows.gameObject.SetActive(true);
        }
        else
        {
            UguiWaitingBox.Close();
            // If ProgramList.xml cannot be read, the order window stays hidden and UIWindows
            // returns once the message is dismissed.
            UguiMessageBox.Show("提示", xmlRequest.error, UguiMessageButtonStyle.Ok, (UguiMessageButton MessageButton) =>
            {
                UIWindows.gameObject.SetActive(true);
            });
        }
    }
    /// <summary>
    /// 计算得出总价
    /// </summary>
    public void CalculateTotal()
    {
        // Adds Price × Sum for every row, then the other expenses. Rows of 12.5 × 2 and 3 × 1 with
        // other expenses "4" give 25 + 3 + 4 = 32.
        float total = 0;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            float pPrice = ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
            int pSum = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            total = total + (pPrice * pSum);
        }
        // Depends on the field holding a number; OtherExpensesEndEdit puts "0" in place of empty
        // text.
        total += float.Parse(OtherExpenses.text);
        Total.text = total.ToString();
        OrderTotal = total;
    }

    /// <summary>
    /// 切换运输方式
    /// </summary>
    /// <param name="Tog"></param>
    public void ChangeWay(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The toggle that is on becomes non-interactable, so it cannot be switched off by
            // clicking it again; it becomes interactable once another toggle turns it off.
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 是否删除产品
    /// </summary>
    /// <param name="Tog"></param>
    public void SwitchDeleteProduct(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // On, the normal colour is opaque and the ColorAnim colour is white. Off, the same
            // green gets alpha 0 and the ColorAnim colour is black.
            ColorBlock cb = Tog.colors;
            cb.normalColor = new Color(88.0f / 255.0f, 166.0f / 255.0f, 10.0f / 255.0f);
            Tog.colors = cb;
            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
        }
        else
        {
            ColorBlock cb = Tog.colors;
            cb.normalColor = new Color(88.0f / 255.0f, 166.0f / 255.0f, 10.0f / 255.0f, 0);
            Tog.colors = cb;
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
        }

        // Shows or hides the delete panel on each row that exists at this moment.
        for (int i = 0; i < ProductList.childCount; i++)
        {
            ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(Tog.isOn);
        }
    }
    /// <summary>
    /// 删除产品
    /// </summary>
    /// <param name="Btn"></param>
    private void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The delete button sits two levels under its row (row, DeletePanel, DeleteBtn).
                // Unparenting the row first drops it from ProductList.childCount at once, so the
                // CalculateTotal that follows leaves it out even though Destroy waits until the
                // end of the frame.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }
    /// <summary>
    /// 添加客户
    /// </summary>
    public void AddCustomer()
    {
        // Checks name, then phone, then address; only the first empty field gets a prompt.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                    {
                        // OK and Cancel both lock in the typed recipient and switch to the
                        // information panel; only OK also posts the customer to the server.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n" + "地址：" + AddressInput.text;
                        AddressEdit.SetActive(false);
                        AddressInformation.SetActive(true);
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            StartCoroutine(AddCustomer(CustomerName, CustomerPhone, CustomerAddress));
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
    private IEnumerator AddCustomer(string cName, string cPhone, string cAddress)
    {
        UguiWaitingBox.Show("添加客户中...");
        // Waits one frame so the waiting box shows before the request is built.
        yield return null;
        WWWForm message = new WWWForm();
        message.AddField("a", "addcustomer");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("customername", cName);
        message.AddField("customerphone", cPhone);
        message.AddField("customeraddress", cAddress);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // The reply is split on '*': "1" means success, "-1" carries a message in the second
            // part, and anything else shows a generic failure.
            string[] Result = NetworkObject.text.Split(new char[] { '*' });
            switch (Result[0])
            {
                case ("1"):
                    UguiMessageBox.Show("提示", "客户添加成功");
                    break;
                case ("-1"):
                    UguiMessageBox.Show("提示", Result[1]);
                    break;
                default:
                    UguiMessageBox.Show("提示", "系统故障，请重试");
                    break;
            }
        }
        else
        {
            // A request error offers a retry, which restarts this coroutine with the same three
            // values.
            UguiMessageBox.Show("提示", "添加失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    StartCoroutine(AddCustomer(cName, cPhone, cAddress));
                }
            });
        }
    }
    /// <summary>
    /// 编辑收件人信息
    /// </summary>
    public void EditAddress()
    {
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;
        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }
    /// <summary>
    /// 选择客户
    /// </summary>
    public void SelectCustomer()
    {
        CustomerViewer.Show((string[] Results) =>
        {
            // The viewer's callback array is read as name, phone and address, at indices 0, 1 and
            // 2.
            SetAddress(Results[0], Results[1], Results[2]);
        });

    }
    /// <summary>
    /// 显示收件人信息
    /// </summary>
    /// <param name="cName"></param>
    /// <param name="cPhone"></param>
    /// <param name="cAddress"></param>
    public void SetAddress(string cName, string cPhone, string cAddress)
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        // Also shows AddressInformation, which Sumbit treats as proof that the recipient is
        // confirmed.
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n" + "地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }
    /// <summary>
    /// 提交信息
    /// </summary>
    public void Sumbit()
    {
        // Checks in this order: recipient confirmed, at least one product row, then a confirmation
        // prompt when the total is zero.
        if (AddressInformation.activeSelf)
        {
            if (ProductList.childCount != 0)
            {
                if (OrderTotal == 0)
                {
                    UguiMessageBox.Show("提示", "该订单合计为‘0’，确定要提交吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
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
        // Builds one record per row as id*price*sum*note, joined with '$'. Two rows give, for
        // example, "A1*12.5*2*gift$B7*3*1*". NoteEndEdit strips '*' and '$' from notes so they
        // cannot split a record.
        string pro = string.Empty;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct op = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string price = op.Price.ToString();
            string sum = op.Sum.ToString();
            string note = op.Note;
            string id = ProductList.GetChild(i).name;
            pro += id + "*" + price + "*" + sum + "*" + note;
            if (i != ProductList.childCount - 1)
            {
                pro += "$";
            }
        }
        // Reads both plan files synchronously from PlanPath, so the folder must still hold them at
        // submit time.
        byte[] Img = File.ReadAllBytes(PlanPath + "/SceneImage.jpg");
        byte[] programListBytes = File.ReadAllBytes(PlanPath + "/ProgramList.xml");
        WWWForm message = new WWWForm();
        message.AddField("a", "orderadd");
        message.AddBinaryData("post", Img);
        message.AddBinaryData("paving", programListBytes, "ProgramList.xml");
        message.AddField("pro", pro);
        message.AddField("shipping", Way);
        message.AddField("other", OtherExpenses.text);
        message.AddField("remaks", NoteInput.text);
        message.AddField("sname", CustomerName);
        message.AddField("saddress", CustomerAddress);
        message.AddField("stel", CustomerPhone);
        message.AddField("total", OrderTotal.ToString());
        message.AddField("username", UserDataHelper.User_Name);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);

        // The waiting box runs the request and passes the finished WWW to the callback.
        UguiWaitingBox.Show("提交订单中...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // A success reply is read as "1", the order number, then the payment URL, at
                // indices 0, 1 and 2.
                string[] Result = WWWResult.text.Split(new char[] { '*' });
                switch (Result[0])
                {
                    case ("1"):
                        UguiMessageBox.Show("提示", "订单提交成功。\n订单编号是：" + Result[1] + "\n是否现在去付款？", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                        {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                message = new WWWForm();
                                // Encodes the order number with GlobalClass.PayKey and keeps the
                                // result in OId, so Pay can give PayController the same value that
                                // is posted here as "c" to the URL from the reply.
                                OId = GlobalClass.DESEnCodePHP(Result[1], GlobalClass.PayKey);
                                message.AddField("c", OId);
                                NetworkObject = new WWW(Result[2], message);
                                UguiWaitingBox.Show("处理中...", NetworkObject, Pay);
                            }
                        });
                        // Runs as soon as the pay prompt appears, so the order screen closes
                        // whether or not the user chooses to pay.
                        CloseOrderWindows();
                        break;
                    case ("-1"):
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
            // Trims the reply before splitting. "1" needs a non-empty second part, which goes to
            // PayController together with OId. "-1" shows its message. Any other code, or a
            // request error, shows nothing.
            string[] Result = WWWResult.text.Trim().Split(new char[] { '*' });
            switch (Result[0])
            {
                case ("1"):
                    if (Result[1] != string.Empty)
                    {
                        PayController.Show(Result[1], OId);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "服务器出错");
                    }
                    break;
                case ("-1"):
                    UguiMessageBox.Show("提示", Result[1]);
                    break;
            }
        }
    }

    /// <summary>
    /// 附加二维码产品
    /// </summary>
    public void QRAddProduct()
    {
        QRViewer.Show((string Result) =>
        {
            // Only scanned text that contains GlobalClass.NetworkUrl is used; the product id comes
            // from its "id" parameter.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string Pid = GlobalClass.GetUrlParameter(Result, "id");
                if (Pid != string.Empty)
                {
                    // Row names are product ids, so a match means the product is already listed
                    // and nothing is added.
                    for (int i = 0; i < ProductList.childCount; i++)
                    {
                        if (Pid == ProductList.GetChild(i).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            return;
                        }
                    }
                    ArrayList list = new ArrayList();
                    list.Add(Pid);
                    StartCoroutine(CreatProduct(list));
                }
            }
        });
    }
    /// <summary>
    /// 添加产品
    /// </summary>
    public void ShowAddProduct()
    {
        // Existing row ids become the table's keys so the viewer can tell which products are
        // already listed.
        System.Collections.Hashtable selectedIds = new System.Collections.Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            selectedIds.Add(ProductList.GetChild(i).name, null);
        }
        ProductViewer.Show(selectedIds, (ArrayList Items) =>
        {
            StartCoroutine(CreatProduct(Items));
        });
    }
    /// <summary>
    /// 生成产品列表
    /// </summary>
    /// <param name="SelectProducts"></param>
    /// <returns></returns>
    private IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        UguiWaitingBox.Show("添加中...");
        yield return null;
        WWW LoadTexture = null;
        for (int i = 0; i < SelectProducts.Count; i++)
        {
            // Ids missing from GlobalClass.ProductDictionary are skipped without a message.
            string ProductId = SelectProducts[i].ToString();
            if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.ProductDictionary[ProductId];

                GameObject go = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                go.name = ProductId;
                go.transform.SetParent(ProductList, false);
                go.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;
                LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.Image));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60);
                }
                go.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                go.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                // The catalogue price goes in as text, and PriceEndEdit then parses it, with
                // unparseable or empty text becoming 0, and raises PriceChange. This recalculates
                // the total as each row is added.
                go.transform.Find("PriceInputField").GetComponent<InputField>().text = data.Price;
                go.GetComponent<OrderProduct>().PriceEndEdit();
            }
        }



        UguiWaitingBox.Close();
        // Zero is the bottom of a vertical ScrollRect, so the newly added rows come into view.
        ProductScrollRect.verticalNormalizedPosition = 0;
    }
    /// <summary>
    /// 显示方案列表
    /// </summary>
    public void ShowProgramList()
    {
        ProgramListInit.LoadProgramList(PlanPath);
    }

    public void SaveToPicture()
    {
        // Names the image after the last '/'-separated part of the plan path; "/plans/P01" gives
        // "P01SceneImage".
        string imgname = PlanPath.Split('/')[PlanPath.Split('/').Length - 1]+ "SceneImage";
        if (ImageViewer.SaveImage(PlanPath + "/SceneImage.jpg", imgname))
        {
            UguiNoticeBox.Show("图片已经保存到相册中");
        }
    }
    /// <summary>
    /// 使用范本中的收件人信息
    /// </summary>
    public void Add_Address()
    {
        // The validated result must be XML with a note/xml element that has name, tel, address and
        // rem attributes. It fills the recipient through SetAddress and puts rem into the note
        // field.
        QRCodeValidationView.Show(NetAddressUrl, (string Result) =>
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(Result);
            XmlNode node = xmldoc.SelectSingleNode("note/xml");
            SetAddress(node.Attributes["name"].Value, node.Attributes["tel"].Value, node.Attributes["address"].Value);
            NoteInput.text = node.Attributes["rem"].Value;
        });
    }
}
