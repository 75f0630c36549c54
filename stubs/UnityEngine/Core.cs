// Stand-in for Unity's small static services: Time, Application, Debug, Resources, TextAsset, SystemInfo,
// Screen and the inspector attributes. Paths and the platform come from the host's settings.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float realtimeSinceStartup => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string data;
        /// <summary>Set by the host from its PLAYER_DATA setting.</summary>
        public static string persistentDataPath { get => data ??= Path.Combine(Path.GetTempPath(), "player-data"); set => data = value; }
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "App";
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => EngineHost.OpenedUrl(url);
        public static void Quit() => EngineHost.QuitRequested = true;
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public interface ILogger { bool logEnabled { get; set; } }
    sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        public static void Log(object message) { if (unityLogger.logEnabled) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (unityLogger.logEnabled) Console.WriteLine(message); }
        public static void LogError(object message) { if (unityLogger.logEnabled) Console.Error.WriteLine(message); }
    }

    public static class Resources
    {
        public static Object Load(string path) => EngineHost.LoadResource(path, null);
        public static Object Load(string path, Type type) => EngineHost.LoadResource(path, type);
        public static T Load<T>(string path) where T : Object => EngineHost.LoadResource(path, typeof(T)) as T;
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;

        /// <summary>A text resource that ships with the app (src/Resources, embedded in Assembly-CSharp).</summary>
        internal static TextAsset FromEmbedded(string path)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp"))
                foreach (var res in asm.GetManifestResourceNames())
                {
                    var dot = res.LastIndexOf('.');
                    if ((dot > res.LastIndexOf('/') ? res.Substring(0, dot) : res) != path) continue;
                    using var s = asm.GetManifestResourceStream(res);
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    return new TextAsset(ms.ToArray()) { name = Path.GetFileName(path) };
                }
            return null;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "player-device-0001";
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
