/*
 * Runs the order window: a static Show call instantiates an order canvas prefab and hands it plain
 * product ids or VIP product records plus a URL. Start then finds the UI parts under OrderWindows,
 * and CreatOrder builds one product cell per item. Each cell's price event, image button and
 * delete button call back into CalculateTotal, ShowProduct and DeleteProduct, so the children of
 * ProductList drive both the total and the submitted product list. Customer details come from
 * typing, the customer list or a scanned code, and Sumbit checks them before SumbitNetWork posts
 * the order and Pay starts payment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using System.Xml;

public class ItemOrderController : MonoBehaviour
{
    /// <summary>
    /// Static handle to the first live instance, set in Awake; because Unity treats a destroyed
    /// object as null, a later window takes it over once the first is destroyed.
    /// </summary>
    public static ItemOrderController Init;
    /// <summary>
    /// Root of the window; Start looks up every control below by a fixed path under it, so renaming
    /// a child in the prefab breaks that lookup.
    /// </summary>
    public RectTransform OrderWindows;

    //获取需要控制的组件
    private Image SceneImage;//预览场景的图片
    private RectTransform ProductList;//已选产品的列表
    private ScrollRect ProductScrollRect;//产品列表的滚动控制
    private Toggle DeleteProductSwitch;//产品是否允许删除的开关
    private InputField OtherExpenses;//物流费的输入框
    private Text Total;//订单合计的文本
    private InputField NameInput;//收货吗的输入框
    private InputField PhoneInput;//收货电话的输入框
    private InputField AddressInput;//收货地址的输入框
    private InputField NoteInput;//订单备注的输入框
    private Text AddressText;//收货信息的文本
    private GameObject AddressEdit;//收货信息的编辑区域
    private GameObject AddressInformation;//收货信息的显示区域

    /// <summary>
    /// The three Customer fields hold the confirmed receiver and are what SumbitNetWork sends;
    /// EditAddress clears them and SetAddress or AddCustomer fills them.
    /// </summary>
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    /// <summary>
    /// Last value computed by CalculateTotal; Sumbit asks for confirmation when it is 0 and
    /// SumbitNetWork sends it as the order total.
    /// </summary>
    public float OrderTotal;

    private string PlanPath = string.Empty;
    private string SceneNumber = string.Empty;

    /// <summary>
    /// Name of the shipping toggle most recently switched on in ChangeWay, posted as the shipping
    /// field.
    /// </summary>
    public string Way = "0";

    //产品列表
    private List<string> ProductIds;
    //VIP产品列表
    private List<VIPShopData> VIPProducts;

    private string OId = string.Empty;  //订单json数据中包含的订单号ID

    /// <summary>
    /// Set by Show and passed to QRCodeValidationView in Add_Address.
    /// </summary>
    private string NetAddressUrl;
    /// <summary>
    /// Picks the VIP branch in CreatOrder and the order type "1" instead of "0" in the submitted
    /// form.
    /// </summary>
    private bool IsVIP;
    /// <summary>
    /// Posted as the shopping field, "1" when the order was started from the shopping cart.
    /// </summary>
    private bool FromShopCar = false;

    /// <summary>
    /// Awake runs during Instantiate, before Show assigns its fields and before Start, so only the
    /// static handle is set here.
    /// </summary>
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
        }
    }

    /// <summary>
    /// Fields are set right after Instantiate returns; Start runs later, so CreatOrder already sees
    /// ProductIds and the URL.
    /// </summary>
    static public void Show(List<string> Ids,string url)//显示订
    {
        GameObject orderCanvas = Instantiate(Resources.Load("ItemOrderCanvas")) as GameObject;
        orderCanvas.GetComponent<ItemOrderController>().ProductIds = Ids;
        orderCanvas.GetComponent<ItemOrderController>().NetAddressUrl = url;
    }
    /// <summary>
    /// Same as the other overload but with the VIP prefab; IsVIP is set to true here so CreatOrder
    /// reads VIPProducts instead of ProductIds.
    /// </summary>
    static public void Show(List<VIPShopData> products, string url, bool FromShopCar=false)//显示订
    {
        GameObject orderCanvas = Instantiate(Resources.Load("VIPItemOrderCanvas")) as GameObject;
        orderCanvas.GetComponent<ItemOrderController>().VIPProducts = products;
        orderCanvas.GetComponent<ItemOrderController>().NetAddressUrl = url;
        orderCanvas.GetComponent<ItemOrderController>().IsVIP = true;
        orderCanvas.GetComponent<ItemOrderController>().FromShopCar = FromShopCar;
    }

    /// <summary>
    /// Every control is found here rather than in Awake, because Start must run after Show has
    /// filled the data that CreatOrder uses.
    /// </summary>
    void Start()
    {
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

        // Must come after all lookups, since it fills SceneImage and ProductList.
        CreatOrder();
    }
    //关闭窗口
    public void CloseOrderWindows()
    {
        Destroy(gameObject);
        // Frees sprites and textures that only this window still referenced.
        Resources.UnloadUnusedAssets();
    }

    ////清楚列表
    private void ClearList(RectTransform List)
    {
        // Destroy is deferred to the end of the frame, so the indices stay valid during the loop.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching makes childCount zero at once, so a total computed in the same frame no longer
        // counts the destroyed cells.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Puts "0" into an emptied fee field so the float.Parse in CalculateTotal gets a number.
    /// </summary>
    public void OtherExpensesEndEdit()
    {
        if (OtherExpenses.text == string.Empty)
        {
            OtherExpenses.text = "0";
        }
        CalculateTotal();
    }

    //物流信息的编辑显示
    public void OtherExpensesEdit()
    {
        // Cuts the fee to two decimals: for "12.345" the dot is at index 2, which is less than 6 -
        // 2 = 4, so the text becomes Substring(0, 5) = "12.34"; "12.3" stays as it is.
        if (OtherExpenses.text.Contains(".") && OtherExpenses.text.IndexOf(".") < OtherExpenses.text.Length - 2)  //判断文本框中是否有小数点，且小数点是否在第二位之后
        {
            //只取两位小数
            OtherExpenses.text = OtherExpenses.text.Substring(0, OtherExpenses.text.IndexOf(".") + 3);
        }
        // Drops a leading zero unless a dot follows it: "05" becomes "5", while "0.5" is kept.
        if (OtherExpenses.text.Length > 1 && OtherExpenses.text.Substring(0, 1) == "0" && OtherExpenses.text.Substring(1, 1) != ".")  //判断文本框中第一位数字是否是0，而且不是小数点
        {
            //去掉首位的0
            OtherExpenses.text = OtherExpenses.text.Remove(0, 1);
        }
    }
    //预览产品
    private void ShowProduct(Button Btn)
    {
        // The cell GameObject is named after the product id, and the clicked image is its direct
        // child, so the parent name is the lookup key.
        string id = Btn.transform.parent.name;
        if (GlobalClass.ProductDictionary.ContainsKey(id))
        {
            string Texts = string.Empty;
            ProductData Value = GlobalClass.ProductDictionary[id];
            string Num = Value.Name;
            string Size = Value.Size;
            if (!string.IsNullOrEmpty(Num))
            {
                Texts = "产品编号：" + Num + "        ";
            }
            if (!string.IsNullOrEmpty(Size))
            {
                Texts = Texts + "产品尺寸：" + Size;
            }

            // The path of the large image is escaped and turned into a file URL for the preview.
            string ImagePath = "file://" + GlobalClass.EscapeURL(Value.BigImage);
            uguiShowProduct.Show(ImagePath, Texts);
        }
    }
    //预览场景
    public void ShowSceneImage()
    {
        // Only in the YZSC app type, and only for the first id in ProductIds, the scene image
        // opens the same preview as a product image.
        if (UserDataHelper.appType == AppType.YZSC)
        {
            if (GlobalClass.ProductDictionary.ContainsKey(ProductIds[0]))
            {
                string Texts = string.Empty;
                ProductData Value = GlobalClass.ProductDictionary[ProductIds[0]];
                string Num = Value.Name;
                string Size = Value.Size;
                if (!string.IsNullOrEmpty(Num))
                {
                    Texts = "产品编号：" + Num + "        ";
                }
                if (!string.IsNullOrEmpty(Size))
                {
                    Texts = Texts + "产品尺寸：" + Size;
                }

                string ImagePath = "file://" + GlobalClass.EscapeURL(Value.BigImage);
                uguiShowProduct.Show(ImagePath, Texts);
            }
        }
    }
    //订单产品初始化
    private void CreatOrder()
    {
        //添加产品并计算合计价格
        if (!IsVIP){
            // Non-VIP cells take their data from GlobalClass.ProductDictionary by id.
            for (int i = 0; i < ProductIds.Count;i++ )
            {
                string Id = ProductIds[i];
                ProductData Value = GlobalClass.ProductDictionary[Id];
                Sprite sprite = ImageTool.LoadSpritSelfZoomByPath(Value.Image, 200,200,false,true);
                // SceneImage is overwritten on every pass, so it ends up showing the image of the
                // last product in the list.
                SceneImage.sprite = sprite;
                GameObject productCell = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                productCell.name = Id;
                productCell.transform.SetParent(ProductList, false);
                productCell.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + Value.Name + "\n尺寸：" + Value.Size;
                productCell.transform.Find("ProductImage").GetComponent<Image>().sprite = sprite;
                productCell.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                productCell.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                productCell.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                // An empty price is treated as "0" so float.Parse below gets a number.
                string Price = Value.Price == string.Empty ? "0" : Value.Price;
                productCell.transform.Find("PriceInputField").GetComponent<InputField>().text = Price;
                productCell.GetComponent<OrderProduct>().Price = float.Parse(Price);
                // The total is recomputed after each cell so the label stays current while the
                // list is built.
                CalculateTotal();
            }
        }
        else
        {
            for (int i = 0; i < VIPProducts.Count; i++)
            {
                VIPShopData Value = VIPProducts[i];
                // VIP records carry their own image data and price, so nothing is looked up in the
                // product dictionary.
                Sprite sprite = ImageTool.CreatSprite(Value.Image);
                SceneImage.sprite = sprite;
                GameObject productCell = Instantiate(Resources.Load("Order/VIPOrderProductBase")) as GameObject;
                productCell.name = Value.Id;
                productCell.transform.SetParent(ProductList, false);
                productCell.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + Value.Name;
                // Passes the value-added price and text to the cell; CalculateTotal adds the
                // cell's ZengZhi once per cell, independent of quantity.
                productCell.GetComponent<OrderProduct>().SetZengZhi(Value.ZZPrice, Value.ZZText);
                productCell.transform.Find("ProductImage").GetComponent<Image>().sprite = sprite;
                productCell.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                productCell.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                productCell.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                float Price = Value.Price;
                // The field shows two decimals, for example 12.5 becomes "12.50", while the cell
                // keeps the unrounded float.
                productCell.transform.Find("PriceInputField").GetComponent<InputField>().text = Value.Price.ToString("0.00");
                productCell.GetComponent<OrderProduct>().Price = Price;
                // Sum arrives as a string and must parse as an int.
                productCell.GetComponent<OrderProduct>().Sum = int.Parse(Value.Sum);
                productCell.transform.Find("SumInputField").GetComponent<InputField>().text = Value.Sum;
                CalculateTotal();
            }
        }
    }

    //合计金额 
    public void CalculateTotal()
    {
        // Each cell adds Price × Sum + ZengZhi, then the fee is added: cells (10, 2, 5) and (3.5,
        // 1, 0) with fee "3" give 25 + 3.5 + 3 = 31.5, shown as "31.50".
        float TotalPrice = 0f;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            float ProductPrice = ProductList.GetChild(i).GetComponent<OrderProduct>().Price;
            int Sum = ProductList.GetChild(i).GetComponent<OrderProduct>().Sum;
            TotalPrice = TotalPrice + ProductPrice * Sum + ProductList.GetChild(i).GetComponent<OrderProduct>().ZengZhi;
        }
        // Needs the fee text to parse as a float; OtherExpensesEndEdit replaces an empty field
        // with "0" first.
        TotalPrice = TotalPrice + float.Parse(OtherExpenses.text);
        Total.text = TotalPrice.ToString("0.00");
        OrderTotal = TotalPrice;
    }
    //进入修改物流
    public void ChangeWay(Toggle Tog) 
    {
        // Locking the toggle while it is on stops a second click from switching it off, so one way
        // always stays chosen; it is unlocked when another toggle turns it off.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            Way = Tog.name;
        }
        else
        {
            Tog.interactable = true;
        }
    }

    //修改删除开关
    public void SwitchDeleteProduct(Toggle Tog)
    {
        if (Tog.isOn)
        {
            ColorBlock colorblock = Tog.colors;
            // Both branches use the same green, with alpha 1 when deletion is enabled and alpha 0
            // when it is disabled.
            colorblock.normalColor = new Color(0x58 / 255f, 0xA6 / 255f, 0x0A / 255f, 1f);
            Tog.colors = colorblock;
            Tog.GetComponent<ColorAnim>().NormalColor = Color.white;
        }
        else
        {
            ColorBlock colorblock = Tog.colors;
            colorblock.normalColor = new Color(0x58 / 255f, 0xA6 / 255f, 0x0A / 255f, 0f);
            Tog.colors = colorblock;
            Tog.GetComponent<ColorAnim>().NormalColor = Color.black;
        }

        // Shows or hides the delete panel on every existing cell to match the switch.
        for (int i = 0; i < ProductList.childCount; i++)
        {
            ProductList.GetChild(i).Find("DeletePanel").gameObject.SetActive(Tog.isOn); 
        }
    }

    //删除产品
    private void DeleteProduct(Button Btn)
    {
        UguiMessageBox.Show("提示", "您确定要从列表中删除该产品吗？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // The delete button sits two levels below the cell; the cell is detached first
                // because Destroy is deferred, so CalculateTotal no longer counts it.
                Btn.transform.parent.parent.parent = null;
                Destroy(Btn.transform.parent.parent.gameObject);
                CalculateTotal();
            }
        });
    }

    //添加客户
    public void AddCustomer()
    {
        // Name, phone and address are checked in that order, and the first empty one is reported.
        if (NameInput.text != string.Empty)
        {
            if (PhoneInput.text != string.Empty)
            {
                if (AddressInput.text != string.Empty)
                {
                    UguiMessageBox.Show("提示", "是否将信息添加到客户列表？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                    {
                        // Whatever button is pressed, the typed details are taken as the receiver
                        // and the read-only view is shown; only Ok also sends them to the server.
                        CustomerName = NameInput.text;
                        CustomerPhone = PhoneInput.text;
                        CustomerAddress = AddressInput.text;
                        AddressText.text = "姓名：" + NameInput.text + "    联系电话：" + PhoneInput.text + "\n地址：" + AddressInput.text;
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
    /// <summary>
    /// Posts the customer with action addcustomer; the reply is split on '*', where "1" means
    /// success and "-1" puts the message in the second part.
    /// </summary>
    private IEnumerator AddCustomer(string cName,string cPhone,string cAddress)
    {
        UguiWaitingBox.Show("添加客户中...");
        // Waits one frame so the waiting box appears before the request starts.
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
            string[] Results = NetworkObject.text.Split('*');

            switch (Results[0])
            {
                case "1":
                    UguiMessageBox.Show("提示", "客户添加成功");
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Results[1]);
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
                    // A retry starts a new coroutine with the same arguments.
                    StartCoroutine(AddCustomer(cName, cPhone, cAddress));
                }
            });
        }
    }
    //编辑地址
    public void EditAddress() 
    {
        // Clearing the fields and showing the editor means Sumbit refuses to send until the
        // details are confirmed again.
        CustomerName = string.Empty;
        CustomerPhone = string.Empty;
        CustomerAddress = string.Empty;

        AddressInformation.SetActive(false);
        AddressEdit.SetActive(true);
    }
    //选择客户
    public void SelectCustomer()//选择客户
    {
        // The viewer's callback passes name, phone and address at indices 0, 1 and 2.
        CustomerViewer.Show((string[] Results) =>
        {
            SetAddress(Results[0], Results[1], Results[2]);
        });
    }
    public void SetAddress(string cName,string cPhone,string cAddress)//设置地址
    {
        CustomerName = cName;
        CustomerPhone = cPhone;
        CustomerAddress = cAddress;
        AddressText.text = "姓名：" + cName + "    联系电话：" + cPhone + "\n地址：" + cAddress;
        AddressEdit.SetActive(false);
        AddressInformation.SetActive(true);
    }

    //提交申请
    public void Sumbit()//提交订单
    {
        // The read-only address view only becomes active through SetAddress or AddCustomer, so it
        // marks receiver details as confirmed.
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
    //网络提交订单
    private void SumbitNetWork()
    {
        // Builds "id*price*sum*note*zengzhi" for each cell and joins them with '$', for example
        // "A*10*2*x*y$B*5*1**" for two cells where the second has an empty note and value-added
        // text.
        string ProductSring = string.Empty;
        for (int i = 0; i < ProductList.childCount; i++)
        {
            OrderProduct orderProduct = ProductList.GetChild(i).GetComponent<OrderProduct>();
            string Price = orderProduct.Price.ToString();
            string Sum = orderProduct.Sum.ToString();
            string Note = orderProduct.Note;
            string Id = ProductList.GetChild(i).name;
            ProductSring = ProductSring + Id + '*' + Price + '*' + Sum + '*' + Note + '*' + orderProduct.ZengZhiString;
            if (i != ProductList.childCount - 1)
            {
                ProductSring = ProductSring + '$';
            }
        }
        // The current scene sprite is encoded to PNG and uploaded as the post field.
        byte[] imageBytes = SceneImage.sprite.texture.EncodeToPNG();

        WWWForm message = new WWWForm();
        message.AddField("a", "orderadd");
        message.AddField("type", IsVIP ? "1" : "0");
        message.AddBinaryData("post", imageBytes);
        message.AddField("pro", ProductSring);

        //是否从购物车结算的订单，0=不是，1=是
        message.AddField("shopping", FromShopCar ? "1" : "0");

        message.AddField("shipping", Way);
        message.AddField("other", OtherExpenses.text);
        message.AddField("remaks", NoteInput.text);
        message.AddField("sname", CustomerName);
        message.AddField("saddress", CustomerAddress);
        message.AddField("stel", CustomerPhone);
        message.AddField("total", OrderTotal.ToString());
        message.AddField("username", UserDataHelper.User_Name);

        Debug.Log("post:" + imageBytes.Length.ToString() + "\npro:" + ProductSring + "\nshipping:" + Way +
                    "\nother:" + OtherExpenses.text + "\nremaks:" + NoteInput.text + "\nsname:" + CustomerName +
                    "\nsaddress:" + CustomerAddress + "\nstel:" + CustomerPhone + "\ntotal:" + OrderTotal.ToString() +
                    "\nusername:" + UserDataHelper.User_Name);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("提交订单中...", NetworkObject, (WWW WWWResult) =>
        {
            UguiWaitingBox.Close(); 
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // On success the reply holds the code, the order number and, at index 2, the
                // address that the payment request is posted to.
                string[] Result = WWWResult.text.Split('*');
                switch (Result[0])
                {
                    case "1":
                        UguiMessageBox.Show
                            (
                                "提示",
                                "订单提交成功。\n订单编号是：" + Result[1] + "\n是否现在去付款？",
                                new string[] { "是", "否" },
                                UguiMessageButtonStyle.OkAndCanel, 
                                (UguiMessageButton Ubtn) =>
                                {
                                    if (Ubtn == UguiMessageButton.Ok)
                                    {
                                        WWWForm messages = new WWWForm();
                                        // The order number is encoded with DESEnCodePHP and
                                        // PayKey, then kept in OId so Pay can pass it to
                                        // PayController.
                                        OId = GlobalClass.DESEnCodePHP(Result[1], GlobalClass.PayKey);

                                        messages.AddField("c", OId);
                                        NetworkObject = new WWW(Result[2], messages);
                                        UguiWaitingBox.Show("处理中...", NetworkObject, Pay);
                                    }
                                }
                            );
                        // The window closes right after the prompt is shown, so the payment step
                        // runs only from the prompt's callback.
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
            // The trimmed reply is split on '*'; "1" must carry non-empty payment data at index 1,
            // "-1" carries a message, and any other code shows nothing.
            string[] Results = WWWResult.text.Trim().Split('*');
            switch (Results[0])
            {
                case "1":
                    if (Results[1] != string.Empty)
                    {
                        PayController.Show(Results[1], OId);
                    }else
                    {
                        UguiMessageBox.Show("提示", "服务器出错");
                    }
                    break;
                case "-1":
                    UguiMessageBox.Show("提示", Results[1]);
                    break;
            }
        }
    }

    //通过地址码添加产品
    public void QRAddProduct()
    {
        QRViewer.Show((string Result) =>
        {
            // Only codes that contain the app's network URL are accepted; the product id comes
            // from their id parameter.
            if (Result.Contains(GlobalClass.NetworkUrl))
            {
                string Productid = GlobalClass.GetUrlParameter(Result, "id");
                if (Productid != string.Empty)
                {
                    for (int i = 0; i < ProductList.childCount; i++ )
                    {
                        // Cell names are product ids, so a match means the product is already
                        // listed; the return leaves only this callback.
                        if (Productid == ProductList.GetChild(i).name)
                        {
                            UguiMessageBox.Show("提示", "该产品已经在列表中");
                            return;
                        }
                    }
                    ArrayList Ids = new ArrayList();
                    Ids.Add(Productid);
                    StartCoroutine(CreatProduct(Ids));
                }
            }
        });
    }

    //打开产品
    public void ShowAddProduct()
    {
        // The ids already listed are passed to the viewer as keys, with null values, of the
        // selected set.
        Hashtable SelectList = new Hashtable();
        for (int i = 0; i < ProductList.childCount; i++)
        {
            SelectList.Add(ProductList.GetChild(i).name, null);
        }

        ProductViewer.Show(SelectList, (ArrayList Items) =>
        {
            StartCoroutine(CreatProduct(Items));
        });
    }

    //添加产品
    private IEnumerator CreatProduct(ArrayList SelectProducts)
    {
        // The first yield lets the waiting box draw before the loop starts loading.
        UguiWaitingBox.Show("添加中...");
        yield return null;
        WWW LoadTexture = null;
        for (int i = 0; i < SelectProducts.Count; i++)
        {
            string ProductId = SelectProducts[i].ToString();
            // Ids that are not in the product dictionary are skipped without notice.
            if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
            {
                ProductData data = GlobalClass.ProductDictionary[ProductId];
                GameObject productCell = Instantiate(Resources.Load("Order/OrderProductBase")) as GameObject;
                productCell.name = ProductId;
                productCell.transform.SetParent(ProductList, false);
                productCell.transform.Find("ProductText").GetComponent<Text>().text = "编号：" + data.Name + "\n尺寸：" + data.Size;
                // Each thumbnail is read from disk through a file URL, one product per yielded
                // load; if loading fails the cell keeps its default image.
                LoadTexture = new WWW("file://"+GlobalClass.EscapeURL(data.Image));
                yield return LoadTexture;
                if (string.IsNullOrEmpty(LoadTexture.error))
                {
                    productCell.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 60, 60,true,true);
                }
                productCell.GetComponent<OrderProduct>().PriceChange += new OrderProduct.PriceChangeEventHandler(CalculateTotal);
                productCell.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(ShowProduct);
                productCell.transform.Find("DeletePanel/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += new ButtonClick.ButtonClickEventHandler(DeleteProduct);
                productCell.transform.Find("PriceInputField").GetComponent<InputField>().text = data.Price;
                productCell.GetComponent<OrderProduct>().PriceEndEdit();
            }
        }

        UguiWaitingBox.Close();
        // In a ScrollRect a vertical normalized position of 0 is the bottom, so the list scrolls
        // to the cells just added.
        ProductScrollRect.verticalNormalizedPosition = 0f;
    }

    //保存预览图
    public void SaveToPicture()
    {
        // The album name is the last path segment plus "SceneImage": for a PlanPath of "a/b/plan1"
        // it is "plan1SceneImage", and the file read is "a/b/plan1/SceneImage.jpg".
        string ImageName = PlanPath.Split('/')[PlanPath.Split('/').Length - 1] + "SceneImage";

        if (ImageViewer.SaveImage(PlanPath + "/SceneImage.jpg", ImageName))
        {
            UguiNoticeBox.Show("图片已经保存到相册中");
        }
    }

    public void Add_Address()
    {
        QRCodeValidationView.Show(NetAddressUrl, (string result) =>
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(result);
            // The validated result must be XML with a note/xml node whose name, tel, address and
            // rem attributes fill the receiver and the order note.
            XmlNode node = doc.SelectSingleNode("note/xml");
            SetAddress(node.Attributes["name"].Value, node.Attributes["tel"].Value, node.Attributes["address"].Value);
            NoteInput.text = node.Attributes["rem"].Value;
        });
    }
}
