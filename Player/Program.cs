// The Player's start: settings, the first scene, the frame loop in real time and typed commands from stdin.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>Settings: environment variables with defaults.</summary>
    public static class Settings
    {
        static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
        public static string PlayerData = Path.GetFullPath(Env("PLAYER_DATA", "player-data"));
        public static string ServerUrl = Env("SERVER_URL", "http://127.0.0.1:5080");
        public static string UrlKey = Env("URL_KEY", "URLKEY01");
        public static string PostKey = Env("POST_KEY", "PDBPOSTK");
        public static string AsrUrl = Env("ASR_URL", ServerUrl.Split('*')[0] + "/recognize");
        public static string CameraImage = Env("CAMERA_IMAGE", ""), MicWav = Env("MIC_WAV", ""), AlbumDir = Env("ALBUM_DIR", ""), PrinterOut = Env("PRINTER_OUT", "");
    }

    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = Encoding.UTF8;
            Application.persistentDataPath = Settings.PlayerData;
            Directory.CreateDirectory(Application.temporaryCachePath);
            Scenes.Register();
            SceneManager.LoadScene("Load");
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            double waitUntil = 0;
            while (!EngineHost.QuitRequested && !Commands.Quit)
            {
                var frameStart = clock.Elapsed.TotalSeconds;
                EngineHost.Frame();
                if (frameStart >= waitUntil)
                {
                    if (lines.TryTake(out var line)) waitUntil = clock.Elapsed.TotalSeconds + Commands.Run(line);
                    else if (lines.IsCompleted) break;
                }
                var rest = 0.02 - (clock.Elapsed.TotalSeconds - frameStart);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }
}
