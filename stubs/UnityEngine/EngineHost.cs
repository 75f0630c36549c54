// Stand-in for the Unity engine's player loop. A host (Player, tests) registers scenes, prefabs and resources,
// loads the first scene and calls Frame() once per frame. Script exceptions are printed to stderr and the loop goes on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Invocation { public string method; public float due; public float repeat; }

        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTick;
        static int building;
        static readonly List<Component> pendingFill = new List<Component>();
        static readonly Assembly engineAssembly = typeof(EngineHost).Assembly;

        /// <summary>Runs every frame after the coroutines (the tween stand-in hooks in here).</summary>
        public static event Action Updaters;
        /// <summary>Set when the app calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>When set, Frame(dt) advances the clock by dt only, so a test can step app time.</summary>
        public static bool ManualClock { get; set; }
        /// <summary>"Type.field" names that the editor leaves empty (the code sets them at run time): auto-fill skips them.</summary>
        public static readonly HashSet<string> NoFill = new HashSet<string>();
        public static Action<string> OpenedUrl = url => Console.WriteLine("open URL " + url);

        public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;
        public static bool HasScene(string name) => sceneBuilders.ContainsKey(name);
        /// <summary>A prefab entry: the builder puts the app's components and editor-set values on the template.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> builder) { prefabBuilders[path] = builder; resources.Remove(path); }
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        /// <summary>Runs an action on the main thread before the next frame's scripts.</summary>
        public static void Post(Action a) => mainQueue.Enqueue(a);

        /// <summary>Empties every scene and registry: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            foreach (var s in SceneManager.loaded.ToArray()) SceneManager.Unload(s);
            SceneManager.Unload(SceneManager.DontDestroyScene.data);
            SceneManager.DontDestroyScene.data.loaded = true;
            SceneManager.loaded.Clear();
            SceneManager.pending.Clear();
            live.Clear(); destroyQueue.Clear(); resources.Clear(); pendingFill.Clear();
            while (mainQueue.TryDequeue(out _)) { }
            QuitRequested = false;
            Updaters = null;
        }

        /// <summary>One frame: main-thread work, scene loads, Start, Update, coroutines, invokes, LateUpdate, destroys.</summary>
        public static void Frame(float dt = -1)
        {
            if (ManualClock || dt >= 0) Time.Advance(dt < 0 ? 0.02f : dt);
            else { var now = clock.Elapsed.TotalSeconds; Time.Advance((float)(now - lastTick)); lastTick = now; }
            while (mainQueue.TryDequeue(out var a)) Safe(a);
            SceneManager.ProcessPending();
            var snapshot = live.ToArray();
            foreach (var mb in snapshot)
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; CallLife(mb, "Start"); }
            foreach (var mb in snapshot) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallLife(mb, "Update");
            foreach (var mb in snapshot)
            {
                if (mb.destroyed) continue;
                foreach (var co in mb.coroutines.ToArray()) if (!co.done) Step(co, false);
                if (mb.invokes.Count > 0 && mb.gameObject.activeInHierarchy) RunInvokes(mb);
            }
            Safe(() => Updaters?.Invoke());
            foreach (var mb in snapshot) if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallLife(mb, "LateUpdate");
            foreach (var mb in snapshot)
                if (!mb.destroyed) foreach (var co in mb.coroutines.ToArray()) if (!co.done && co.waitingFor is WaitForEndOfFrame) Step(co, true);
            var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            Time.frameCount++;
        }

        /// <summary>Sends OnApplicationPause to every live script.</summary>
        public static void Pause(bool paused) { foreach (var mb in live.ToArray()) CallLife(mb, "OnApplicationPause", paused); }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { ReportException(e); }
        }
        internal static void ReportException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- life cycle ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMethod(Type t, string name, int args)
        {
            if (methodCache.TryGetValue((t, name + args), out var m)) return m;
            for (var type = t; type != null && m == null; type = type.BaseType)
                m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
            return methodCache[(t, name + args)] = m;
        }

        static void CallLife(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, arg == null ? null : new[] { arg });
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { ReportException(e); }
        }

        /// <summary>Calls a method by name with no or one argument (SendMessage, Invoke, StartCoroutine(string)).</summary>
        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, 1) is MethodInfo m1 && (arg != null || FindMethod(mb.GetType(), name, 0) == null) ? m1 : FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { ReportException(e); return null; }
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            foreach (var f in SerializedFields(type)) // as Unity's serializer leaves them: no null strings, lists or arrays
                if (f.GetValue(c) == null)
                {
                    if (f.FieldType == typeof(string)) f.SetValue(c, "");
                    else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            if (!fill) return c;
            if (building > 0) { pendingFill.Add(c); return c; }
            if (go.placeholder) AutoFill(c, 0);
            Wake(c);
            return c;
        }

        static void Wake(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                if (!live.Contains(mb)) live.Add(mb);
                if (!mb.awoken) { mb.awoken = true; CallLife(mb, "Awake"); }
                if (mb.enabled_ && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; CallLife(mb, "OnEnable"); }
            }
        }

        /// <summary>Scene building and cloning: components added meanwhile are filled and woken at the end.</summary>
        internal static void BeginBuild() => building++;
        internal static void EndBuild()
        {
            if (--building > 0) return;
            var list = pendingFill.ToList();
            pendingFill.Clear();
            foreach (var c in list) if (c.gameObject.placeholder) AutoFill(c, 0);
            foreach (var c in list.Select(c => c.gameObject).Distinct().ToList())
                if (c.activeInHierarchy) ActiveChanged(c, true);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (active) { if (mb.gameObject.activeInHierarchy) Wake(mb); }
                else if (mb.enabledCalled)
                {
                    mb.enabledCalled = false;
                    foreach (var co in mb.coroutines.ToArray()) co.Stop();
                    CallLife(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf_) ActiveChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool on)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (on) Wake(mb);
            else if (mb.enabledCalled) { mb.enabledCalled = false; CallLife(mb, "OnDisable"); }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
                else RemoveRoot(go);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject?.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; CallLife(mb, "OnDisable"); }
                foreach (var co in mb.coroutines.ToArray()) co.Stop();
                mb.invokes.Clear();
                if (mb.awoken) CallLife(mb, "OnDestroy");
                live.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = mb, root = routine, methodName = methodName };
            if (routine == null) return co;
            co.stack.Push(routine);
            mb.coroutines.Add(co);
            Step(co, true);
            return co;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            // as in Unity, only a wait for the end of the frame resumes in the frame it was yielded in
            if (co.frame == Time.frameCount && !(co.waitingFor is WaitForEndOfFrame)) return false;
            switch (co.waitingFor)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= co.resumeAt;
                case WaitForEndOfFrame _: return endOfFrame;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine inner: return inner.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Step(Coroutine co, bool first)
        {
            if (!first && !Ready(co, co.waitingFor is WaitForEndOfFrame)) return;
            co.waitingFor = null;
            try
            {
                while (co.stack.Count > 0 && !co.done)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    var y = top.Current;
                    if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                    if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                    co.waitingFor = y;
                    co.frame = Time.frameCount;
                    if (y is CustomYieldInstruction c && !c.keepWaiting) { co.waitingFor = null; }
                    return;
                }
            }
            catch (Exception e) { ReportException(e); }
            co.Stop();
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            foreach (var inv in mb.invokes.ToArray())
            {
                if (Time.time < inv.due || !mb.invokes.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.due += Math.Max(inv.repeat, 0.0001f); else mb.invokes.Remove(inv);
                CallByName(mb, inv.method, null);
            }
        }

        // ---- scenes and lookup ----
        internal static void AddRoot(GameObject go)
        {
            var s = go.scene_.data;
            if (s != null && !s.roots.Contains(go)) s.roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => go.scene_.data?.roots.Remove(go);

        internal static void BuildScene(string name)
        {
            if (sceneBuilders.TryGetValue(name, out var builder))
            {
                BeginBuild();
                try { builder(); } catch (Exception e) { ReportException(e); }
                finally { EndBuild(); }
            }
        }

        internal static IEnumerable<GameObject> AllLoadedObjects()
        {
            foreach (var s in SceneManager.loaded.Concat(new[] { SceneManager.DontDestroyScene.data }).ToArray())
                foreach (var r in s.roots.ToArray())
                    foreach (var g in Walk(r.transform)) yield return g;
        }
        static IEnumerable<GameObject> Walk(Transform t)
        {
            yield return t.gameObject;
            foreach (var c in t.children.ToArray()) foreach (var g in Walk(c)) yield return g;
        }
        internal static IEnumerable<Object> FindLoaded(Type type)
        {
            foreach (var g in AllLoadedObjects())
            {
                if (type == typeof(GameObject)) { if (g.activeInHierarchy) yield return g; continue; }
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c) && (c is Behaviour b ? b.isActiveAndEnabled : g.activeInHierarchy)) yield return c;
            }
        }
        internal static GameObject FindActive(string path)
        {
            var parts = path.TrimStart('/').Split('/');
            foreach (var s in SceneManager.loaded.Concat(new[] { SceneManager.DontDestroyScene.data }).ToArray())
                foreach (var r in s.roots.ToArray())
                {
                    if (parts.Length == 1 && !path.StartsWith("/"))
                    {
                        var hit = Walk(r.transform).FirstOrDefault(g => g.name == path && g.activeInHierarchy);
                        if (hit != null) return hit;
                    }
                    else if (r.name == parts[0])
                    {
                        var t = r.transform;
                        foreach (var p in parts.Skip(1)) { t = t.children.FirstOrDefault(c => c.name == p); if (t == null) break; }
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
            return null;
        }

        // ---- placeholders and serialized fields ----
        /// <summary>A scene root made by a scene builder: it stands for editor-made content, so it is a placeholder.</summary>
        public static GameObject NewSceneObject(string name, Transform parent = null)
        {
            var go = new GameObject(name) { placeholder = true };
            if (parent != null) go.transform.SetParent(parent, false);
            else AddRoot(go);
            return go;
        }

        internal static Transform NewPlaceholder(string name, Transform parent)
        {
            var go = new GameObject(name, false) { placeholder = true };
            go.transform.parent_ = parent;
            parent.children.Add(go.transform);
            return go.transform;
        }

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (var type = t; type != null && type != typeof(MonoBehaviour) && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        [ThreadStatic] static List<Component> filling;
        /// <summary>Fills null engine-object fields of a component on a placeholder, as a prefab or scene would have them.</summary>
        internal static void AutoFill(Component c, int depth)
        {
            if (depth > 6) return;
            filling ??= new List<Component>();
            filling.Add(c);
            try
            {
                foreach (var f in SerializedFields(c.GetType()))
                {
                    if (f.GetValue(c) is Object cur && !ReferenceEquals(cur, null) || NoFill.Contains(f.DeclaringType.Name + "." + f.Name)) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(GameObject)) value = Child(c, f.Name).gameObject;
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform)) value = Child(c, f.Name);
                    else if (ft == typeof(Sprite)) value = Sprite.Blank();
                    else if (ft == typeof(Texture) || ft == typeof(Texture2D)) value = Texture2D.Blank();
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        if (ft.Assembly != engineAssembly && !IsEngineLike(ft))
                            value = filling.FirstOrDefault(x => ft.IsInstanceOfType(x)) ?? FindLoaded(ft).FirstOrDefault();
                        if (value == null)
                        {
                            var child = Child(c, f.Name);
                            var comp = child.GetComponents<Component>().FirstOrDefault(x => ft.IsInstanceOfType(x)) ?? AddComponent(child.gameObject, ft, false);
                            if (building > 0) pendingFill.Add(comp); else { AutoFill(comp, depth + 1); Wake(comp); }
                            value = comp;
                        }
                    }
                    if (value != null) f.SetValue(c, value);
                }
            }
            finally { filling.Remove(c); }
        }
        static bool IsEngineLike(Type t) => t.Assembly.GetName().Name is "Plugins" or "DOTween";
        static Transform Child(Component c, string name) => c.transform.Find(name) ?? NewPlaceholder(name, c.transform);

        // ---- resources ----
        internal static Object LoadResource(string path, Type type)
        {
            if (resources.TryGetValue(path, out var asset) && (type == null || type.IsInstanceOfType(asset))) return asset;
            if (prefabBuilders.TryGetValue(path, out var builder) && (type == null || type == typeof(GameObject) || type == typeof(Object)))
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false) { placeholder = true };
                BeginBuild();
                try { builder(go); } catch (Exception e) { ReportException(e); }
                finally { building--; foreach (var c in pendingFill.ToList()) { pendingFill.Remove(c); if (c.gameObject.placeholder) AutoFill(c, 0); } }
                return resources[path] = go;
            }
            var text = TextAsset.FromEmbedded(path);
            if (text != null && (type == null || type == typeof(TextAsset) || type == typeof(Object))) return resources[path] = text;
            if (type == typeof(TextAsset) || type == typeof(AudioClip)) return null;
            if (type == typeof(Sprite)) return Sprite.Blank();
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Blank();
            if (type != null && type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type)) return null;
            var ph = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false) { placeholder = true };
            resources[path] = ph;
            if (type != null && typeof(Component).IsAssignableFrom(type)) return ph.GetComponent(type);
            return ph;
        }
    }
}
