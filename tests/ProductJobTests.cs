// Issue 8: the product, own-product editor, label printing, shop and order jobs 18-21 and 23, through the app's own code.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class ProductJobTests : EngineTest
{
    static string Backend => ((Lazy<string>)typeof(ServerTests).GetField("Backend", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Value;

    /// <summary>What a login as demo and the data sync leave: the seed data set and the account's state.</summary>
    public ProductJobTests()
    {
        var seed = Path.GetFullPath("../../../../stubs/Server/data/files");
        foreach (var f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(Data, "Files", Path.GetRelativePath(seed, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        GlobalClass.NetworkUrl = Backend;
        (UserDataHelper.User_Name, UserDataHelper.Brand, UserDataHelper.Role, UserDataHelper.Permissions, UserDataHelper.appType) = ("demo", "3", "4", "0000000", AppType.PUBLIC);
        (GlobalClass.ProductDictionary, GlobalClass.ProductMenuNodes) = (null, null);
        UserDataHelper.ExpirationTime = DateTime.Now.AddDays(1);
    }

    static bool RunUntil(Func<bool> done, double seconds = 20)
    {
        var sw = Stopwatch.StartNew();
        while (!done()) { if (sw.Elapsed.TotalSeconds > seconds) return false; EngineHost.Frame(); Thread.Sleep(5); }
        return true;
    }
    static void Run(string line) => Player.Commands.Run(line);
    static GameObject Find(string path) => Player.Commands.Find(path);
    static string Text(string path) => Find(path).GetComponent<Text>().text;
    static string Message => GameObject.Find("MessageBoxCanvas")?.GetComponent<UguiMessageBox>().Message.text;

    static void Open(string tab) { MenuController.SceneName = tab; SceneManager.LoadScene("PeiDeng"); Frames(3); }

    [Fact]
    public void Scratch()
    {
        UserDataHelper.appType = AppType.VIP;
        Open("Shop");
        Assert.True(RunUntil(() => Find("Menu/UIWindow/Shop/Page/List").transform.childCount > 0 && Find("Menu/UIWindow/Shop/Page/List").transform.GetChild(0).gameObject.activeSelf));
        Frames(10);
        const string S = "Menu/UIWindow/Shop";
        Run($"call {S}/Page Item_Click @{S}/Page/List/p1001");
        Assert.True(RunUntil(() => Find(S + "/Details/Panel").activeSelf));
        Frames(20);
        Run($"tree {S}/Details");
        Run($"set {S}/Details/Panel/ZengZhiList/ZengZhiBase(Clone) on");
        Run($"set {S}/Details/Panel/ZengZhiList/ZengZhiBase(Clone)/Dropdown 1");
        Run($"call {S}/Details AddShopCar");
        Assert.True(RunUntil(() => GameObject.Find("NoticeBoxCanvas") != null));
        Run($"call {S}/Details PayClick");
        Assert.True(RunUntil(() => GameObject.Find("VIPItemOrderCanvas(Clone)") != null));
        Frames(3);
        Run("tree VIPItemOrderCanvas(Clone)");
    }
}
