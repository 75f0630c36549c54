// Stand-in for UnityEngine.SceneManagement: a scene is built by the builder that the host registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded = true;
    }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null && data.loaded;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly Scene DontDestroyScene = new Scene(new SceneData { name = "DontDestroyOnLoad" });
        static SceneData active;

        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene) { if (!scene.IsValid()) return false; active = scene.data; return true; }
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
        public static int sceneCount => loaded.Count;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.HasScene(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            pending.Add((sceneName, mode, new AsyncOperation()));
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            if (scene.data != null) Unload(scene.data);
            op.done = true;
            return op;
        }

        internal static void Unload(SceneData s)
        {
            foreach (var r in s.roots.ToArray()) EngineHost.DestroyNow(r);
            s.loaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.LastOrDefault();
        }

        /// <summary>Loads the scenes asked for since the last frame (Unity loads them at the next frame).</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
                var data = new SceneData { name = name };
                loaded.Add(data);
                var before = active;
                active = data;
                EngineHost.BuildScene(name);
                if (mode == LoadSceneMode.Additive && before != null && before.loaded) active = before;
                op.done = true;
            }
        }
    }
}
