// The product, own-product editor, label printing, shop and order jobs, through the app's own code.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class ProductJobTests : EngineTest
{
    const string P = "Menu/UIWindow/Product", S = "Menu/UIWindow/Shop";

    /// <summary>What a login as demo and the data sync leave: the seed data set and the account's state; device files in the data folder.</summary>
    public ProductJobTests()
    {
        var seed = Path.GetFullPath("../../../../stubs/Server/data/files");
        foreach (var f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(Data, "Files", Path.GetRelativePath(seed, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        GlobalClass.NetworkUrl = ServerTests.Backend.Value;
        (UserDataHelper.User_Name, UserDataHelper.Brand, UserDataHelper.Role, UserDataHelper.Permissions, UserDataHelper.appType) = ("demo", "3", "4", "0000000", AppType.PUBLIC);
        (GlobalClass.ProductDictionary, GlobalClass.ProductMenuNodes, ProductController.ProductId) = (null, null, "");
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
        foreach (var d in new[] { "ALBUM_DIR", "PRINTER_OUT" }) Environment.SetEnvironmentVariable(d, Path.Combine(Data, d));
        Directory.CreateDirectory(Path.Combine(Data, "ALBUM_DIR"));
    }

    public override void Dispose()
    {
        foreach (var d in new[] { "ALBUM_DIR", "PRINTER_OUT", "CAMERA_IMAGE" }) Environment.SetEnvironmentVariable(d, null);
        (UserDataHelper.User_Name, UserDataHelper.Permissions, UserDataHelper.appType) = ("demo_user", "1111031", AppType.PUBLIC);
        (GlobalClass.ProductDictionary, GlobalClass.ProductMenuNodes) = (null, null);
        base.Dispose();
    }

    static string Input(string path) => Find(path).GetComponent<InputField>().text;
    /// <summary>Waits for a message box, returns its text and presses its Ok button.</summary>
    static string Box(bool ok = true)
    {
        Assert.True(RunUntil(() => Message != null));
        var m = Message;
        Run(ok ? "click MessageBoxCanvas/OkBtn" : "click MessageBoxCanvas/CanelBtn");
        Frames(2);
        return m;
    }
    static string Rows(string list) => string.Join(",", Enumerable.Range(0, Find(list).transform.childCount).Select(i => Find(list).transform.GetChild(i).gameObject).Where(g => g.activeSelf).Select(g => g.name));
    static void ListIs(string list, string rows) { RunUntil(() => Rows(list) == rows, 5); Assert.Equal(rows, Rows(list)); }
    static void Open(string tab) { MenuController.SceneName = tab; SceneManager.LoadScene("PeiDeng"); Frames(5); }
    static void Camera(string text)
    {
        var file = Path.Combine(Application.persistentDataPath, "qr.png");
        File.WriteAllBytes(file, QRTool.CreatQRTextureForString(text).EncodeToPNG());
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", file);
    }
    /// <summary>A request to the backend as another client (a phone, the order list) makes it.</summary>
    static string Post(string url, params (string, string)[] fields) =>
        new System.Net.Http.HttpClient().PostAsync(url, new System.Net.Http.FormUrlEncodedContent(fields.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)))).Result.Content.ReadAsStringAsync().Result;
    static string ProductQR(string cid) => GlobalClass.NetworkUrl + "/front/?a=product&id=" + cid + "&brandid=3";

    [Fact]
    public void ProductCentreBrowsesSearchesShowsDetailFavouritesScansAndBuys()
    {
        Open("Product");
        Assert.Equal("p1001", Rows(P + "/PPage/List"));
        Run($"click {P}/TreeViewMenu/101");
        Frames(3);
        Assert.Equal("p1002,p1003", Rows(P + "/PPage/List"));
        Run($"set {P}/SelectInputField zzz");
        Run($"call {P} SelectProduct @{P}/SelectInputField");
        Assert.Equal("没有搜索到符合条件的产品！", Box());
        // detail: price, size, accessory and effect image; the effect image shows big
        Run($"call {P}/PPage ItemClick @{P}/PPage/List/p1001");
        Frames(3);
        Assert.Equal(("￥399", "500X500mm"), (Text(P + "/ProductInformation/PricePanel/ProductPrice"), Text(P + "/ProductInformation/ProductSize")));
        Assert.Equal("product,peijian0,xiaoguo0", Rows(P + "/MinImageList"));
        Assert.Equal(ProductQR("p1001"), Product.Init.ProductShareUrl);
        Run($"click {P}/MinImageList/xiaoguo0");
        Assert.Equal(300, Find(P + "/ProductImage").GetComponent<Image>().sprite.texture.height);
        // favourites: local (the collection view) and on the server
        Run($"set {P}/PPage/List/p1002/Collection on");
        Run($"call {P}/PPage Collection_ValueChange @{P}/PPage/List/p1002/Collection");
        Find(P + "/CollectionTog").GetComponent<Toggle>().isOn = true;
        Run($"call {P} Collection_ValueChange @{P}/CollectionTog");
        Frames(3);
        Assert.Equal("p1002", Rows(P + "/PPage/List"));
        Find(P + "/CollectionTog").GetComponent<Toggle>().isOn = false; // off again: the list from before the empty search
        Run($"call {P} Collection_ValueChange @{P}/CollectionTog");
        ListIs(P + "/PPage/List", "p1002,p1003");
        Run($"call {P}/PPage Collection_Click @{P}/PPage/List/p1002");
        Assert.True(RunUntil(() => GameObject.Find("NoticeBoxCanvas")?.GetComponent<UguiNoticeBox>().Message.text == "收藏成功"));
        // QR image to the album, cart, scan
        Run($"call {P} SaveQRImage");
        Assert.True(RunUntil(() => File.Exists(Path.Combine(Data, "ALBUM_DIR", "DD-1001.jpg"))));
        Run($"call {P} AddShopCar");
        Run($"call {P} ShowShopCar");
        Assert.Equal("DD-1001\n", Text("ShopCarCanvas/ListText"));
        Camera(ProductQR("p1003"));
        Run($"call {P} QRShow");
        Assert.True(RunUntil(() => Input(P + "/SelectInputField") == "SD-1003"));
        // place in a scene: the scene library opens with the product chosen for DIY
        DataHelper.CreateAllSceneDataBase();
        Run($"call {P} SceneBtn_Click");
        Frames(3);
        Assert.Equal(("p1001", "PeiDeng"), (ProductController.ProductId, Find("Menu/UIWindow").transform.GetChild(0).name));
    }

    /// <summary>A 300x300 album photo: a red disc of radius 90 on black.</summary>
    void AlbumPhoto()
    {
        var t = new Texture2D(300, 300);
        for (int x = 0; x < 300; x++)
            for (int y = 0; y < 300; y++) t.SetPixel(x, y, (x - 150) * (x - 150) + (y - 150) * (y - 150) < 8100 ? Color.red : Color.black);
        File.WriteAllBytes(Path.Combine(Data, "ALBUM_DIR", "lamp.png"), t.EncodeToPNG());
    }

    [Fact]
    public void OwnProductEditorCutsClearsLightsUploadsAndTheProductIsDeleted()
    {
        Open("Product");
        Run($"call {P} ShowEditProduct");
        Frames(2);
        const string E = "ProductEdit(Clone)/Canvas", C = E + "/CutAreaMaskPanel", L = E + "/LightEditPanel";
        // a pick from the empty album fails; the next editor's pick still reaches that editor
        Run($"call {E} PhotoLoadTexture @{E}");
        Assert.Equal("No image in the album", Box());
        Run($"call {E} Quit");
        AlbumPhoto();
        Run($"call {P} ShowEditProduct");
        Frames(2);
        Run($"call {E} PhotoLoadTexture @{E}");
        Assert.True(RunUntil(() => Text(E + "/ImageSizeText") == "尺寸：300x300"));
        // cut: four points around the middle of the 100x100 mask, then close, cut and save
        Run($"call {E} OpenCutAreaMask");
        Run($"set {C}/Add on");
        Run($"call {C}/CutMask ChangeState @{C}/Add");
        foreach (var (x, y) in new[] { (-40, -40), (40, -40), (40, 40), (-40, 40) }) Run($"click {C}/CutMask {x} {y}");
        Run($"call {C}/CutMask ClosePolygon");
        Run($"call {C}/CutMask Cut");
        Run($"call {C}/CutMask Save");
        Assert.Equal("尺寸：250x250", Text(E + "/ImageSizeText"));
        // clear the key colour (black): the corners of the cut go clear, the disc stays
        Run($"call {E} OpenClearMask");
        Run($"call {E}/ClearPanel CreatBtn");
        Run($"call {E}/ClearPanel/ClearMask Save");
        var img = Find(E + "/Image").GetComponent<Image>().sprite.texture;
        Assert.Equal((0f, 1f), (img.GetPixel(15, 15).a, img.GetPixel(125, 125).r));
        // light editor: a point and a spot light, intensity and range, a colour, save
        Run($"call {E} OpenLightEdit");
        Run($"call {L} AddPointLight");
        Run($"call {L} AddSpotLight");
        Run($"call {L}/AdjustPanel ShowAjustPanel");
        Run($"set {L}/AdjustPanel/IntensitySlider 0.8");
        Run($"call {L}/AdjustPanel LightChangeIntensity");
        Run($"call {L}/AdjustPanel Save");
        Assert.Equal("设置保存成功", Box());
        Run($"call {L}/ColorPanel ShowAjustPanel @{L}/ModePanel/LightMode/ProductImage/pointlight");
        Run($"click {L}/ColorPanel/CP 0 50");
        Run($"call {L} Save");
        Assert.StartsWith("[光源文件已创建]", Text(E + "/ImageSizeText"));
        // upload: the product joins the user's catalogue with its light file
        Run($"call {E} Upload");
        Assert.True(RunUntil(() => GameObject.Find("ProductEdit(Clone)") == null));
        GlobalClass.SetProductMenuAndContent();
        var made = GlobalClass.ProductDictionary.Values.Single(d => d.ParentId == GlobalClass.UserProductPid);
        var plan = PressData.DescSerialization<MySaveFiles>(File.ReadAllBytes(made.File_Path)).Plans[0].PlanDetails;
        Assert.Contains("type='Spot'", plan);
        Assert.Contains("type='Point' color='RGBA(0.000, 1.000, 1.000, 1.000)' intensity='0.8'", plan);
        // delete it from the catalogue: files gone, version moved on
        Run($"click {P}/TreeViewMenu/{GlobalClass.UserProductPid}");
        Frames(3);
        Assert.Equal(made.Id, Rows(P + "/PPage/List"));
        var version = File.ReadAllText(Path.Combine(GlobalClass.GetUserProduct_Path(), "products_content.xml"));
        Run($"call {P}/PPage Delete @{P}/PPage/List/{made.Id}");
        Assert.Equal("您确定要删除该产品" + made.Name + "吗", Box());
        Assert.True(RunUntil(() => !File.Exists(made.File_Path)));
        Assert.False(File.Exists(made.Image));
        Assert.NotEqual(version, File.ReadAllText(Path.Combine(GlobalClass.GetUserProduct_Path(), "products_content.xml")));
        // a plain photo whose upload fails goes up again as a png
        Run($"call {P} ShowEditProduct");
        Frames(2);
        Run($"call {E} PhotoLoadTexture @{E}");
        Assert.True(RunUntil(() => Text(E + "/ImageSizeText") == "尺寸：300x300"));
        UserDataHelper.User_Name = "nobody";
        Run($"call {E} Upload");
        Assert.Equal("账号不存在", Box());
        UserDataHelper.User_Name = "demo";
        Run($"call {E} Upload");
        Assert.True(RunUntil(() => GameObject.Find("ProductEdit(Clone)") == null));
        GlobalClass.SetProductMenuAndContent();
        Assert.EndsWith(".png", GlobalClass.ProductDictionary.Values.Single(d => d.ParentId == GlobalClass.UserProductPid).File_Path);
    }

    [Fact]
    public void LabelPrintsThroughThePrinterAndThePrintList()
    {
        const string B = "BlueToothPrintCanvas", L = "PrintListCanvas";
        Open("Product");
        Run($"call {P}/PPage ItemClick @{P}/PPage/List/p1001");
        Frames(3);
        Run($"call {P} PrintQR");
        Run("set PrientProductCanvas/PriceInput 0399.567");
        Run("call PrientProductCanvas PriceEdit");
        Assert.Equal("399.56", Input("PrientProductCanvas/PriceInput"));
        Run("call PrientProductCanvas Print");
        Assert.True(RunUntil(() => GameObject.Find(B) != null));
        Frames(2);
        Run($"call {B} ShowSeachWidows");
        Assert.True(RunUntil(() => Find(B + "/DeviceList").transform.childCount == 1));
        Find(B + "/DeviceList").transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        Run($"call {B} Conn");
        Assert.True(RunUntil(() => Find(B + "/PrintSubmitBtn").GetComponent<Button>().interactable));
        Run($"call {B} PrintSumbit");
        Assert.Single(Directory.GetFiles(Path.Combine(Data, "PRINTER_OUT"), "*.png"));
        Run($"call {B} Close");
        // the print list: two labels added, one deleted, the other printed (and taken off the list)
        foreach (var price in new[] { "10", "20" })
        {
            Run($"call {P} PrintQR");
            Run($"set PrientProductCanvas/PriceInput {price}");
            Run("call PrientProductCanvas AddPrintList");
            Assert.True(RunUntil(() => GameObject.Find("PrientProductCanvas") == null));
        }
        Run($"call {P} PrintListShow");
        Frames(30);
        Assert.Equal("1,0", Rows(L + "/List"));
        Run($"call {L} DeleteItem @{L}/List/1");
        Run($"set {L}/List/0/Select on");
        Run($"call {L} Print");
        Assert.True(RunUntil(() => Rows(L + "/List") == ""));
        Assert.Equal(2, Directory.GetFiles(Path.Combine(Data, "PRINTER_OUT"), "*.png").Length);
        Assert.Empty(Directory.GetFiles(GlobalClass.GetUser_PrintPath(), "*.jpg"));
    }

    static void Shop() { Open("Shop"); Assert.True(RunUntil(() => Rows(S + "/Page/List") != "")); }
    /// <summary>A shop filter: the toggle with its handler, as the filter panel wires it.</summary>
    static void Sort(string name, bool on)
    {
        var tog = Find(S + "/FilterPanel/" + name).GetComponent<Toggle>();
        tog.isOn = on;
        Run($"call {S} Sort_ValueChange @{S}/FilterPanel/{name}");
    }

    [Fact]
    public void ShopStaysHiddenWithoutVipAndBehindItListsSortsFiltersAndKeepsFavourites()
    {
        Open("Product");
        Assert.False(Find("Menu/MenuRectTransform/List/Shop").activeSelf);
        UserDataHelper.appType = AppType.VIP;
        Shop();
        Assert.Equal("p1001", Rows(S + "/Page/List"));
        Run($"click {S}/TreeViewMenu/101");
        ListIs(S + "/Page/List", "p1002,p1003");
        // price sort: the lit arrow and the order agree (low to high first, then high to low)
        Sort("Price", true);
        ListIs(S + "/Page/List", "p1003,p1002");
        Assert.Equal(Color.white, Find(S + "/FilterPanel/Price/LTH").GetComponent<Image>().color);
        Sort("Price", true);
        ListIs(S + "/Page/List", "p1002,p1003");
        Assert.Equal(Color.white, Find(S + "/FilterPanel/Price/HTL").GetComponent<Image>().color);
        Find(S + "/InStock").GetComponent<Toggle>().isOn = true;
        Run($"call {S} InStockValueChange");
        ListIs(S + "/Page/List", "p1002");
        // favourite on; search; the favourites list; favourite off
        Frames(2);
        Run($"set {S}/Page/List/p1002/Collection on");
        Run($"call {S}/Page Favorite @{S}/Page/List/p1002/Collection");
        Assert.True(RunUntil(() => Text(S + "/Page/List/p1002/Collection/Text") == "已收藏"));
        Find(S + "/InStock").GetComponent<Toggle>().isOn = false;
        Run($"set {S}/SelectInputField SD");
        Run($"call {S} GetProductData");
        ListIs(S + "/Page/List", "p1003");
        Find(S + "/Favorites").GetComponent<Toggle>().isOn = true;
        Run($"call {S} FavoriteList @{S}/Favorites");
        ListIs(S + "/Page/List", "p1002");
        Frames(2);
        Run($"set {S}/Page/List/p1002/Collection off");
        Run($"call {S}/Page Favorite @{S}/Page/List/p1002/Collection");
        Assert.True(RunUntil(() => Text(S + "/Page/List/p1002/Collection/Text") == "未收藏"));
        Assert.Null(Message);
    }

    [Fact]
    public void ShopDetailSwitchesColourTakesAnAddOnToTheCartAndBuysIntoTheVipOrderForm()
    {
        const string D = S + "/Details/Panel";
        UserDataHelper.appType = AppType.VIP;
        Shop();
        Run($"click {S}/TreeViewMenu/101");
        ListIs(S + "/Page/List", "p1002,p1003");
        Run($"call {S}/Page Item_Click @{S}/Page/List/p1002");
        Assert.True(RunUntil(() => Rows(D + "/ColorList") == "p1002,p1003"));
        Run($"click {D}/ColorList/p1003");
        Assert.True(RunUntil(() => Text(D + "/TitleText") == "SD-1003"));
        Run($"call {S}/Details AddShopCar");
        Assert.True(RunUntil(() => GameObject.Find("NoticeBoxCanvas")?.GetComponent<UguiNoticeBox>().Message.text == "已添加到购物车"));
        Run($"call {S}/Details Close");
        Run($"click {S}/TreeViewMenu/102");
        ListIs(S + "/Page/List", "p1001");
        Run($"call {S}/Page Item_Click @{S}/Page/List/p1001");
        Assert.True(RunUntil(() => Text(D + "/TitleText") == "DD-1001" && Find(D + "/MainImage").GetComponent<Image>().sprite != null));
        Assert.Equal(("12", "无"), (Text(D + "/StockText"), Find(D + "/ZengZhiList").transform.GetChild(0).Find("Dropdown").GetComponent<Dropdown>().captionText.text));
        var addOn = Find(D + "/ZengZhiList").transform.GetChild(0);
        addOn.GetComponent<Toggle>().isOn = true;
        addOn.Find("Dropdown").GetComponent<Dropdown>().value = 1;
        Run($"call {S}/Details AddShopCar");
        Assert.True(RunUntil(() => UguiWaitingBox.WaitingBox == null && GameObject.Find("NoticeBoxCanvas")?.GetComponent<UguiNoticeBox>().Message.text == "已添加到购物车"));
        // the cart lists both rows; ordering from it takes both to the VIP form, the stored order, and empties the cart
        Run($"call {S} ShowShopCar");
        const string C = "VIPShopCarCanvas/List", V = "VIPItemOrderCanvas(Clone)";
        RunUntil(() => GameObject.Find("VIPShopCarCanvas") != null && Rows(C) == "p1003,p1001");
        Assert.Equal("p1003,p1001", Rows(C));
        Assert.Equal("DD-1001\n价格：399.00\n增值服务：上门安装  50.00", Text(C + "/p1001/ProductText"));
        Run("call VIPShopCarCanvas PayClick");
        Assert.True(RunUntil(() => GameObject.Find(V) != null));
        Frames(3);
        Assert.Equal(("p1003,p1001", "449.00"), (Rows(V + "/OrderWindows/Product/ProductPanel/Viewport/List"), Text(V + "/OrderWindows/Other/Total/TotalText")));
        Run($"call {V} SetAddress 张三 13800000000 北京路1号");
        Run($"call {V} Sumbit");
        var no = Box(false).Split('：')[1].Split('\n')[0];
        var id = System.Text.RegularExpressions.Regex.Match(Post(GlobalClass.NetworkApi, ("a", "orderlist"), ("username", "demo"), ("state", "all"), ("select", no)), "id=\"(\\d+)\"").Groups[1].Value;
        var info = Post(GlobalClass.NetworkApi, ("a", "orderinfo"), ("id", id));
        Assert.Contains("proid=\"p1003\"", info);
        Assert.Contains("contemt=\"上门安装\"", info);
        Run($"call {S} ShowShopCar");
        Assert.Equal("购物车中暂无商品", Box());
        Run($"call {S}/Details PayClick");
        Assert.True(RunUntil(() => GameObject.Find("VIPItemOrderCanvas(Clone)") != null));
        Frames(3);
        const string O = "VIPItemOrderCanvas(Clone)/OrderWindows";
        Assert.Equal(("449.00", "上门安装"), (Text(O + "/Other/Total/TotalText"), Text(O + "/Product/ProductPanel/Viewport/List/p1001/ZengZhi/Text")));
    }

    [Fact]
    public void ItemOrderFormAddsRowsByQrAndPickerTakesAScannedAddressSubmitsAndStaysUnpaid()
    {
        const string F = "ItemOrderCanvas(Clone)", O = F + "/OrderWindows", R = O + "/Product/ProductPanel/Viewport/List";
        File.Copy(Path.Combine(Data, "Files/3/uploadfile/p1001b.png"), Path.Combine(Data, "Files/3/uploadfile/p1001.png"), true); // 400px: the order thumbnail is scaled down
        Open("Product");
        Run($"call {P}/PPage ItemClick @{P}/PPage/List/p1001");
        Frames(3);
        Run($"call {P} PayClick");
        Assert.True(RunUntil(() => GameObject.Find(F) != null));
        Frames(2);
        Run($"call {F} Sumbit");
        Assert.Equal("请确定收货信息", Box());
        // rows: by product QR (price 0) and by the picker (price 89); one deleted; a quantity; other costs
        Camera(ProductQR("p1003"));
        Run($"call {F} QRAddProduct");
        Assert.True(RunUntil(() => Rows(R) == "p1001,p1003"));
        Pick(F, true);
        Assert.True(RunUntil(() => Text(O + "/Other/Total/TotalText") == "488.00"));
        Assert.Equal("p1001,p1003,p1002", Rows(R));
        Run($"set {O}/Product/ProductEditor/DeleteProductBtn on");
        Run($"call {F} SwitchDeleteProduct @{O}/Product/ProductEditor/DeleteProductBtn");
        Run($"click {R}/p1001/DeletePanel/DeleteBtn");
        Assert.Equal("您确定要从列表中删除该产品吗？", Box());
        Run($"call {R}/p1002 ChangeSum @{R}/p1002/Add");
        Run($"set {O}/Other/Expenses/ExpensesInputField 5");
        Run($"call {F} OtherExpensesEndEdit");
        Assert.Equal("183.00", Text(O + "/Other/Total/TotalText"));
        Find(O + "/Other/Way/1").GetComponent<Toggle>().isOn = true;
        Run($"call {F} ChangeWay @{O}/Other/Way/1");
        // the address by the scan link: a phone posts it, the form takes it
        Run($"call {F} Add_Address");
        Assert.Equal("1", Post(QRCodeValidationView.AddressUrl, ("name", "李四"), ("tel", "13900000000"), ("address", "上海路2号"), ("rem", "请放门口")));
        Assert.True(RunUntil(() => Text(O + "/Other/Address/AddressInformation/AddressText") == "姓名：李四    联系电话：13900000000\n地址：上海路2号"));
        Assert.Equal("请放门口", Input(O + "/Other/NoteInputField"));
        // submit: the order number, then pay answers unpaid
        Run($"call {F} Sumbit");
        var no = Box().Split('：')[1].Split('\n')[0];
        Assert.Equal("支付未完成", Box());
        var order = Post(GlobalClass.NetworkApi, ("a", "orderlist"), ("username", "demo"), ("state", "all"), ("select", no), ("type", "1"));
        Assert.Contains("total=\"183\"", order);
        Assert.Contains("shipping=\"1\"", order);
    }

    /// <summary>A saved plan as PlanController leaves it: its picture and ProgramList.xml naming product*index.</summary>
    string Plan(params string[] products)
    {
        var dir = Path.Combine(Data, "plan" + products.Length);
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(dir + "/SceneImage.jpg", new Texture2D(64, 48).EncodeToJPG());
        File.WriteAllText(dir + "/ProgramList.xml", "<note version='4.0'><ambient intensity='0.5' />" + string.Concat(products.Select((p, i) => $"<product name='{p}*{i}' />")) + "</note>");
        return dir;
    }

    /// <summary>Adds p1002 (price 89) to an order form through the product picker.</summary>
    static void Pick(string form, bool firstEmpty)
    {
        Run($"call {form} ShowAddProduct");
        Assert.True(RunUntil(() => GameObject.Find("ProductViewerCanvas(Clone)/TreeViewMenu/101") != null));
        if (firstEmpty) Assert.Equal("该系列暂无产品", Box()); // the first series has nothing left to add
        Run("click ProductViewerCanvas(Clone)/TreeViewMenu/101");
        Assert.True(RunUntil(() => Rows("ProductViewerCanvas(Clone)/PList/List") == "p1002"));
        Run("set ProductViewerCanvas(Clone)/PList/List/p1002 on");
        Run("call ProductViewerCanvas(Clone)/PList Select_Click @ProductViewerCanvas(Clone)/PList/List/p1002");
        Run("call ProductViewerCanvas(Clone) AddProduct");
    }

    [Fact]
    public void PlanOrderFormsPromptAddPickEditAndDeleteCustomersAndSubmitAZeroTotal()
    {
        // the DIY form: the plan's products once each; the prompts for a missing address and no products
        SceneManager.LoadScene("DIY");
        Frames(3);
        const string D = "DIY/Order", W = D + "/OrderWindows", R = W + "/Product/ProductPanel/Viewport/List";
        Run($"call {D} SetOrderInformation plan S101 {Plan("p1001", "p1003", "p1001")}");
        Assert.True(RunUntil(() => Text(W + "/Other/Total/TotalText") == "399"));
        Assert.Equal("p1001,p1003", Rows(R));
        Pick(D, true); // a picked product comes with its price
        Assert.True(RunUntil(() => Text(W + "/Other/Total/TotalText") == "488"));
        Run($"call {D} Sumbit");
        Assert.Equal("请确定收货信息", Box());
        var name = "客户" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Run($"set {W}/Other/Address/AddressEditor/NameInputField {name}");
        Run($"set {W}/Other/Address/AddressEditor/PhoneInputField 13700000000");
        Run($"set {W}/Other/Address/AddressEditor/AddressInputField 广州路3号");
        Run($"call {D} AddCustomer");
        Assert.Equal("是否将信息添加到客户列表？", Box());
        Assert.Equal("客户添加成功", Box());
        foreach (var row in new[] { "p1001", "p1003", "p1002" })
        {
            Run($"call {R}/{row}/DeletePanel/DeleteBtn Button_Click @{R}/{row}/DeletePanel/DeleteBtn");
            Box();
        }
        Run($"call {D} Sumbit");
        Assert.Equal("请至少选择一个产品", Box());
        // the Manage form: the customer picker (search, pick, edit, delete), then a zero total
        var form = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Manage/Plan"))).GetComponent<ManageOrderController>();
        Frames(2);
        const string M = "Plan(Clone)", C = "CustomerCanvas(Clone)";
        form.SetOrderInformation("plan", "S101", Plan("p1003"));
        Assert.True(RunUntil(() => Text(M + "/OrderWindows/Other/Total/TotalText") == "0.00"));
        Pick(M, false);
        Assert.True(RunUntil(() => Text(M + "/OrderWindows/Other/Total/TotalText") == "89.00"));
        const string X = M + "/OrderWindows/Product/ProductPanel/Viewport/List/p1002/DeletePanel/DeleteBtn";
        Run($"call {X} Button_Click @{X}");
        Box();
        Run($"call {M} SelectCustomer");
        Assert.True(RunUntil(() => Rows(C + "/CPage/List") != ""));
        Run($"set {C}/SelectInputField {name}");
        Run($"call {C} SelectCustomer @{C}/SelectInputField");
        Frames(3);
        var item = Find(C + "/CPage/List").transform.GetChild(0);
        Assert.Equal(name, item.Find("CustomerInformation/NameText").GetComponent<Text>().text);
        item.GetComponent<Customer>().Edit_Click();
        item.Find("CustomerEdit/NameInputField").GetComponent<InputField>().text = name + "改";
        item.GetComponent<Customer>().Save_Click();
        Assert.Equal("保存成功", Box());
        item.Find("CustomerInformation/Select").GetComponent<Toggle>().isOn = true;
        Run($"call {C}/CPage Select @{C}/CPage/List/{item.name}/CustomerInformation/Select");
        Run($"call {C} Sumbit");
        Assert.Equal($"姓名：{name}改    联系电话：13700000000\n地址：广州路3号", Text(M + "/OrderWindows/Other/Address/AddressInformation/AddressText"));
        // two more customers: the one deleted is the first of three
        foreach (var other in new[] { "乙", "丙" }) Post(GlobalClass.NetworkApi, ("a", "addcustomer"), ("username", "demo"), ("customername", other), ("customerphone", "1"), ("customeraddress", "1"));
        Run($"call {M} SelectCustomer");
        Assert.True(RunUntil(() => Rows(C + "/CPage/List").Split(',').Contains(item.name)));
        Run($"call {C}/CPage DeleteNetWorkItem @{C}/CPage/List/{item.name}");
        Assert.Equal("删除客户成功", Box());
        var left = Post(GlobalClass.NetworkApi, ("a", "cuslist"), ("username", "demo"));
        Assert.DoesNotContain(name, left);
        var ids = string.Join(",", System.Text.RegularExpressions.Regex.Matches(left, "id=\"(\\d+)\"").Select(m => m.Groups[1].Value));
        ListIs(C + "/CPage/List", ids);
        foreach (var text in new[] { "乙", "" }) // a search, then the cleared field lists all but the deleted one
        {
            Run($"set {C}/SelectInputField \"{text}\"");
            Run($"call {C} SelectCustomer @{C}/SelectInputField");
        }
        ListIs(C + "/CPage/List", ids);
        Run($"call {M} Sumbit");
        Assert.Equal("该订单合计为‘0’，确定要提交吗？", Box());
        Assert.StartsWith("订单提交成功。", Box(false));
    }

    [Fact]
    public void OrderRowPriceQuantityAndNoteInputRules()
    {
        UserDataHelper.Permissions = "0000001";
        SceneManager.LoadScene("Main");
        Frames(1);
        var row = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Order/OrderProductBase"))).GetComponent<OrderProduct>();
        InputField field(string name) => row.transform.Find(name).GetComponent<InputField>();
        Assert.True(field("PriceInputField").readOnly);
        // price: two decimals, no leading zero, empty is 0
        foreach (var (typed, shown) in new[] { ("0399.567", "399.56"), ("12.5", "12.5"), ("0.75", "0.75") })
        {
            field("PriceInputField").text = typed;
            row.PriceEdit();
            Assert.Equal(shown, field("PriceInputField").text);
        }
        field("PriceInputField").text = "";
        row.PriceEndEdit();
        Assert.Equal(("0", 0f), (field("PriceInputField").text, row.Price));
        // quantity: no leading zero, at least 1, the buttons stop at 1
        field("SumInputField").text = "012";
        row.SumEdit();
        Assert.Equal("12", field("SumInputField").text);
        field("SumInputField").text = "0";
        row.SumEndEdit();
        Assert.Equal(("1", 1), (field("SumInputField").text, row.Sum));
        row.ChangeSum(row.transform.Find("Minus").GetComponent<Button>());
        Assert.Equal(1, row.Sum);
        row.ChangeSum(row.transform.Find("Add").GetComponent<Button>());
        Assert.Equal(("2", 2), (field("SumInputField").text, row.Sum));
        // the note loses the record separators * and $
        field("NoteInputField").text = "加急*送$货";
        row.NoteEndEdit();
        Assert.Equal("加急送货", row.Note);
    }

    [Fact]
    public void OtherCostsTakeTwoDecimalsAndCountInTheTotal()
    {
        SceneManager.LoadScene("Main");
        Frames(1);
        GlobalClass.SetProductMenuAndContent();
        ItemOrderController.Show(new System.Collections.Generic.List<string> { "p1001", "p1003" }, "");
        Frames(2);
        const string F = "ItemOrderCanvas(Clone)", X = F + "/OrderWindows/Other/Expenses/ExpensesInputField", T = F + "/OrderWindows/Other/Total/TotalText";
        Assert.Equal("399.00", Text(T));
        Find(X).GetComponent<InputField>().text = "05.678";
        Run($"call {F} OtherExpensesEdit");
        Run($"call {F} OtherExpensesEndEdit");
        Assert.Equal(("5.67", "404.67"), (Input(X), Text(T)));
        Find(X).GetComponent<InputField>().text = "";
        Run($"call {F} OtherExpensesEndEdit");
        Assert.Equal(("0", "399.00"), (Input(X), Text(T)));
    }

    [Fact]
    public void CatalogueReadsPricesEffectImagesAccessoriesAndTheUsersOwnProducts()
    {
        File.WriteAllText(Path.Combine(GlobalClass.GetUserProduct_Path(), "products_content.xml"),
            "<note version='2'><xml cid='up9' parentid='udemo' title='DIY-9' ptitle='自定义产品' file='up9.bluecs' src='up9_s.png' price=''/></note>");
        GlobalClass.SetProductMenuAndContent();
        var user = GlobalClass.ProductMenuNodes.Cast<System.Xml.XmlNode>().Last();
        Assert.Equal(("udemo", "自定义产品", "6"), (user.Attributes["tid"].Value, user.Attributes["title"].Value, user.Attributes["parentid"].Value));
        var d = GlobalClass.ProductDictionary;
        Assert.Equal(("399", "", "现代吊灯"), (d["p1001"].Price, d["p1003"].Price, d["p1001"].ParentName));
        Assert.EndsWith("/Files/3/uploadfile/p1001x1.png", (string)d["p1001"].XiaoGuoList[0]);
        var pj = (PeiJian)d["p1001"].PeiJianList[0];
        Assert.Equal(("吊线", "20"), (pj.Name, pj.Size));
        Assert.Equal(Path.Combine(GlobalClass.GetUserProduct_Path(), "up9.bluecs"), d["up9"].File_Path.Replace('/', Path.DirectorySeparatorChar));
    }

    [Fact]
    public void ColourClearKeepsColoursOutsideTheTolerance()
    {
        SceneManager.LoadScene("Main");
        Frames(1);
        var edit = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("ProductEdit"))).transform.Find("Canvas/ClearPanel");
        edit.gameObject.SetActive(true);
        var clear = edit.GetComponent<ClearColor>();
        Frames(1);
        clear.ColorKey = new Color(0.5f, 0.5f, 0.5f);
        clear.deltaVSDR.value = 20;
        clear.ChangeDelta(clear.deltaVSDR);
        var t = new Texture2D(3, 1);
        t.SetPixels(new[] { new Color(0.55f, 0.55f, 0.55f), new Color(0.8f, 0.8f, 0.8f), new Color(0.55f, 0.45f, 0.45f) });
        clear.Creat(t);
        var r = (Texture2D)clear.Image.texture;
        // grey within 20 of the key's brightness goes clear; brighter grey and a tinted pixel (other saturation) stay
        Assert.Equal((0f, 1f, 1f), (r.GetPixel(0, 0).a, r.GetPixel(1, 0).a, r.GetPixel(2, 0).a));
        Assert.True(new CutAreaMask().IsPointInPolygon(new Vector2(2, 2), new[] { new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10) }));
    }
}
