// The Main, PeiDeng and Manage jobs, through the app's own code against the backend replacement.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class MainJobTests : EngineTest
{
    static string Backend => ServerTests.Backend.Value;
    static string Store => Environment.GetEnvironmentVariable("SERVER_DATA");
    static readonly HttpClient Http = new HttpClient();
    readonly string oldUrl = Player.Settings.ServerUrl;
    const string U = "Menu/UIWindow/User", S = "Menu/UIWindow/PeiDeng", M = "Menu/UIWindow/Manage";

    public MainJobTests()
    {
        Player.Settings.ServerUrl = Backend;
        Player.Scenes.Register();
        (GlobalClass.ProductDictionary, GlobalClass.ProductMenuNodes) = (null, null); // a catalogue read from another test's folder
    }

    public override void Dispose()
    {
        Player.Settings.ServerUrl = oldUrl;
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", null);
        base.Dispose();
    }

    /// <summary>Waits for a message box, returns its text and presses its Ok (or Canel) button.</summary>
    static string Box(string button = "OkBtn")
    {
        Assert.True(RunUntil(() => Message != null));
        var text = Message;
        Run("click MessageBoxCanvas/" + button);
        Frames(1);
        return text;
    }
    static string[] Items(string list) => Find(list).transform.children.Where(c => c.gameObject.activeSelf).Select(c => c.name).ToArray();

    static string Post(params string[] kv)
    {
        var form = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) form[kv[i]] = kv[i + 1];
        return Http.PostAsync(Backend + "/front/?m=interface", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }
    static string Query(string sql, string p)
    {
        using var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(Store, "store.db"));
        c.Open();
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.Parameters.AddWithValue("@p", p);
        return cmd.ExecuteScalar()?.ToString();
    }
    static string SmsCode() => File.ReadLines(Path.Combine(Store, "outbox.txt")).Last().Split(' ').Last();

    /// <summary>A fresh account of our own (tests that change an account's data leave the seeded ones alone).</summary>
    static (string name, string tel) Register()
    {
        var id = Guid.NewGuid().ToString("N");
        var (name, tel) = ("mj" + id.Substring(0, 8), "137" + (Math.Abs(id.GetHashCode()) % 100000000).ToString("00000000"));
        Post("a", "verify", "coutrycode", "86", "tel", tel);
        var sms = Post("a", "sendsms", "coutrycode", "86", "tel", tel, "verify", Query("SELECT digits FROM captcha WHERE caller=@p", "tel:86-" + tel)).Split('*')[1];
        Assert.StartsWith("1*", Post("a", "m_reg", "name", name, "password", "123456", "type", "4", "nickname", "测试", "tel", tel, "coutrycode", "86", "xingbie", "男", "VerificationId", sms, "VerificationCode", SmsCode()));
        return (name, tel);
    }

    /// <summary>Discovery, password login and the first data sync, as a person does them; ends in Main.</summary>
    static void LogIn(string user = "demo")
    {
        SceneManager.LoadScene("Load");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Login"));
        Run("set Login/LoginWindows/Panel/UserNameInputField " + user);
        Run("set Login/LoginWindows/Panel/PassWordInputField 123456");
        Run("call Login Login_Click");
        Assert.True(RunUntil(() => { if (Message != null) Run("click MessageBoxCanvas/OkBtn"); return SceneManager.GetActiveScene().name == "Main"; }));
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1); // the backend grants no time: the expiry watchdog would end a long test
        Frames(2);
    }

    /// <summary>A Main section button: PeiDeng opens on that tab.</summary>
    static void Open(string tab)
    {
        Run("call Main Menu_Click @Main/Buttons/" + tab);
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "PeiDeng"));
        Frames(3);
    }

    // ---- Main menu ----

    [Fact]
    public void MainSectionsOpenTheirTabAndLogoutReturnsToLogin()
    {
        LogIn();
        Assert.Equal(new Vector2(300, 80), Find("Main/LogoImage").GetComponent<Image>().sprite.rect.size);
        foreach (var tab in new[] { "VR", "Manage", "User", "Product", "PeiDeng" })
        {
            Open(tab);
            Assert.True(Find("Menu/MenuRectTransform/List/" + tab + "/" + tab).GetComponent<Toggle>().isOn);
            Assert.Equal(tab, Find("Menu/UIWindow").transform.GetChild(0).name);
            Assert.Equal(new Vector2(200, 60), Find("Menu/LogoImage").GetComponent<Image>().sprite.rect.size);
            Run("call Menu Back_Click");
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Main"));
        }
        Run("call Main ExitApplication");
        Assert.Equal("当前账号:demo\n您确定要退出该账号吗?", Box("CanelBtn"));
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Run("call Main ExitApplication");
        Box();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Login"));
    }

    // ---- User profile ----

    [Fact]
    public void ProfileChangesReachTheServerAndTheScreen()
    {
        var (name, tel) = Register();
        LogIn(name);
        Open("User");
        const string I = U + "/InformationObject";
        Run($"call {U} ModifyInformationShow");
        Run($"call {U} ModifyInformation_Sumbit");
        Assert.Equal("信息没有变动", Box());
        Run($"set {I}/ModifyInformation/PeopleName/InputField 小王");
        Run($"set {I}/ModifyInformation/Sex/0 on");
        Run($"call {U} ModifyInformation_Sumbit");
        Assert.True(RunUntil(() => Find(I + "/ShowInformation").activeSelf));
        Assert.Equal(("小王", "女"), (Text(I + "/ShowInformation/PeopleName/PeopleNameText"), Text(I + "/ShowInformation/Sex/SexText")));
        Assert.Equal("小王女", Query("SELECT nickname || sex FROM account WHERE name=@p", name));
        Assert.Same(MenuController.Init.SexIconList[1], MenuController.Init.SexIcon.sprite);

        var newTel = "1" + tel.Substring(1, 9) + (tel[10] == '9' ? '0' : '9');
        Run($"call {U} ModifyPhoneNumberShow");
        foreach (var (path, value, prompt) in new[] { ("PhoneNumber", newTel, "请输入手机号"), ("Verification", "1", "请输入验证码"), ("", "", "请先获取验证码") })
        {
            Run($"call {U} ModifyPhoneNumber_Sumbit");
            Assert.Equal(prompt, Box());
            if (path != "") Run($"set {I}/ModifyPhoneNumber/{path}/InputField {value}");
        }
        Run($"call {U} GetVerificationCode_Click @{I}/ModifyPhoneNumber/GetCodeBtn");
        Assert.True(RunUntil(() => Find("ImageCodeCanvas/CodeImage").activeSelf));
        Run("set ImageCodeCanvas/CodeInputField " + Query("SELECT digits FROM captcha WHERE caller=@p", "tel:86-" + newTel));
        Run("call ImageCodeCanvas Sumbit");
        Assert.True(RunUntil(() => !Find(I + "/ModifyPhoneNumber/GetCodeBtn").GetComponent<Button>().interactable));
        Run($"set {I}/ModifyPhoneNumber/Verification/InputField 000000");
        Run($"call {U} ModifyPhoneNumber_Sumbit");
        Assert.Equal("短信验证码错误或已过期", Box());
        Run($"set {I}/ModifyPhoneNumber/Verification/InputField " + SmsCode());
        Run($"call {U} ModifyPhoneNumber_Sumbit");
        Assert.Equal("手机号修改成功", Box());
        Assert.Equal(newTel, Text(I + "/ShowInformation/PhoneNumber/PhoneNumberText"));
        Assert.Equal(newTel, Query("SELECT tel FROM account WHERE name=@p", name));
    }

    [Fact]
    public void FaceIsEnrolledFromTheCameraAndShownBack()
    {
        var (name, _) = Register();
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", Path.GetFullPath("../../../../stubs/Server/data/files/scene/S101.jpg"));
        LogIn(name);
        Open("User");
        Run($"call {U} FaceShow_Click");
        Assert.Equal("没有录入人脸信息", Box());
        Run($"call {U} FaceBtn_Click");
        Assert.True(RunUntil(() => GameObject.Find("GetFaceCanvas(Clone)/VerticalPanel/Mask/CameraImage")?.GetComponent<RawImage>().texture != null));
        Run("call GetFaceCanvas(Clone) Cut");
        var url = GlobalClass.NetworkUrl;
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";   // the network fails
        Run("call GetFaceCanvas(Clone) Ok");
        Assert.Equal("网络错误，请重试", Box());
        Run($"call {U} FaceShow_Click");
        Assert.Equal("网络错误，请重试", Box());
        GlobalClass.NetworkUrl = url;
        Assert.True(RunUntil(() => GameObject.Find("GetFaceCanvas(Clone)") == null));
        Run($"call {U} FaceBtn_Click");
        Assert.True(RunUntil(() => GameObject.Find("GetFaceCanvas(Clone)/VerticalPanel/Mask/CameraImage")?.GetComponent<RawImage>().texture != null));
        Run("call GetFaceCanvas(Clone) Cut");
        Run("call GetFaceCanvas(Clone) Ok");
        Assert.Equal("人脸信息上传成功，可以使用人脸登录此账号了", Box());
        Assert.True(UguiWaitingBox.WaitingBox == null);
        Run($"call {U} FaceShow_Click");
        Assert.True(RunUntil(() => GameObject.Find("ShowProductCanvas") != null));
        Assert.Equal(new Vector2(480, 480), Find("ShowProductCanvas/ProductImage").GetComponent<Image>().sprite.rect.size);
    }

    // ---- VR records ----

    /// <summary>VR records as the backend serves them: src has no writer, so they are made by hand.</summary>
    void MakeVRRecords(string user)
    {
        var vr = Path.Combine(Data, "User", user, "VR");
        var jpg = File.ReadAllBytes("../../../../stubs/Server/data/files/scene/S101.jpg");
        foreach (var id in new[] { "7001", "7002" })
        {
            Directory.CreateDirectory(Path.Combine(vr, id));
            foreach (var n in new[] { "Up", "Down", "Left", "Right", "Front", "Back", "Image", "ShareLogo" }) File.WriteAllBytes(Path.Combine(vr, id, n + ".jpg"), jpg);
            File.WriteAllText(Path.Combine(vr, id, "paving.xml"), "<note version='4.0'/>");
        }
        File.WriteAllText(Path.Combine(vr, "VRList.xml"), "<note><VR id='7001' title='S101' time='2024-06-01' url=''/><VR id='7002' title='S102' time='2024-06-02' url=''/></note>");
    }

    [Fact]
    public void VRRecordsAreListedSharedShownAndDeleted()
    {
        var (name, _) = Register();
        MakeVRRecords(name);
        LogIn(name);
        Open("VR");
        const string V = "Menu/UIWindow/VR";
        Assert.Equal(new[] { "7002", "7001" }, Items(V + "/List"));
        Assert.Equal("编号：S101\n风格：现代\n空间：客厅\n创建时间：2024-06-01", Text(V + "/List/7001/Title"));

        Run($"call {V} Share_Click @{V}/List/7001");
        Assert.True(RunUntil(() => GameObject.Find("ShareCanvas") != null));
        var url = Find("ShareCanvas/URLInput").GetComponent<InputField>().text;
        Assert.StartsWith(Backend + "/vr/", url);
        Assert.Contains("url=\"" + url + "\"", File.ReadAllText(Path.Combine(Data, "User", name, "VR", "VRList.xml")));
        Assert.Equal("S101", Query("SELECT GROUP_CONCAT(scene) FROM vr WHERE user=@p", name));
        Run("call ShareCanvas Share_Click @ShareCanvas/Windows/WeChatSession");
        Assert.Equal("分享失败,请重试", Box());
        Run("call ShareCanvas Close");
        Assert.True(RunUntil(() => GameObject.Find("ShareCanvas") == null));
        Run($"call {V} Share_Click @{V}/List/7001");  // already uploaded: the panel opens on the stored link
        Assert.Equal(url, Find("ShareCanvas/URLInput").GetComponent<InputField>().text);
        Assert.Equal("1", Query("SELECT COUNT(*) FROM vr WHERE user=@p", name));

        Run($"call {V} ShowVR_Click @{V}/List/7001");
        Frames(1);
        Assert.False(MenuController.Init.UICanvas.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("SkyBox"));
        Run("call Panoramic CloseVR");
        Frames(1);
        Assert.True(MenuController.Init.UICanvas.gameObject.activeSelf);
        Assert.Null(GameObject.Find("SkyBox") ?? GameObject.Find("Panoramic"));

        Run($"call {V} Delete_Click @{V}/List/7002");
        Box();
        Assert.Equal(new[] { "7001" }, Items(V + "/List"));
        Assert.False(Directory.Exists(Path.Combine(Data, "User", name, "VR", "7002")));
        Assert.DoesNotContain("7002", File.ReadAllText(Path.Combine(Data, "User", name, "VR", "VRList.xml")));
    }

    // ---- Menu ----

    [Fact]
    public void MenuTabsOpenTheirPanelsBackAndLogout()
    {
        LogIn();
        Open("PeiDeng");
        Run("call Menu ShowMenu");
        Frames(20);
        Assert.True(Find("Menu/MenuRectTransform").activeSelf);
        Assert.False(Find("Menu/MenuRectTransform/List/Shop").activeSelf); // PUBLIC account: no shop
        foreach (var (tab, panel) in new (string, Type)[] { ("Product", typeof(Product)), ("Manage", typeof(ManageMenu)), ("User", typeof(UserInformationController)), ("VR", typeof(UserVRPage)), ("PeiDeng", typeof(PeiDengController)) })
        {
            Run($"set Menu/MenuRectTransform/List/{tab}/{tab} on");
            Frames(2);
            Assert.Equal(new[] { tab }, Items("Menu/UIWindow"));
            Assert.NotNull(Find("Menu/UIWindow/" + tab).GetComponent(panel));
            Assert.False(Find("Menu/MenuRectTransform").activeSelf);
            if (Message != null) Box("CanelBtn"); // Manage starts on the Plan item, which the account's permissions refuse
        }
        Run("call Menu Back_Click");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Main"));
        Open("User");
        Run("call Menu CloseApplication");
        Assert.Equal("当前账号：demo\n您确定要退出该账号吗", Box());
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Login"));
    }

    [Fact]
    public void FeedbackFloatingHomePageAndHelp()
    {
        LogIn();
        Open("PeiDeng");
        Run("call Menu FeedBack");
        const string F = "FeedbackCanvas(Clone)";
        Run($"call {F} Sumbit_Click");
        Assert.Equal("请输入主题", Box());
        Run($"set {F}/TitleInputField 建议");
        Run($"call {F} Sumbit_Click");
        Assert.Equal("请输入内容", Box());
        Run($"set {F}/ContentInputField 希望增加场景");
        Run($"call {F} Sumbit_Click");
        Assert.Equal("信息提交成功", Box());
        Assert.Equal("", Find(F + "/TitleInputField").GetComponent<InputField>().text);
        Assert.Equal("希望增加场景", Query("SELECT content FROM feedback WHERE user=@p AND title='建议' ORDER BY id DESC", "demo"));

        string Page() => UnityEngine.Object.FindObjectOfType<UniWebView>()?.Url;
        Run("click FloatingBallCanvas/FloatingBall");
        Assert.True(RunUntil(() => Page() != null));
        Assert.Equal("file://" + Path.Combine(Data, "Files/3/home.html"), Page());
        UnityEngine.Object.FindObjectOfType<UniWebView>().ReceiveMessage("uniwebview://Close");
        Assert.True(RunUntil(() => Page() == null));
        Run($"call {S} Help_Click");
        Assert.True(RunUntil(() => Page() != null));
        Assert.Equal("file://" + Path.Combine(Data, "Files/help/PeiDengHelp.html"), Page());
    }

    // ---- Scene library ----

    const string L = S + "/SPage/List";
    static SceneItem Item(string id) => Find(L + "/" + id).GetComponent<SceneItem>();
    static Vector2? Preview() => GameObject.Find("ShowProductCanvas/ProductImage")?.GetComponent<Image>().sprite?.rect.size;

    [Fact]
    public void ScenesFilterSortAndSearch()
    {
        LogIn();
        Open("PeiDeng");
        Assert.Equal(new[] { "102", "101" }, Items(L));
        foreach (var (toggle, shown) in new[] { ("SpaceType0List/0-12", "102"), ("SpaceType0List/0-", "102 101"), ("SpaceStyleList/21", "101"), ("SpaceStyleList/all", "102 101") })
        {
            Run($"set {S}/{toggle} on");
            Frames(3);
            Assert.Equal(shown, string.Join(" ", Items(L)));
        }
        DataHelper.AddSceneClick("101"); // as opening scene 101 counts it
        Run($"set {S}/ExtraList/Popularity on");
        Frames(3);
        Assert.Equal(new[] { "101", "102" }, Items(L));
        Run($"set {S}/ExtraList/New on");
        foreach (var (text, shown) in new[] { ("S10", "103 102 101"), ("卧室", "102"), ("", "102 101") })
        {
            Run($"set {S}/SelectTextBox \"{text}\"");
            Frames(3);
            Assert.Equal(shown, string.Join(" ", Items(L)));
        }
        var qr = Path.Combine(Data, "qr.png");
        File.WriteAllBytes(qr, QRTool.CreatQRTextureForString("http://example/?sceneid=S103").EncodeToPNG());
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", qr);
        Run($"call {S} QRShow");
        Assert.True(RunUntil(() => Items(L).SequenceEqual(new[] { "103" })));
        Assert.Equal("S103", Find(S + "/SelectTextBox").GetComponent<InputField>().text);

        Run($"set {S}/Tabs/Header/HuXing on");
        Frames(3);
        Assert.Equal(new[] { "201" }, Items(L));
        Run($"set {S}/Tabs/Header/House on");
        Run($"set {S}/CityList/71 on");
        Frames(3);
        Assert.Equal(new[] { "all", "711" }, Items(S + "/HouseList"));
        Run($"set {S}/HouseList/711 on");
        Frames(3);
        Assert.Equal(new[] { "201" }, Items(L));
        var dh = new DataHelper(); // a second floor plan, outside that house
        dh.InsertScene("202", "H202", "scene/H202.jpg", "一室户型", "51", "61", "", "u", "scene/H202.hx", "0", "1");
        dh.Close();
        foreach (var tab in new[] { "HuXing", "House" }) // a tab change drops the house filter
        {
            Run($"set {S}/Tabs/Header/{tab} on");
            Frames(3);
            Assert.Equal(new[] { "202", "201" }, Items(L));
        }
    }

    [Fact]
    public void FavouritesAreKeptAcrossRestartsAndBigPreviewIsCached()
    {
        LogIn();
        Open("PeiDeng");
        Run($"set {L}/101/Collection on");
        Run($"call {S}/SPage Collection_ValueChange @{L}/101");
        Assert.Equal("已添加到收藏", GameObject.Find("NoticeBoxCanvas").GetComponent<UguiNoticeBox>().Message.text);
        Run($"call {S}/SPage ShowBigImage @{L}/101");
        Assert.True(RunUntil(() => Preview() == new Vector2(800, 600)));
        var cached = Path.Combine(Data, "Files/Temp/101.jpg");
        Assert.True(File.Exists(cached));

        EngineHost.Reset(); // the app is closed and started again on the same data
        Player.Scenes.Register();
        LogIn();
        Open("PeiDeng");
        Assert.True(Item("101").Collection.isOn);
        Run($"set {S}/StateList/Favorites on");
        Frames(3);
        Assert.Equal(new[] { "101" }, Items(L));
        var small = new Texture2D(4, 4);
        File.WriteAllBytes(cached, small.EncodeToJPG());
        Run($"call {S}/SPage ShowBigImage @{L}/101"); // from the cache: no second request
        Assert.True(RunUntil(() => Preview() == new Vector2(4, 4)));
        Run($"set {L}/101/Collection off");
        Run($"call {S}/SPage Collection_ValueChange @{L}/101");
        Frames(2);
        Assert.Empty(Items(L));
        var n = Find(S + "/SPage").GetComponent<ScenePage>().pageItems; // one favourite more than a page holds, none downloaded
        FavouriteScenes(300, 300 + n);
        Run($"set {S}/StateList/AllScene on");
        Run($"set {S}/StateList/Favorites on");
        Frames(n + 5);
        Run($"set {L}/{300 + n}/Collection off");
        Run($"call {S}/SPage Collection_ValueChange @{L}/{300 + n}");
        Assert.Equal(SceneItem.ItemState.NoDownLoad, Item("300").State); // moved up from the next page: its file is not here
    }

    [Fact]
    public void DownloadQueueStopsStartsDeletesAndMarksFinishedScenes()
    {
        LogIn();
        Open("PeiDeng");
        const string D = "DownListCanvas(Clone)", W = D + "/UI/Window";
        Run($"call {S}/SPage Item_Click @{L}/102");
        Run($"call {S}/SPage Item_Click @{L}/101");
        Run($"call {S} ShowDownList"); // before the first reply arrives
        Assert.Equal(new[] { "102", "101" }, Items(W + "/ScrollView/Viewport/Content"));
        Run($"click {W}/Bottom/StopBtn");
        Assert.Equal("等待中...", Text(W + "/ScrollView/Viewport/Content/102/State"));
        Assert.Equal(SceneItem.ItemState.Waiting, Item("102").State);
        Assert.Equal(2, File.ReadAllText(Path.Combine(Data, "Files/DownList.xml")).Split("<xml").Length - 1);
        Run($"click {W}/ScrollView/Viewport/Content/101/Edit/DeleteBtn");
        Frames(1);
        Assert.Equal(SceneItem.ItemState.NoDownLoad, Item("101").State);
        Run($"click {W}/Bottom/StartBtn");
        Assert.True(RunUntil(() => Item("102").State == SceneItem.ItemState.DownLoaded));
        Frames(1);
        Assert.True(File.Exists(Path.Combine(Data, "Files/scene/S102big.jpg")));
        Assert.False(File.Exists(Path.Combine(Data, "Files/scene/S101big.jpg")));
        Assert.Empty(Items(W + "/ScrollView/Viewport/Content"));
        Assert.DoesNotContain("<xml", File.ReadAllText(Path.Combine(Data, "Files/DownList.xml")));
        Run("call StartCanvas Close @" + D);
        Frames(20);
        var dh = new DataHelper(); // a scene whose file cannot be fetched: the queue stops, lets the screen sleep and offers Start again
        dh.InsertScene("109", "S109", "scene/S109.jpg", "客厅", "0-11", "21", "", "http://127.0.0.1:9/S109big.jpg", "scene/S109big.jpg", "0", "0");
        dh.Close();
        Run($"set {S}/SelectTextBox S109");
        Frames(3);
        Run($"call {S}/SPage Item_Click @{L}/109");
        Assert.True(RunUntil(() => Screen.sleepTimeout == SleepTimeout.SystemSetting));
        Run($"call {S} ShowDownList");
        Assert.Equal(("下载失败！", true), (Text(W + "/ScrollView/Viewport/Content/109/State"), Find(W + "/Bottom/StartBtn").activeSelf));
    }

    [Fact]
    public void DownloadedSceneAndFloorPlanOpenDIY()
    {
        LogIn();
        Open("PeiDeng");
        Run($"call {S}/SPage Item_Click @{L}/101");
        Assert.True(RunUntil(() => Item("101").State == SceneItem.ItemState.DownLoaded));
        Run($"call {S}/SPage Item_Click @{L}/101");
        Assert.True(RunUntil(() => SceneManager.GetSceneByName("DIY").isLoaded));
        Assert.Equal(("S101", "101"), (MainController.DefaultBackGroud.name, MainController.SceneId));
        Frames(2);
        Assert.Equal(800, Find("DIY/BackGroud").GetComponent<RawImage>().texture.width);
        Run("call DIY BackPeideng");
        Frames(2);
        Run($"set {S}/Tabs/Header/HuXing on");
        Frames(3);
        Run($"call {S}/SPage Item_Click @{L}/201"); // the floor plan with the scenes of its points
        Assert.True(RunUntil(() => Item("201").State == SceneItem.ItemState.DownLoaded));
        Assert.True(File.Exists(Path.Combine(Data, "Files/scene/S102big.jpg")));
        Run($"call {S}/SPage Item_Click @{L}/201");
        Assert.True(RunUntil(() => GameObject.Find(S + "/SPage/HXDetail/HXParent/201/2") != null));
        Assert.Equal("卧室", Text(S + "/SPage/HXDetail/HXParent/201/2/TextBG/Label"));
        Run($"click {S}/SPage/HXDetail/HXParent/201/2");
        Assert.True(RunUntil(() => SceneManager.GetSceneByName("DIY").isLoaded));
        Assert.Equal(("S102", "102"), (MainController.DefaultBackGroud.name, MainController.SceneId));
    }

    // ---- Manage ----

    static void Menu(string id) { Run($"click {M}/TreeViewMenu/{id}"); Frames(2); }
    static string Shown => Find(M + "/ContentPanel").transform.children.LastOrDefault()?.name;

    [Fact]
    public void ManageMenuFollowsItsDefinitionAndThePermissions()
    {
        string opened = null;
        var oldOpen = EngineHost.OpenedUrl;
        EngineHost.OpenedUrl = url => opened = url;
        try
        {
            LogIn();
            Open("Manage"); // the first item, Plan, is refused: permissions "0000000"
            Assert.Equal("您的账号没有该功能权限，是否获取权限？", Box());
            Assert.Equal("http://app.vendor.example/front/?m=api&a=updatepermissions&username=demo", opened);
            Assert.Equal(new[] { "Plan", "Order", "JSQManage", "DIYMode" }, Items(M + "/TreeViewMenu"));
            Menu("DIYMode");
            Assert.Equal("您的账号没有该功能权限，是否获取权限？", Box("CanelBtn"));
            Assert.Null(Shown);
            UserDataHelper.Permissions = "1111031"; // behind the check: every leaf of ManageMenu.xml opens its panel
            Menu("Order");
            foreach (var (id, panel) in new[] { ("Plan", "Plan"), ("8Order", "OrderManage"), ("JSQManage", "JSQPanel"), ("DIYMode", "DIYMode"), ("allOrder", "OrderManage") })
            {
                Menu(id);
                Assert.Equal(panel, Shown);
            }
            Assert.Equal("当前分类：全部订单", Text(M + "/ContentPanel/OrderManage/TypeText"));
            Directory.CreateDirectory(Path.Combine(Data, "Files/Temp"));
            Run($"call {M} CleraCache");
            Assert.Equal("清理完毕", Box());
            Assert.False(Directory.Exists(Path.Combine(Data, "Files/Temp")));

            EngineHost.Reset();
            Player.Scenes.Register();
            LogIn("staff"); // role 5: the reduced menu
            Open("Manage");
            Box("CanelBtn");
            Assert.Equal(new[] { "Plan", "JSQManage", "DIYMode" }, Items(M + "/TreeViewMenu"));
        }
        finally { EngineHost.OpenedUrl = oldOpen; }
    }

    [Fact]
    public void TileCalculatorPromptsAndCounts()
    {
        SceneManager.LoadScene("Main");
        Frames(1);
        UnityEngine.Object.Instantiate(Resources.Load("Manage/JSQPanel"));
        const string J = "JSQPanel(Clone)";
        string Sumbit(string method) { Run($"call {J} {method}"); var m = Message; if (m != null) Box(); return m; }
        foreach (var (field, value, prompt) in new[] { ("floorHeight", "5", "请输入房间长度"), ("floorWidth", "4", "请输入房间宽度"), ("floorzhuanHeight", "600", "请输入地砖长度"),
            ("floorzhuanWidth", "1600", "请输入地砖宽度"), ("floorzhuanWidth", "600", "砖的长和宽范围在0-1500之间"), ("floorHeight", "5", null) })
        {
            Assert.Equal(prompt, Sumbit("FloorSumbit"));
            Run($"set {J}/{field} {value}");
        }
        Assert.Equal("56", Text(J + "/floorSumText")); // 20 m2 of 0.36 m2 tiles: 55.6, rounded up
        Run($"set {J}/floorzhuanPrice 35.5");
        Sumbit("FloorSumbit");
        Assert.Equal("1988.0", Text(J + "/floorTotal"));
        Run($"set {J}/Type/WallBtn on");
        Assert.Equal("", Text(J + "/floorSumText"));
        foreach (var (field, value, prompt) in new[] { ("houseLong", "5", "请输入房间长度"), ("houseWidth", "4", "请输入房间宽度"), ("houseHeight", "200", "请输入墙面高度"),
            ("wallzhuanHeight", "300", "请输入墙砖长度"), ("wallzhuanWidth", "600", "请输入墙砖宽度"), ("houseHeight", "2.8", "房间的长,宽,高,范围在0-100之间"),
            ("doorWidth", "10", null), ("doorHeight", "10", null), ("doorSum", "1", null), ("doorWidth", "0.9", "门窗的总面积大于墙砖总面积"), ("doorHeight", "2", null) })
        {
            if (prompt != null) Assert.Equal(prompt, Sumbit("WallSumbit"));
            Run($"set {J}/{field} {value}");
        }
        Assert.Null(Sumbit("WallSumbit"));
        Assert.Equal("270", Text(J + "/wallSumText")); // 2*(5+4)*2.8 - 0.9*2 = 48.6 m2 of 0.18 m2 tiles
    }

    [Fact]
    public void OrdersByStateSearchDetailPayAndDelete()
    {
        var (name, _) = Register();
        for (int i = 1; i <= 3; i++)
            Post("a", "orderadd", "username", name, "pro", "p1001*120*" + i + "*", "shipping", i == 2 ? "1" : "0", "other", "10", "remaks", "备注" + i,
                "sname", "张三" + i, "saddress", "地址" + i, "stel", "1390000000" + i, "total", (120 * i + 10).ToString(), "type", "0", "shopping", "0");
        var ids = Query("SELECT GROUP_CONCAT(id) FROM (SELECT id FROM orders WHERE user=@p ORDER BY id DESC)", name).Split(',');
        LogIn(name);
        Open("Manage");
        Box("CanelBtn");
        const string O = M + "/ContentPanel/OrderManage", R = O + "/OPage/List";
        Menu("Order");
        Menu("1Order");
        Assert.True(RunUntil(() => Items(R).SequenceEqual(ids)));
        Run($"set {O}/SelectInput 张三2");
        Assert.True(RunUntil(() => Items(R).SequenceEqual(new[] { ids[1] })));
        Run($"set {O}/SelectInput \"\"");
        Assert.True(RunUntil(() => Items(R).SequenceEqual(ids)));
        Menu("2Order");
        Assert.True(RunUntil(() => UguiWaitingBox.WaitingBox == null && Find(O + "/NullText").activeSelf)); // the reply is in: "获取数据中..." is gone
        Assert.Equal("当前分类：已付款", Text(O + "/TypeText"));
        Menu("allOrder");
        Assert.True(RunUntil(() => Items(R).SequenceEqual(ids)));

        const string I = O + "/OrderInformation/OrderPanel/Other";
        Run($"call {O} ShowInformation @{R}/{ids[0]}");
        Assert.True(RunUntil(() => Text(I + "/NoteText") != ""));
        Assert.Equal(new[] { "提货方式：物流", "合计(元)：370.00", "其他费用(元)：10.00", "产品总价(元)：360.00", "订单状态：未付款", "备注：备注3", "需付款(元)：370.00" },
            new[] { "WayText", "TotalText", "OtherExpensesText", "ProductTotalText", "StateText", "NoteText", "PayText" }.Select(t => Text(I + "/" + t)));
        Assert.Equal("3", Text(O + "/ProductList/p1001/SumText"));
        Run($"call {O} Pay");
        Assert.Equal("支付未完成", Box());
        Assert.Equal("订单状态：未付款", Text(I + "/StateText"));
        Run($"call {O} CloseInformation");

        Run($"call {O}/OPage DeleteOrder @{R}/{ids[0]}");
        Box();
        Assert.Equal("删除成功", Box());
        Assert.Equal(ids.Skip(1), Items(R)); // the rows that moved up carry their own order ids
        Run($"call {O} ShowInformation @{R}/{ids[1]}");
        Assert.True(RunUntil(() => Text(I + "/NoteText") == "备注：备注2"));
        Assert.Equal("提货方式：自提", Text(I + "/WayText"));
        Assert.Null(Query("SELECT id FROM orders WHERE id=@p", ids[0]));
        // a shipped order loses its delete button when its detail brings the new state; a failed detail lets go of the waiting box
        Run($"call {O} CloseInformation");
        Query("UPDATE orders SET state='4' WHERE id=@p", ids[2]);
        Run($"call {O} ShowInformation @{R}/{ids[2]}");
        Assert.True(RunUntil(() => Text(I + "/StateText") == "订单状态：已发货" && UguiWaitingBox.WaitingBox == null));
        Assert.False(Find($"{R}/{ids[2]}/Edit/DeleteBtn").activeSelf);
        Run($"call {O} CloseInformation");
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        Run($"call {O} ShowInformation @{R}/{ids[1]}");
        Assert.Equal("网络连接错误", Box());
        Assert.Null(UguiWaitingBox.WaitingBox);
    }

    [Fact]
    public void PlansBehindThePermissionListShareOrderRestoreAndDelete()
    {
        LogIn();
        UserDataHelper.Permissions = "1111031"; // the backend never grants Plan: the test sets it
        foreach (var (plan, scene) in new[] { ("P1", "101"), ("P2", "Default") })
        {
            var dir = Path.Combine(GlobalClass.GetUserPlan_Path(), plan);
            Directory.CreateDirectory(dir);
            File.Copy("../../../../stubs/Server/data/files/scene/S101.jpg", Path.Combine(dir, "SceneImage.jpg"));
            File.WriteAllText(Path.Combine(dir, "ProgramList.xml"), "<note version='4.0'><ambient intensity='0.5' /><product name='p1001*1' position='(0, 0, 0)' rotation='0' scale='(1, 1, 1)' planindex='0' intensity='1.000' range='1.000' isopenlight='True'></product></note>");
            UserDataHelper.InsertPlan(plan, scene, scene == "Default" ? "Default" : "S101", "2024-06-01 10:00");
        }
        Open("Manage");
        const string P = M + "/ContentPanel/Plan", R = P + "/PList/List";
        Assert.True(RunUntil(() => Items(R).Length == 2));
        var rows = Items(R);
        Assert.Equal(new[] { "P2", "P1" }, rows.Select(r => r.Split('*')[1]));

        Run($"call {P} LoadProgramList @{R}/{rows[1]}");
        Assert.True(RunUntil(() => GameObject.Find(P + "/ProgramList/p1001") != null));
        Assert.Equal("DD-1001", Text(P + "/ProgramList/p1001/ProductName"));
        Run($"call {P} BackOrderWindows");

        Run($"call {P}/PList SharePlanImage @{R}/{rows[1]}");
        Assert.NotNull(GameObject.Find("ShareCanvas"));
        Run("call ShareCanvas Close");

        Run($"call {P} ShowCreatOrderByPlan @{R}/{rows[1]}");
        Assert.True(RunUntil(() => GameObject.Find(P + "/OrderWindows/Product/ProductPanel/Viewport/List/p1001") != null));
        Assert.StartsWith(Backend + "/addr/", ManageOrderController.Init.NetAddressUrl);

        Run($"call {P}/PList RestorePlan @{R}/{rows[1]}");
        Assert.Equal("您暂未下载该场景文件，请去下载！", Box());
        Run($"call {P}/PList Delete_Click @{R}/{rows[1]}");
        Box();
        Assert.Equal(new[] { rows[0] }, Items(R));
        Assert.False(Directory.Exists(Path.Combine(GlobalClass.GetUserPlan_Path(), "P1")));
        Assert.Equal(1, UserDataHelper.GetPlan().Rows.Count);
        Run($"call {P}/PList RestorePlan @{R}/{rows[0]}");
        Assert.True(RunUntil(() => SceneManager.GetSceneByName("DIY").isLoaded));
        Assert.Equal(("Default", Path.Combine(GlobalClass.GetUserPlan_Path(), "P2")), (MainController.SceneId, PlanController.ReductionPlanPath.Replace('/', Path.DirectorySeparatorChar)));
        Assert.True(RunUntil(() => GameObject.Find("p1001*1") != null)); // the plan's lamp is placed again
    }
}
