// The DIY jobs (design a room, save and restore a plan, voice input) through the app's own code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class DiyJobTests : EngineTest
{
    const string Box = "WindowsUI/ProductPanel/Box/", Warm = "RGBA(1.000, 0.850, 0.600, 1.000)";
    static string Backend => ServerTests.Backend.Value;
    static readonly string Seed = Path.GetFullPath("../../../../stubs/Server/data");

    public DiyJobTests()
    {
        foreach (var f in Directory.GetFiles(Seed + "/files", "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(Data, "Files", Path.GetRelativePath(Seed + "/files", f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        // the lamp with two lighting plans, as the light editor writes it
        File.WriteAllBytes(Data + "/Files/3/uploadfile/p1002.bluecs", PressData.Serialization(new MySaveFiles
        {
            Image = File.ReadAllBytes(Seed + "/src/p1002m.png"),
            Plans = new List<LightPlanInformation> { new("暖光方案", Lights(Spot(Warm, 1.2f)), null), new("冷光方案", Lights(Spot("RGBA(0.800, 0.900, 1.000, 1.000)", 1), "<light name='L2' position='(0, 0.5, 0)' rotation='(0, 0, 0)' scale='(1, 1, 1)' type='Point' color='RGBA(1.000, 1.000, 1.000, 1.000)' intensity='0.5' range='2'/>"), null) },
        }));
        GlobalClass.ClearMemory();
        (UserDataHelper.User_Name, UserDataHelper.Role, UserDataHelper.Permissions) = ("demo", "4", "0000000");
        GlobalClass.NetworkUrl = Backend;
        GlobalClass.SceneClicks = new System.Collections.Hashtable();
        DataHelper.CreateAllSceneDataBase();
        UserDataHelper.CreatUserSceneDataBase();
        var dh = new DataHelper();
        dh.InsertScene("101", "S101", "scene/S101.jpg", "客厅", "0-11", "21", "", "u", "scene/S101big.jpg", "0", "0");
        dh.InsertScene("102", "S102", "scene/S102.jpg", "卧室", "0-12", "22", "", "u", "scene/S102big.jpg", "0", "0");
        dh.Close();
        MainController.DefaultBackGroud = null;
        PlanController.ReductionPlanPath = string.Empty;
        ProductDrag.gi = 0;
    }

    static string Spot(string color, float intensity) => $"<light name='L1' position='(0, 0, 0)' rotation='(90, 0, 0)' scale='(1, 1, 1)' type='Spot' color='{color}' intensity='{intensity}' range='3' spotangle='30'/>";
    static string Lights(params string[] lights) => "<note>" + string.Concat(lights) + "</note>";
    static GameObject At(string path) => GameObject.Find(path);
    static string Notice => At("NoticeBoxCanvas")?.GetComponent<UguiNoticeBox>().Message.text;
    static ModeBase Lamp(string name) => At("DIY/ModePanel/" + name).GetComponent<ModeBase>();
    static long ServerRows(string from, params object[] values) // values as @p0, @p1, ...
    {
        using var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Environment.GetEnvironmentVariable("SERVER_DATA") + "/store.db");
        c.Open();
        using var q = new Microsoft.Data.Sqlite.SqliteCommand("SELECT COUNT(*) FROM " + from, c);
        for (int i = 0; i < values.Length; i++) q.Parameters.AddWithValue("@p" + i, values[i]);
        return (long)q.ExecuteScalar();
    }
    static string Shown(ModeBase lamp) => string.Join(" ", lamp.Lights.Select(l => l.enabled ? $"{l.name}:{l.intensity}:{l.color}" : l.name + ":off"));


    /// <summary>The DIY scene opened after Main (whose StartCanvas keeps the download queue and the favourites).</summary>
    static void OpenDiy()
    {
        SceneManager.LoadScene("Main");
        Frames(3);
        EngineHost.NewSceneObject("ShareSDK").GetComponent<ShareSDKGameObject>(); // as the Load scene makes it
        SceneManager.LoadScene("DIY");
        Frames(10);
    }

    static void OpenScene101() // as the scene list opens a scene
    {
        MainController.DefaultBackGroud = ImageTool.LoadTexture2DByPath(GlobalClass.GetApp_FilePath() + "/scene/S101big.jpg", true);
        (MainController.DefaultBackGroud.name, MainController.SceneId) = ("S101", "101");
    }

    static void OpenProductBox()
    {
        Run("click WindowsUI/ButtonToggle");
        Frames(40);
    }

    static void Place(string category, string product)
    {
        Run("click " + Box + "XiLie1Object/List/" + category);
        Frames(5);
        Run("click " + Box + "Products/List/" + product);
        Frames(2);
    }

    [Fact]
    public void DesignARoom()
    {
        OpenDiy();
        Run("call DIY SceneKu");
        Frames(30);
        Run("set SceneView/SelectTextBox S102");
        Frames(5);
        Assert.Equal(new[] { "102" }, At("SceneView/SPage/List").GetComponentsInChildren<SceneItem>().Where(i => i.gameObject.activeSelf).Select(i => i.name));
        Run("call SceneView/SPage Item_Click @SceneView/SPage/List/102");
        Assert.Equal(("102", "S102", 800), (MainController.SceneId, GlobalClass.OpenSceneName, At("DIY/BackGroud").GetComponent<RawImage>().texture.width));
        FavouriteScenes(104, 110); // seven favourites, none downloaded: unfavouriting the first moves the seventh up
        Run("set SceneView/FilterPanel/StateList/Favorites on");
        Frames(10);
        Run("set SceneView/SPage/List/110/Collection off");
        Run("call SceneView/SPage Collection_ValueChange @SceneView/SPage/List/110");
        Assert.Equal(SceneItem.ItemState.NoDownLoad, At("SceneView/SPage/List/104").GetComponent<SceneItem>().State);
        Run("call SceneView Close");
        OpenProductBox();
        Run("click " + Box + "Products/List/p1001");
        Run("click " + Box + "XiLie1Object/List/101");
        Frames(5);
        foreach (var step in new[] { "OnBeginDrag 250,150,20,0", "OnDrag 250,150", "OnEndDrag 250,150" }) Run("call " + Box + "Products/List/p1002 " + step);
        Frames(2);
        Assert.Equal(("L1:1.2:" + Warm, new Vector3(250, 150, 0)), (Shown(Lamp("p1002*1")), Lamp("p1002*1").transform.localPosition));
        Assert.Equal("2", At(Box + "LightSum").GetComponent<Text>().text);
        Assert.True(RunUntil(() => ServerRows("pclick WHERE user=@p0 AND product=@p1", "demo", "p1002") > 0));
        Run("click DIY/ModePanel/p1002*1");
        Run("set WindowsUI/AdjustPanel/RangeSlider 4"); // tried, not saved: the next plan brings its own ranges
        Run("set WindowsUI/AdjustPanel/PlanDropdown 1");
        Run("call DIY/ModePanel/p1002*1 OnDrag 300,200");
        Run("call DIY/ModePanel/p1002*1/Right OnDrag 0,0,40,0");
        Assert.Equal("L1:1:RGBA(0.800, 0.900, 1.000, 1.000) L2:0.5:RGBA(1.000, 1.000, 1.000, 1.000)", Shown(Lamp("p1002*1")));
        Assert.Equal((new Vector3(300, 200, 0), true, "3 2"), (Lamp("p1002*1").transform.localPosition, Lamp("p1002*1").Scale > 1, string.Join(" ", Lamp("p1002*1").Lights.Select(l => l.range))));
        Frames(20);
        Run("call WindowsUI/LishiWindows Show");
        Frames(40);
        Run("click WindowsUI/LishiWindows/LiShiPanel/Light");
        Frames(10);
        Assert.Equal(new[] { "p1002", "p1001" }, At("WindowsUI/LishiWindows/LiShiPanel/LightPanel/Viewport/Content").transform.Cast<Transform>().Select(t => t.name));
        Run("call DIY Share");
        Frames(3);
        Run("call ShareCanvas Share_Click @ShareCanvas/WeChatSession");
        Frames(1);
        Assert.Equal("分享失败,请重试", Message);
        Run("call DIY Help_Click");
        Frames(15);
        Assert.EndsWith("/Files/help/DIYHelp.html", UnityEngine.Object.FindObjectOfType<UniWebView>().Url);
        Run("call DIY BackPeideng");
        Frames(3);
        Assert.Equal("PeiDeng", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LampFilesGiveTheirPlansAndLights()
    {
        OpenDiy();
        var png = File.ReadAllBytes(Seed + "/src/p1002m.png");
        GameObject Make(string name, byte[] bytes)
        {
            File.WriteAllBytes(Data + "/" + name, bytes);
            return ModeTool.CreatModeObject(name + "*0", Data + "/" + name, Vector3.zero, Vector3.one, ProductController.Init.LightPanel);
        }
        var bluec = Make("a.bluec", PressData.Serialization(new MySaveFile { Image = png, Xml = Lights(Spot(Warm, 2)) }));
        var plain = Make("b.png", png);
        Assert.Null(Make("c.bluecs", PressData.Serialization(new MySaveFiles { Image = png, Plans = new List<LightPlanInformation>() })));
        Assert.Null(Make("d.bluecs", png));
        Assert.Equal("文件不可用", Message);
        var lamp = ModeTool.CreatModeObject("p1002*0", Data + "/Files/3/uploadfile/p1002.bluecs", Vector3.zero, Vector3.one, ProductController.Init.LightPanel, 1).GetComponent<ModeBase>();
        Frames(2);
        Assert.Equal("L1:1:RGBA(0.800, 0.900, 1.000, 1.000) L2:0.5:RGBA(1.000, 1.000, 1.000, 1.000)", Shown(lamp));
        Assert.Equal((LightType.Spot, 30f, LightType.Point), (lamp.Lights[0].type, lamp.Lights[0].spotAngle, lamp.Lights[1].type));
        Assert.Equal(("默认方案", "L1:2:" + Warm), (bluec.GetComponent<ModeBase>().ModePlans.Single().PlanName, Shown(bluec.GetComponent<ModeBase>())));
        Assert.Equal((0, 0), (plain.GetComponent<ModeBase>().ModePlans.Count, plain.GetComponent<ModeBase>().Lights.Count));
    }

    [Fact]
    public void AmbientAboveItsMarkSwitchesLitLampsOffAndBackOn()
    {
        OpenDiy();
        OpenProductBox();
        Run("click " + Box + "Products/List/p1001");
        Place("101", "p1002");
        Run("click " + Box + "Products/List/p1002");
        Frames(2);
        Run("click DIY/ModePanel/p1002*2");
        Run("set WindowsUI/AdjustPanel/OpenLight off");
        Run("set WindowsUI/Ambient/AmbientSlider 0.96");
        Assert.Equal(("L1:off", "L1:off", false), (Shown(Lamp("p1002*1")), Shown(Lamp("p1002*2")), Lamp("p1001*0").IsOpenLight));
        Run("set WindowsUI/Ambient/AmbientSlider 0.95");
        Assert.Equal(("L1:1.2:" + Warm, "L1:off", true), (Shown(Lamp("p1002*1")), Shown(Lamp("p1002*2")), Lamp("p1001*0").IsOpenLight));
    }

    [Fact]
    public void AdjustAndColourPanels()
    {
        OpenDiy();
        OpenProductBox();
        Run("click " + Box + "Products/List/p1001");
        Place("101", "p1002");
        Run("click DIY/ModePanel/p1001*0");
        Assert.Equal("文件格式不符", Notice);
        Run("click DIY/ModePanel/p1002*1");
        Run("set WindowsUI/AdjustPanel/IntensitySlider 3");
        Run("call WindowsUI/AdjustPanel Save");
        Assert.Equal(("设置保存成功", 3f), (Message, Lamp("p1002*1").Intensity));
        Run("click MessageBoxCanvas/OkBtn");
        Run("set WindowsUI/AdjustPanel/IntensitySlider 5");
        Run("call WindowsUI/AdjustPanel Cancel");
        Assert.Equal("L1:3:" + Warm, Shown(Lamp("p1002*1")));
        Run("call DIY/ModePanel/p1002*1 OnPointerDown 0,0");
        Frames(260);
        Run("click WindowsUI/AdjustColorPanel/CP");
        Assert.Equal("L1:3:RGBA(0.500, 1.000, 1.000, 1.000)", Shown(Lamp("p1002*1")));
        Run("call WindowsUI/AdjustPanel DeleteProduct");
        Assert.Equal("您确定要删除当前产品吗？", Message);
        Run("click MessageBoxCanvas/CanelBtn");
        Run("call WindowsUI/AdjustPanel DeleteProduct");
        Run("click MessageBoxCanvas/OkBtn");
        Frames(2);
        Assert.Equal(new[] { "p1001*0" }, At("DIY/ModePanel").transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void PhotoBackgroundOnlyBehindThePermission()
    {
        OpenDiy();
        var background = At("DIY/BackGroud").GetComponent<RawImage>();
        Run("call DIY OpenPhotos_Click @DIY");
        Assert.Equal("您的账号没有该功能权限，是否获取权限？", Message);
        UserDataHelper.Permissions = "0100000"; // what the backend never grants
        Directory.CreateDirectory(Data + "/Album");
        File.Copy(Seed + "/files/scene/S101big.jpg", Data + "/Album/room.jpg");
        Run("call DIY OpenPhotos_Click @DIY");
        Assert.True(RunUntil(() => At("DIY/Cut/CutWindow") != null));
        Frames(20);
        Run("call DIY/Cut GetCutImage");
        Assert.Equal(("Self", 800, 600), (MainController.SceneId, background.texture.width, background.texture.height));
        File.WriteAllBytes(Data + "/tall.png", new Texture2D(54, 96).EncodeToPNG()); // the screen's proportions: no crop
        Environment.SetEnvironmentVariable("CAMERA_IMAGE", Data + "/tall.png");
        try
        {
            Run("call DIY OpenCamera_Click");
            Assert.True(RunUntil(() => background.texture.width == 54));
        }
        finally { Environment.SetEnvironmentVariable("CAMERA_IMAGE", null); }
    }

    [Fact]
    public void QrAddsAListedProductOrDownloadsAnUnlistedOne()
    {
        OpenDiy();
        GlobalClass.ProductDictionary.Remove("p1003"); // newer than the local catalogue
        try
        {
            foreach (var (cid, lamp) in new[] { ("p1002", "p1002*0"), ("p1003", "p1003*1") })
            {
                File.WriteAllBytes(Data + "/qr.png", QRTool.CreatQRTextureForString(Backend + "/front/?a=product&id=" + cid + "&brandid=3").EncodeToPNG());
                Environment.SetEnvironmentVariable("CAMERA_IMAGE", Data + "/qr.png");
                Run("call DIY QRStart");
                Assert.True(RunUntil(() => At("DIY/ModePanel/" + lamp) != null && At("WaitingBoxCanvas") == null), Message);
            }
        }
        finally { Environment.SetEnvironmentVariable("CAMERA_IMAGE", null); }
        Assert.Equal(("L1:1.2:" + Warm, "p1002"), (Shown(Lamp("p1002*0")), string.Join(",", LishiController.Init.OldLightList.ToArray())));
        // a scene change (as the expiry check's) while scanning stops the camera and the decode thread
        Run("call DIY QRStart");
        Assert.True(RunUntil(() => At("QRViewerCanvas")?.GetComponent<QRViewer>().ScanQRState == true));
        var viewer = At("QRViewerCanvas").GetComponent<QRViewer>();
        var cam = (WebCamTexture)At("QRViewerCanvas/DisplayPicture").GetComponent<RawImage>().texture;
        SceneManager.LoadScene("Main");
        Frames(2);
        Assert.False(cam.isPlaying || viewer.ScanQRState);
    }

    [Fact]
    public void ProductBoxCategoriesSearchAndOwnProductDelete()
    {
        var png = File.ReadAllBytes(Seed + "/src/p1002m.png");
        var form = new WWWForm(); // an own product uploaded as the product editor uploads it
        form.AddField("a", "saveuserproduct");
        form.AddField("version", "");
        form.AddBinaryData("file", png, "png");
        form.AddBinaryData("minthumb", png);
        form.AddField("size", "1X1mm");
        form.AddField("name", "demo");
        var upload = new WWW(GlobalClass.NetworkApi, form);
        Assert.True(RunUntil(() => upload.isDone));
        var r = upload.text.Split('*');
        var dir = Directory.CreateDirectory(Data + "/Files/user/demo").FullName;
        File.WriteAllText(dir + "/products_content.xml", $"<note version='{r[5]}'><xml src='{r[4]}' file='{r[3]}' bigthumb='' price='' content='' parentid='udemo' cid='{r[1]}' title='{r[2]}' ptitle='自定义产品' size='1X1mm'/></note>");
        File.WriteAllBytes(dir + "/" + r[3], png);
        OpenDiy();
        OpenProductBox();
        string[] Listed(string list) => At(Box + list).transform.Cast<Transform>().Select(t => t.name).ToArray();
        Assert.Equal(new[] { "100", "101", "udemo" }, Listed("XiLie1Object/List"));
        Run("click " + Box + "XiLie1Object/List/100");
        Frames(5);
        Assert.Equal(new[] { "102" }, Listed("XiLie2Object/List"));
        Run("call WindowsUI/ProductPanel BackProXilie");
        Run("set " + Box + "SearchInputField d"); // a second search before this one has filled the list
        Run("set " + Box + "SearchInputField sd-");
        Frames(5);
        Assert.Equal(new[] { "p1003" }, Listed("Products/List"));
        Run("click " + Box + "XiLie1Object/List/udemo");
        Frames(5);
        Run("call " + Box + "Products/List/" + r[1] + " OnPointerDown 0,0");
        Frames(50);
        Assert.Equal("您确定要删除该产品" + r[2] + "吗", Message);
        Run("click MessageBoxCanvas/OkBtn");
        Assert.True(RunUntil(() => Listed("Products/List").Length == 0));
        Assert.Equal((false, 0L), (File.Exists(dir + "/" + r[3]), ServerRows("uproduct WHERE cid=@p0", r[1])));
    }

    [Fact]
    public void SaveAPlanAndRestoreIt()
    {
        OpenScene101();
        OpenDiy();
        OpenProductBox();
        Place("101", "p1002"); // the lamp first: a restore sets the first product's lights in the frame that makes it
        Run("set " + Box + "SearchInputField dd-");
        Frames(5);
        Run("click " + Box + "Products/List/p1001");
        Run("click DIY/ModePanel/p1002*0");
        Run("set WindowsUI/AdjustPanel/PlanDropdown 1");
        Run("set WindowsUI/AdjustPanel/IntensitySlider 2.5");
        Run("set WindowsUI/AdjustPanel/RangeSlider 5");
        Run("call WindowsUI/AdjustPanel Save");
        Run("click MessageBoxCanvas/OkBtn");
        Run("call DIY/ModePanel/p1002*0 OnDrag 300,200");
        Run("call DIY/ModePanel/p1002*0/Right OnDrag 0,0,40,0");
        Run("set WindowsUI/Ambient/AmbientSlider 0.7");
        var saved = DateTime.Now;
        Run("call DIY/Plan CreatPlan");
        Assert.True(RunUntil(() => At("DIY/Order/OrderWindows") != null));
        Assert.Null(At("WindowsUI"));
        var plan = Directory.GetDirectories(GlobalClass.GetUserPlan_Path()).Single();
        Assert.True(File.Exists(plan + "/SceneImage.jpg"));
        Assert.Contains("<ambient intensity='0.7' /><product name='p1002*0'", File.ReadAllText(plan + "/ProgramList.xml"));
        Assert.Equal(("101", "S101"), (UserDataHelper.GetPlan().Rows[0]["scene_id"], UserDataHelper.GetPlan().Rows[0]["scene_title"]));
        Assert.Contains((string)UserDataHelper.GetPlan().Rows[0]["plan_time"], new[] { saved, DateTime.Now }.Select(t => t.ToString("yyyy-MM-dd HH:mm"))); // 24-hour
        Assert.StartsWith(Backend + "/addr/", OrderController.Init.NetAddressUrl);
        Assert.Equal(new[] { "p1002", "p1001" }, At("DIY/Order/OrderWindows/Product/ProductPanel/Viewport/List").transform.Cast<Transform>().Select(t => t.name));

        UserDataHelper.Permissions = "1111031"; // the Plan menu's permission, which the backend never grants
        SceneManager.LoadScene("Main");
        Frames(3);
        var plans = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Manage/Plan"));
        plans.name = "Plan";
        plans.GetComponent<PlanProgramList>().RefreshPlan();
        var item = plans.GetComponent<PlanProgramList>().PList.GameObjectItems[0];
        Assert.True(RunUntil(() => item.name.Contains('*')));
        Run("call Plan/PList RestorePlan @Plan/PList/List/" + item.name);
        Frames(10);
        var lamp = Lamp("p1002*0");
        Assert.Equal(("S101", "p1001*1"), (At("DIY/BackGroud").GetComponent<RawImage>().texture.name, At("DIY/ModePanel").transform.GetChild(1).name));
        Assert.Equal((new Vector3(300, 200, 0), 1.234f, 1), (lamp.transform.localPosition, (float)Math.Round(lamp.Scale, 3), lamp.PlanIndex));
        Assert.Equal(("L1:2.5:RGBA(0.800, 0.900, 1.000, 1.000) L2:2.5:RGBA(1.000, 1.000, 1.000, 1.000)", "5 5"), (Shown(lamp), string.Join(" ", lamp.Lights.Select(l => l.range))));
        Assert.Equal((0.7f, 2), (At("WindowsUI/Ambient/AmbientSlider").GetComponent<Slider>().value, ProductDrag.gi));
    }

    [Fact]
    public void StaffSaveGetsTheNoticeAndTheButtonsBack()
    {
        (UserDataHelper.User_Name, UserDataHelper.Role) = ("staff", "5");
        UserDataHelper.CreatUserSceneDataBase();
        OpenScene101();
        var files = Directory.CreateDirectory(Data + "/Files/user/staff").FullName; // a restricted account's product files
        foreach (var f in Directory.GetFiles(Data + "/Files/3/uploadfile")) File.Copy(f, files + "/" + Path.GetFileName(f));
        OpenDiy();
        OpenProductBox();
        Run("click " + Box + "Products/List/p1001");
        Run("call DIY/Plan CreatPlan");
        Assert.True(RunUntil(() => Notice != null));
        Assert.Equal(("方案已经保存到本地，请前往个人中心查看", true, 1), (Notice, At("WindowsUI") != null, UserDataHelper.GetPlan().Rows.Count));
    }

    [Fact]
    public void VoiceInputFromTheSearchField()
    {
        var tone = AudioClip.Create("tone", 16000, 1, 16000, false);
        tone.SetData(Enumerable.Range(0, 16000).Select(i => Mathf.Sin(i / 10f) / 4).ToArray(), 0);
        File.WriteAllBytes(Data + "/voice.wav", ASRController.EncodeToWAV(tone));
        var old = Player.Settings.AsrUrl;
        Environment.SetEnvironmentVariable("MIC_WAV", Data + "/voice.wav");
        try
        {
            OpenDiy();
            OpenProductBox();
            foreach (var (url, answer) in new[] { (Backend + "/recognize", "很抱歉，我听不到你在说什么"), (Recogniser("{\"result\":\"SD\"}"), null), ("http://127.0.0.1:1/recognize", "识别失败，请重试") })
            {
                Player.Settings.AsrUrl = url;
                Player.Scenes.Register();
                Run("call WindowsUI/ProductPanel ASR @" + Box + "SearchInputField");
                Frames(20);
                Run("call ASRCanvas(Clone) StartRecording");
                Frames(answer == null ? 510 : 50); // the recognised one runs to the 10 s stop
                Run("call ASRCanvas(Clone) EndRecording");
                Assert.True(RunUntil(() => At("ASRCanvas(Clone)/ListenBtn").GetComponent<Button>().interactable));
                Assert.Equal(answer, answer == "识别失败，请重试" ? Message : Notice);
                Run("call ASRCanvas(Clone) Close");
                Frames(110); // the notice goes after 2 s
            }
            Run("call WindowsUI/ProductPanel ASR @" + Box + "SearchInputField");
            Frames(20);
            Run("call ASRCanvas(Clone) StartRecording");
            Run("call ASRCanvas(Clone) EndRecording"); // released at once: nothing recorded
            Assert.Equal(("按下说话", true), (At("ASRCanvas(Clone)/ListenBtn/Text").GetComponent<Text>().text, At("ASRCanvas(Clone)/ListenBtn").GetComponent<Button>().interactable));
            Run("call ASRCanvas(Clone) Close");
            Frames(20);
        }
        finally { Environment.SetEnvironmentVariable("MIC_WAV", null); Player.Settings.AsrUrl = old; }
        Assert.Equal(("SD", "p1003"), (At(Box + "SearchInputField").GetComponent<InputField>().text, At(Box + "Products/List").transform.GetChild(0).name));
        Assert.InRange(Heard, 319000, 322000); // about 10 s of 16 kHz 16-bit audio
    }

    static long Heard; // the bytes of audio the last recogniser got
    /// <summary>A recogniser that answers one request with the given JSON.</summary>
    static string Recogniser(string json)
    {
        var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
        port.Stop();
        var l = new HttpListener();
        l.Prefixes.Add(url);
        l.Start();
        ThreadPool.QueueUserWorkItem(_ => { var c = l.GetContext(); Heard = c.Request.ContentLength64; c.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(json)); c.Response.Close(); l.Stop(); });
        return url + "recognize";
    }
}
