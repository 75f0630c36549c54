// Every scene builder loads without a script exception.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[Collection("engine")]
public class PlayerTests
{
    public PlayerTests()
    {
        EngineHost.Reset();
        EngineHost.ManualClock = true;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(Application.temporaryCachePath);
        // The data set that the sync after login leaves (the backend replacement's seed files).
        var seed = Path.GetFullPath("../../../../stubs/Server/data/files");
        foreach (var f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(Application.persistentDataPath, "Files", Path.GetRelativePath(seed, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        Player.Scenes.Register();
        MenuController.SceneName = "PeiDeng";
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    [Theory]
    [InlineData("Load"), InlineData("Login"), InlineData("Main"), InlineData("PeiDeng"), InlineData("DIY")]
    public void SceneLoadsWithoutScriptException(string scene)
    {
        var err = new StringWriter();
        var old = Console.Error;
        Console.SetError(err);
        try { SceneManager.LoadScene(scene); Frames(5); }
        finally { Console.SetError(old); }
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.True(err.ToString() == "", err.ToString());
    }
}
