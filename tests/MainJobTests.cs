// Issue 7: the Main, PeiDeng and Manage jobs 13-17 and 22, through the app's own code against the backend replacement.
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
public class MainJobTests : EngineTest
{
    static string Backend => ((Lazy<string>)typeof(ServerTests).GetField("Backend", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Value;
    readonly string oldUrl = Player.Settings.ServerUrl;

    public MainJobTests()
    {
        Player.Settings.ServerUrl = Backend;
        Player.Scenes.Register();
    }

    public override void Dispose()
    {
        Player.Settings.ServerUrl = oldUrl;
        base.Dispose();
    }

    static bool RunUntil(Func<bool> done, double seconds = 20)
    {
        var sw = Stopwatch.StartNew();
        while (!done()) { if (sw.Elapsed.TotalSeconds > seconds) return false; EngineHost.Frame(); Thread.Sleep(2); }
        return true;
    }
    static void Run(string line) => Player.Commands.Run(line);
    static GameObject Find(string path) => Player.Commands.Find(path);
    static string Text(string path) => Find(path).GetComponent<Text>().text;
    static string Message => GameObject.Find("MessageBoxCanvas")?.GetComponent<UguiMessageBox>().Message.text;
    static void Ok() => Run("click MessageBoxCanvas/OkBtn");

    /// <summary>Discovery, password login and the first data sync, as a person does them; ends in Main.</summary>
    static void LogIn(string user = "demo")
    {
        SceneManager.LoadScene("Load");
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Login"));
        Run("set Login/LoginWindows/Panel/UserNameInputField " + user);
        Run("set Login/LoginWindows/Panel/PassWordInputField 123456");
        Run("call Login Login_Click");
        Assert.True(RunUntil(() => { if (Message != null) Ok(); return SceneManager.GetActiveScene().name == "Main"; }));
        Frames(2);
    }

    [Fact]
    public void MainSectionsOpenTheirTabAndLogoutReturnsToLogin()
    {
        var sw = Stopwatch.StartNew();
        LogIn();
        Console.WriteLine("login " + sw.ElapsedMilliseconds);
        Assert.Equal(new Vector2(300, 80), Find("Main/LogoImage").GetComponent<Image>().sprite.rect.size);
        foreach (var tab in new[] { "VR", "Manage", "User", "Product", "PeiDeng" })
        {
            Run("call Main Menu_Click @Main/Buttons/" + tab);
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "PeiDeng"));
            Frames(2);
            Assert.True(Find("Menu/MenuRectTransform/List/" + tab + "/" + tab).GetComponent<Toggle>().isOn);
            Assert.Equal(tab, Find("Menu/UIWindow").transform.GetChild(0).name);
            Run("call Menu Back_Click");
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Main"));
        }
        Console.WriteLine("tabs " + sw.ElapsedMilliseconds);
        Run("call Main ExitApplication");
        Assert.Equal("当前账号:demo\n您确定要退出该账号吗?", Message);
        Ok();
        Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Login"));
    }
}
