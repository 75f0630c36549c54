// The local database, through the app's own code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A fresh engine and own data folder (GlobalClass's cached copy of the path is cleared).</summary>
public abstract class EngineTest : IDisposable
{
    static readonly FieldInfo CachedPath = typeof(GlobalClass).GetField("_persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static);
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineHost.Reset();
        EngineHost.ManualClock = true;
        Application.persistentDataPath = Data;
        Directory.CreateDirectory(Application.temporaryCachePath);
        CachedPath.SetValue(null, null);
        Player.Scenes.Register();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        CachedPath.SetValue(null, null);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    /// <summary>Frames in real time (web replies come back on the main-thread queue) until the condition holds.</summary>
    protected internal static bool RunUntil(Func<bool> done, double seconds = 20)
    {
        var sw = Stopwatch.StartNew();
        while (!done()) { if (sw.Elapsed.TotalSeconds > seconds) return false; EngineHost.Frame(); Thread.Sleep(5); }
        return true;
    }
    protected static void Run(string line) => Player.Commands.Run(line);
    protected static GameObject Find(string path) => Player.Commands.Find(path);
    protected static string Text(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>Scenes from..to in the local table (files not downloaded), each made a favourite.</summary>
    protected static void FavouriteScenes(int from, int to)
    {
        var dh = new DataHelper();
        for (int i = from; i <= to; i++)
        {
            dh.InsertScene(i + "", "S" + i, "scene/S" + i + ".jpg", "客厅", "0-11", "21", "", "u", "scene/S" + i + "big.jpg", "0", "0");
            SceneFavorites.Init.FavoritesEdit(i + "", true);
        }
        dh.Close();
    }
    protected static string Message => GameObject.Find("MessageBoxCanvas")?.GetComponent<UguiMessageBox>().Message.text;
}

[Collection("engine")]
public class CoreTests : EngineTest
{
    static string Ids(DataTable t) => string.Join(",", t.Rows.Cast<DataRow>().Select(r => r["id"]));

    [Fact]
    public void SceneTableFiltersAndSorts()
    {
        DataHelper.CreateAllSceneDataBase();
        var dh = new DataHelper();
        // id, number, type, style, house, clicks, layout (as FileDownloaded inserts a synced scene)
        foreach (var s in new[] { "1 A101 1-2 5 H2 3 0", "2 B202 1-3 6 H2,H3 10 0", "3 A303 2-4 5 H3 1 0", "4 A404 1-2 5 H2 0 1", "1 X 9 9 9 9 0" })
        {
            var v = s.Split(' ');
            Assert.True(dh.InsertScene(v[0], v[1], "i.jpg", "t", v[2], v[3], v[4], "u", "p", v[5], v[6]));
        }
        dh.Close();
        // type LIKE, style exact, house LIKE, "all" wildcards, layout; "New" sorts by id, "Popularity" by clicks (as numbers)
        foreach (var q in new[] { "all all all New 0 3,2,1", "1- all all New 0 2,1", "all 5 all New 0 3,1", "all all H3 New 0 3,2", "1- 5 H2 New 0 1", "all 5 all New 1 4", "all all all Popularity 0 2,1,3" })
        {
            var a = q.Split(' ');
            Assert.Equal(a[5], Ids(DataHelper.SelectSceneByTypeAndStyle(a[0], a[1], a[2], a[3], a[4])));
        }
        Assert.Equal(3, DataHelper.SelectSceneByTypeAndStyle("all", "all", "all", "Area", "0").Rows.Count);
        Assert.Equal("1,3", Ids(DataHelper.SelectSceneByText("A", "Popularity", "0")));
    }

    [Fact]
    public void UserAndPlanRecords()
    {
        DataHelper.CreateAllSceneDataBase();
        Assert.Equal(new[] { "", "" }, DataHelper.GetLoginUser());
        Assert.True(DataHelper.SetUserInformation("demo", "old", "3", "B", "0000000", "2030-01-01", "4", "0"));
        Assert.True(DataHelper.SetUserInformation("demo", "pwd", "3", "B", "1111031", "2031-01-01", "5", "0"));
        DataHelper.SetOfflineNum("demo", "2");
        DataHelper.SetLoginUser("demo", "enc");
        DataHelper.CreateAllSceneDataBase(); // the next start keeps a database of the same version
        Assert.Equal(new[] { "pwd", "3", "B", "1111031", "2031-01-01", "5", "2" }, DataHelper.GetUserInformation("demo"));
        Assert.Null(DataHelper.GetUserInformation("nobody"));
        Assert.Equal(new[] { "demo", "enc" }, DataHelper.GetLoginUser());

        UserDataHelper.CreatUserSceneDataBase();
        foreach (var p in new[] { "p1", "p2", "p1" }) Assert.True(UserDataHelper.InsertPlan(p, "1", "A101", "2024-01-01"));
        Assert.True(UserDataHelper.SelectPlanByName("p1"));
        Assert.Equal("p2,p1", string.Join(",", UserDataHelper.GetPlan().Rows.Cast<DataRow>().Select(r => r["plan_name"])));
        Assert.True(UserDataHelper.DeletePlan("p1"));
        Assert.False(UserDataHelper.SelectPlanByName("p1"));
        var brand = UserDataHelper.Brand;
        UserDataHelper.Brand = "9";
        try { Assert.Empty(UserDataHelper.GetPlan().Rows); } finally { UserDataHelper.Brand = brand; }
    }
}
