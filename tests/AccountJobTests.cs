// The start and the account jobs against the backend replacement started in this process.
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static ServerTests;

[Collection("engine")]
public class AccountJobTests : EngineTest
{
    static readonly string Store = ServerTests.Store;
    const string P = "Login/LoginWindows/Panel/";
    readonly string oldUrl = Player.Settings.ServerUrl;

    public AccountJobTests()
    {
        Player.Settings.ServerUrl = Backend.Value;
        Player.Scenes.Register();
    }

    public override void Dispose()
    {
        Player.Settings.ServerUrl = oldUrl;
        base.Dispose();
    }

    static void Run(params string[] cmds) { foreach (var c in cmds) Player.Commands.Run(c); }
    static string Box() => GameObject.Find("MessageBoxCanvas")?.GetComponent<UguiMessageBox>().Message.text;
    static string WaitBox() { RunUntil(() => Box() != null); var t = Box(); Run("click MessageBoxCanvas/OkBtn"); EngineHost.Frame(); return t; }
    static bool In(string scene) => RunUntil(() => SceneManager.GetActiveScene().name == scene);
    static string Sql(string db, string q, params object[] a)
    {
        using var c = new SqliteConnection("Data Source=" + db + ";Pooling=False");
        c.Open();
        var cmd = new SqliteCommand(q, c);
        for (int i = 0; i < a.Length; i++) cmd.Parameters.AddWithValue("@p" + i, a[i]);
        return cmd.ExecuteScalar()?.ToString();
    }
    static string Captcha(string caller) => Sql(Path.Combine(Store, "store.db"), "SELECT digits FROM captcha WHERE caller=@p0", caller);
    static string Outbox() { var l = File.ReadAllLines(Path.Combine(Store, "outbox.txt")); return l[^1].Split(' ')[^1]; }
    static string Post(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        using var h = new HttpClient();
        return h.PostAsync(Backend.Value + "/front/?m=interface", new FormUrlEncodedContent(d)).Result.Content.ReadAsStringAsync().Result;
    }

    static void Login(string user, string pw)
    {
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        Run($"set {P}UserNameInputField {user}", $"set {P}PassWordInputField {pw}", $"set {P}RememberPwd on", "call Login Login_Click");
        Assert.True(RunUntil(() => Box() != null || SceneManager.GetActiveScene().name == "Main"));
        if (Box() != null) Run("click MessageBoxCanvas/OkBtn");
        Assert.True(In("Main"));
    }

    // Captcha typed from the server's record (what the image shows), then the SMS code from the outbox.
    static void SmsCode(string caller, string getCodeBtn)
    {
        Sql(Path.Combine(Store, "store.db"), "DELETE FROM captcha WHERE caller=@p0", caller);
        Run("call Login GetVerificationCode_Click @" + getCodeBtn);
        Assert.True(RunUntil(() => Captcha(caller) != null));
        Run("set ImageCodeCanvas/CodeInputField " + Captcha(caller), "call ImageCodeCanvas Sumbit");
        Assert.True(RunUntil(() => GameObject.Find("ImageCodeCanvas") == null));
    }

    [Fact]
    public void DiscoveryIsCachedAndChangeServerDiscoversAgain()
    {
        Player.Settings.ServerUrl = Backend.Value + "/front?*" + Backend.Value;   // the first candidate answers an empty body
        Player.Scenes.Register();
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        Player.Settings.ServerUrl = "http://127.0.0.1:9";   // no candidate answers now: only the stored reply leads on
        Player.Scenes.Register();
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        Assert.Equal(Backend.Value, GlobalClass.NetworkUrl);
        Run("call Login UpdateServerURL", "click MessageBoxCanvas/OkBtn");
        Assert.False(File.Exists(Path.Combine(Data, "Server")));
        Assert.True(In("Load"));
        Assert.Equal("服务器地址获取失败,软件将退出", WaitBox());
    }

    [Fact]
    public void PasswordLoginSyncsDataRemembersAndFindsItComplete()
    {
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        Run($"set {P}UserNameInputField demo", "call Login Login_Click");
        Assert.Equal("请输入密码", WaitBox());
        Run($"set {P}PassWordInputField wrong", "call Login Login_Click");
        Assert.Equal("密码错误", WaitBox());
        Run($"set {P}PassWordInputField 123456", $"set {P}RememberPwd on", "call Login Login_Click");
        Assert.StartsWith("需要下载资源文件", WaitBox());
        Assert.True(In("Main"));
        Assert.True(File.Exists(Path.Combine(Data, "Files/3/zips.xml")));
        Assert.Equal("4", Sql(Path.Combine(Data, "Data/Data.db"), "SELECT count(*) FROM scenelist"));
        Assert.Equal(4, GlobalClass.SceneClicks.Count);
        SceneManager.LoadScene("Login");
        Assert.True(In("Login"));
        Frames(2);
        Assert.Equal("123456", GameObject.Find("Login").transform.Find("LoginWindows/Panel/PassWordInputField").GetComponent<UnityEngine.UI.InputField>().text);
        Run("call Login Login_Click");
        Assert.True(In("Main"));
        Assert.Null(Box());
    }

    [Fact]
    public void ChangedCatalogueIsOfferedAsAnUpdate()
    {
        Login("demo", "123456");
        var menu = Path.Combine(Store, "files/3/xml/products_menu.xml");
        var old = File.ReadAllText(menu);
        try
        {
            File.WriteAllText(menu, old + "\n");
            SceneManager.LoadScene("Login");
            Assert.True(In("Login"));
            Run("call Login Login_Click");
            Assert.Equal("检测到有可用的更新文件，是否需要更新？", WaitBox());
            Assert.True(In("Main"));
        }
        finally { File.WriteAllText(menu, old); }
    }

    [Fact]
    public void SmsCodeLogin()
    {
        Login("demo", "123456");   // leaves the offline record
        SceneManager.LoadScene("Login");
        Assert.True(In("Login"));
        Run($"set {P}UserNameInputField demo", $"set {P}PassWordInputField x", $"set {P}LoginType/Code on");
        SmsCode("name:demo", P + "CodeInputField/GetCodeBtn");
        Run($"set {P}CodeInputField " + Outbox(), "call Login Login_Click");
        Assert.True(RunUntil(() => Box() != null || SceneManager.GetActiveScene().name == "Main"));
        if (Box() != null) Run("click MessageBoxCanvas/OkBtn");
        Assert.True(In("Main"));
        SceneManager.LoadScene("Login");
        Assert.True(In("Login"));
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        Run($"set {P}UserNameInputField demo", $"set {P}PassWordInputField 123456", "call Login Login_Click");
        Assert.Equal("您已经离线登录多次，请联网登录验证信息", WaitBox());   // the password still opens the offline record
    }

    [Fact]
    public void OfflineLoginFollowsTheLocalRecord()
    {
        Login("demo", "123456");
        SceneManager.LoadScene("Login");
        Assert.True(In("Login"));
        GlobalClass.NetworkUrl = "http://127.0.0.1:9";
        Run($"set {P}PassWordInputField bad", "call Login Login_Click");
        Assert.Equal("密码不正确\n(如果已经修改密码，请联网登录)", WaitBox());
        Run($"set {P}PassWordInputField 123456", "call Login Login_Click");
        Assert.Equal("您已经离线登录多次，请联网登录验证信息", WaitBox());   // permissions "0000000": no offline logins
        Sql(Path.Combine(Data, "Data/Data.db"), "UPDATE userbrand SET exptime=@p0", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
        Run("call Login Login_Click");
        Assert.Equal("该账号已经过期，请更换账号", WaitBox());
        Run($"set {P}UserNameInputField nobody", "call Login Login_Click");
        Assert.Equal("首次登录请连接网络", WaitBox());
    }

    [Fact]
    public void FaceLoginMatchesTheEnrolledFaceOnly()
    {
        string Face(int k)
        {
            var t = new Texture2D(32, 32);
            for (int y = 0; y < 32; y++) for (int x = 0; x < 32; x++) t.SetPixel(x, y, k == 0 ? new Color(x / 32f, y / 32f, 0.5f) : new Color(1 - x / 32f, 0, y / 32f));
            var f = Path.Combine(Data, "face" + k + ".png");
            File.WriteAllBytes(f, t.EncodeToPNG());
            return f;
        }
        var old = Environment.GetEnvironmentVariable("CAMERA_IMAGE");
        try
        {
            Environment.SetEnvironmentVariable("CAMERA_IMAGE", Face(0));
            SceneManager.LoadScene("Load");
            Assert.True(In("Login"));
            Texture2D shot = null;
            FaceController.Show(t => shot = t);   // enrolment as the profile page takes it
            Assert.True(RunUntil(() => GameObject.Find("GetFaceCanvas(Clone)")?.transform.Find("VerticalPanel/Mask/CameraImage").GetComponent<UnityEngine.UI.RawImage>().texture != null));
            Run("call GetFaceCanvas(Clone) Cut", "call GetFaceCanvas(Clone) Ok");
            Assert.Equal("1", Post("a", "AipFaceAdd", "username", "demo", "file", Convert.ToBase64String(shot.EncodeToJPG(100))));
            void Try()
            {
                Run("call Login FaceLogin");
                foreach (var d in "13800000001") Run($"call InputPhoneCanvas(Clone) Keyboard_Click @InputPhoneCanvas(Clone)/Keyboard/{d}");
                Run("call InputPhoneCanvas(Clone) Ok_Click");
            }
            Run($"set {P}UserNameInputField demo", $"set {P}PassWordInputField wrong", "call Login Login_Click");
            Assert.Equal("密码错误", WaitBox());
            Try();
            Assert.True(RunUntil(() => Box() != null || SceneManager.GetActiveScene().name == "Main"));
            if (Box() != null) Run("click MessageBoxCanvas/OkBtn");
            Assert.True(In("Main"));
            Assert.NotEqual(GlobalClass.MD5Encrypt("wrong"), Sql(Path.Combine(Data, "Data/Data.db"), "SELECT password FROM userbrand WHERE user_name='demo'"));
            Environment.SetEnvironmentVariable("CAMERA_IMAGE", Face(1));
            SceneManager.LoadScene("Login");
            Assert.True(In("Login"));
            Try();
            Assert.Equal("人脸不匹配", WaitBox());
        }
        finally { Environment.SetEnvironmentVariable("CAMERA_IMAGE", old); }
    }

    [Fact]
    public void RegisterFreeUserAndRefuseTheDuplicate()
    {
        var name = "u" + Guid.NewGuid().ToString("N")[..8];
        var tel = "139" + new Random().Next(10000000, 99999999);
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        void Open()
        {
            Run("call Login Regist_Click", "click Login/SelectRoleWindows/1");
            Assert.True(RunUntil(() => GameObject.Find("Login").transform.Find("UserAgreementWindows").gameObject.activeSelf && GameObject.Find("WaitingBoxCanvas") == null));
            Assert.StartsWith("用户协议", GameObject.Find("Login").transform.Find("UserAgreementWindows/Panel/Content/Viewport/Text").GetComponent<UnityEngine.UI.Text>().text);
            Run("call Login ShowRegistWindows");
            Assert.True(RunUntil(() => GameObject.Find("Login").transform.Find("RegistWindows").gameObject.activeSelf));
        }
        Open();
        Run("call Login SelectCoutryCode");
        Assert.True(RunUntil(() => GameObject.Find("CoutryCodeCanvas") != null));
        Run("click CoutryCodeCanvas/Windows/List/86");
        const string R = "Login/RegistWindows/";
        Run($"set {R}UserNameInputField {name}", $"set {R}PassWordInputField abc123", $"set {R}SecondPassWordInputField abc123", $"set {R}PhoneNumInputField {tel}");
        SmsCode("tel:86-" + tel, R + "VerificationCodeInputField/GetCodeBtn");
        Run($"set {R}VerificationCodeInputField " + Outbox(), "call Login RegistSumbit_Click");
        Assert.Equal("注册成功，请登录", WaitBox());
        Assert.Equal("1", Sql(Path.Combine(Store, "store.db"), "SELECT role FROM account WHERE name=@p0", name));
        Open();
        Run($"set {R}UserNameInputField {name}", $"set {R}PassWordInputField abc123", $"set {R}SecondPassWordInputField abc123",
            $"set {R}PhoneNumInputField 1{tel}", $"set {R}VerificationCodeInputField 1", "call Login RegistSumbit_Click");
        Assert.Equal("该账号已被注册", WaitBox());
    }

    [Fact]
    public void PartnerQrIsSaved()
    {
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        Run("call Login HeHuoRen");
        Assert.True(RunUntil(() => GameObject.Find("WaitingBoxCanvas") == null));
        Run("call Login ShowRegistWindows");
        Assert.True(RunUntil(() => GameObject.Find("Login").transform.Find("FreeRegistWindows").gameObject.activeSelf));
        var album = Environment.GetEnvironmentVariable("ALBUM_DIR");
        Environment.SetEnvironmentVariable("ALBUM_DIR", Path.Combine(Data, "Album"));
        Run("call Login FreeRegist_Sumbit");
        Assert.True(RunUntil(() => File.Exists(Path.Combine(Data, "Album/peidengbao.jpg")), 5));
        Environment.SetEnvironmentVariable("ALBUM_DIR", album);
    }

    [Fact]
    public void ChangePasswordBothWays()
    {
        SceneManager.LoadScene("Load");
        Assert.True(In("Login"));
        const string W = "Login/ChangePasswordWindows/Content/";
        Run("call Login ChangePassword_Click", $"set {W}ByPassWord/UserName demo", $"set {W}ByPassWord/OldPassWord 123456",
            $"set {W}ByPassWord/NewPassWord 654321", $"set {W}ByPassWord/SNewPassWord 654321", "call Login ChangePasswordSumbit_Click");
        Assert.Equal("密码修改成功，请重新登录", WaitBox());
        Run("call Login ChangePassword_Click", "set Login/ChangePasswordWindows/Type/ByPhone on", $"set {W}ByPhone/UserName demo");
        SmsCode("name:demo", W + "ByPhone/GetCodeBtn");
        Run($"set {W}ByPhone/VerificationCodeInputField " + Outbox(), $"set {W}ByPhone/NewPassWord 123456", $"set {W}ByPhone/SNewPassWord 123456", "call Login ChangePasswordSumbit_Click");
        Assert.Equal("密码已重置，请登录", WaitBox());
        Assert.StartsWith("1*", Post("a", "nlogin", "name", "demo", "type", "androidphone", "password", GlobalClass.MD5Encrypt("123456").ToLower(), "advid", "x"));
    }

    [Fact]
    public void NewerAppVersionIsDownloadedAndHandedToTheInstaller()
    {
        var ver = Type.GetType("Api, Server").GetField("AppVersion");
        try
        {
            ver.SetValue(null, "9.0.0");
            SceneManager.LoadScene("Load");
            Assert.True(In("Login"));
            Assert.Contains("最新版本：9.0.0", WaitBox());
            Assert.True(RunUntil(() => EngineHost.QuitRequested));
            Assert.Equal(Path.Combine(Data, Application.productName + "9.0.0.apk"), AndroidPlugins.installapp.ToolController.Installed);
            var apk = Path.Combine(Store, "app/app.apk");
            File.Move(apk, apk + ".bak");   // the download fails
            try
            {
                SceneManager.LoadScene("Load");
                Assert.True(In("Login"));
                Assert.Contains("最新版本：9.0.0", WaitBox());
                Assert.Equal("下载失败,软件将退出", WaitBox());
            }
            finally { File.Move(apk + ".bak", apk); }
        }
        finally { ver.SetValue(null, ""); }
    }

    [Fact]
    public void HeartbeatForcesTheFirstDeviceOut()
    {
        Login("staff", "123456");
        Post("a", "nlogin", "name", "staff", "type", "androidphone", "password", GlobalClass.MD5Encrypt("123456").ToLower(), "advid", "other-device");
        EngineHost.Frame(31);
        Assert.Equal("您的账号在其他地方登录，您被迫下线", WaitBox());
        Assert.True(In("Login"));
        Run("call Login Login_Click");
        Assert.True(RunUntil(() => Box() != null || SceneManager.GetActiveScene().name == "Main"));
        if (Box() != null) Run("click MessageBoxCanvas/OkBtn");
        Assert.True(In("Main"));
        SceneManager.LoadScene("Login");   // signed out: the login screen's downloader is there, idle
        Assert.True(In("Login"));
        Post("a", "nlogin", "name", "staff", "type", "androidphone", "password", GlobalClass.MD5Encrypt("123456").ToLower(), "advid", "other-device");
        Run($"set {P}PassWordInputField \"\"", "call Login Login_Click");
        EngineHost.Frame(31);
        RunUntil(() => false, 2);   // the heartbeat's reply comes while this box is up
        Assert.Equal("请输入密码", WaitBox());
        Assert.Equal("您的账号在其他地方登录，您被迫下线", WaitBox());
    }

    [Fact]
    public void ExpiryWatchdogAndClickSync()
    {
        Login("demo", "123456");
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);   // test state behind the check
        ApplicationController.CreatApplicationController();
        Frames(2);
        Post("a", "openscenenum", "username", "demo", "sceneid", "102", "brandid", "3");
        var before = int.Parse(Sql(Path.Combine(Data, "Data/Data.db"), "SELECT scene_clicksum FROM scenelist WHERE id='102'"));
        var scenes = (List<System.Xml.Linq.XElement>)Type.GetType("Store, Server").GetField("Scenes").GetValue(null);
        var added = new System.Xml.Linq.XElement("scene", new System.Xml.Linq.XAttribute("id", "104"));   // a scene the server adds after this login
        scenes.Add(added);
        try
        {
            EngineHost.Frame(61);
            Assert.True(RunUntil(() => Sql(Path.Combine(Data, "Data/Data.db"), "SELECT scene_clicksum FROM scenelist WHERE id='102'") == (before + 1).ToString()));
        }
        finally { scenes.Remove(added); }
        UserDataHelper.ExpirationTime = DateTime.Now.AddSeconds(-1);
        EngineHost.Frame(61);
        Assert.True(In("Login"));
    }
}
