// Issue 7: the Main, PeiDeng and Manage jobs 13-17 and 22, through the app's own code.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Xunit;

[Collection("engine")]
public class MainJobTests : EngineTest
{
    [Fact]
    public void Scratch()
    {
        var seed = Path.GetFullPath("../../../../stubs/Server/data/files");
        foreach (var f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(Application.persistentDataPath, "Files", Path.GetRelativePath(seed, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to, true);
        }
        UserDataHelper.Brand = "3"; UserDataHelper.User_Name = "demo";
        SceneManager.LoadScene("Main"); Frames(1);
        FloatingController.CreatFloatingBall();
        Frames(3);
        var ball = GameObject.Find("FloatingBallCanvas/FloatingBall");
        var db = ball.GetComponent<DragButton>();
        Console.WriteLine("db " + (db != null) + " started " + typeof(MonoBehaviour).GetField("started", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(db));
        Player.Commands.Run("click FloatingBallCanvas/FloatingBall");
        Frames(3);
    }
}
