// The typed commands (tree, set, click, call, wait, quit). A path is object names from a loaded scene's root.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        public static bool Quit;
        sealed class Bad : Exception { public Bad(string m) : base(m) { } }

        /// <summary>Runs one command line; returns the seconds to let the loop run before the next one.</summary>
        public static float Run(string line)
        {
            var w = Words(line);
            if (w.Count == 0) return 0;
            try
            {
                if (w[0] == "quit") Quit = true;
                else if (w[0] == "wait") return float.Parse(Arg(w, 1), CultureInfo.InvariantCulture);
                else if (w[0] == "tree") Tree(w.Count > 1 ? Find(w[1]) : null);
                else if (w[0] == "set") Set(Find(Arg(w, 1)), string.Join(" ", w.Skip(2)));
                else if (w[0] == "click") { if (!UIInput.Click(Find(Arg(w, 1)), w.Count > 3 ? new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)) : null)) throw new Bad("nothing handles a click at " + w[1]); }
                else if (w[0] == "call") Call(Find(Arg(w, 1)), Arg(w, 2), w.Skip(3).ToList());
                else throw new Bad("unknown command " + w[0]);
            }
            catch (Bad e) { Console.WriteLine("error: " + e.Message); }
            catch (FormatException e) { Console.WriteLine("error: " + e.Message); }
            catch (Exception e) { EngineHost.ReportException(e); }
            return 0;
        }

        static string Arg(List<string> w, int i) => i < w.Count ? w[i] : throw new Bad(w[0] + ": missing argument");

        /// <summary>Splits on spaces; "double quotes" keep spaces in one word.</summary>
        static List<string> Words(string line)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line.Trim())
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (ch == ' ' && !quoted) { if (any) list.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) list.Add(sb.ToString());
            return list;
        }

        static IEnumerable<UnityEngine.SceneManagement.SceneData> Scenes => SceneManager.loaded.Append(SceneManager.DontDestroyScene.data).ToArray();

        /// <summary>The object at a path: the root named first (the newest active one), then Transform.Find.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/', 2);
            var roots = Scenes.SelectMany(s => s.roots).Where(r => r && r.name == parts[0]).ToList();
            var root = roots.LastOrDefault(r => r.activeInHierarchy) ?? roots.LastOrDefault();
            var t = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
            return t != null ? t.gameObject : throw new Bad("no object " + path);
        }

        static void Tree(GameObject at)
        {
            if (at != null) { Print(at.transform, 0); return; }
            foreach (var s in Scenes.Where(s => s.roots.Count > 0))
            {
                Console.WriteLine("[" + s.name + "]");
                foreach (var r in s.roots.ToArray()) if (r.activeSelf) Print(r.transform, 0);
            }
        }

        static void Print(Transform t, int depth)
        {
            var go = t.gameObject;
            Console.WriteLine(new string(' ', depth * 2) + go.name + Show(go));
            if (go.GetComponents<Component>().Any(c => c is InputField || c is Dropdown)) return;
            foreach (var c in t.children.ToArray()) if (c.gameObject.activeSelf) Print(c, depth + 1);
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

        /// <summary>What a person sees on the object.</summary>
        static string Show(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (var c in go.GetComponents<Component>())
                switch (c)
                {
                    case Behaviour b when !b.enabled: break;
                    case InputField f: sb.Append(f.text != "" ? " [Input " + Q(f.text) + "]" : " [Input (" + Q((f.placeholder as Text)?.text) + ")]"); break;
                    case Text x when !string.IsNullOrEmpty(x.text): sb.Append(" [Text " + Q(x.text) + "]"); break;
                    case Toggle g: sb.Append(" [Toggle " + (g.isOn ? "on" : "off") + (g.interactable ? "]" : ", disabled]")); break;
                    case Slider s: sb.Append(" [Slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + "]"); break;
                    case Dropdown d: sb.Append(" [Dropdown " + Q(d.value < d.options.Count ? d.options[d.value].text : "") + "]"); break;
                    case Button n: sb.Append(n.interactable ? " [Button]" : " [Button, disabled]"); break;
                    case Image i when i.sprite != null: sb.Append($" [Image {i.sprite.rect.width}x{i.sprite.rect.height}]"); break;
                    case RawImage r when r.texture != null: sb.Append($" [RawImage {r.texture.width}x{r.texture.height}]"); break;
                    case Light l: sb.Append(FormattableString.Invariant($" [Light {l.intensity:0.##} range {l.range:0.##} {l.color}]")); break;
                    case UniWebView w: sb.Append(" [WebView " + Q(w.Url) + "]"); break;
                }
            return sb.ToString();
        }

        /// <summary>Types into an InputField (a placeholder gets one), or sets a Toggle, Slider or Dropdown.</summary>
        static void Set(GameObject go, string value)
        {
            var c = go.GetComponents<Component>();
            if (c.OfType<Toggle>().FirstOrDefault() is Toggle t) t.isOn = value is "on" or "true" or "1";
            else if (c.OfType<Slider>().FirstOrDefault() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (c.OfType<Dropdown>().FirstOrDefault() is Dropdown d) d.value = int.Parse(value);
            else if ((c.OfType<InputField>().FirstOrDefault() ?? (go.placeholder ? go.GetComponent<InputField>() : null)) is InputField f)
                f.SubmitText(value);
            else throw new Bad("nothing to set at " + go.name);
        }

        /// <summary>Calls a public method of a component on the object, with the words converted to its parameters.</summary>
        static void Call(GameObject go, string method, List<string> args)
        {
            foreach (var c in go.GetComponents<Component>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var ps = m.GetParameters();
                    if (m.Name != method || ps.Length != args.Count) continue;
                    var values = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType, go);
                    try { m.Invoke(c, values); }
                    catch (TargetInvocationException e) { EngineHost.ReportException(e); }
                    return;
                }
            throw new Bad("no method " + method + " with " + args.Count + " argument(s) at " + go.name);
        }

        static object Convert(string word, Type type, GameObject target)
        {
            if (word.StartsWith("@"))
            {
                var go = Find(word.Substring(1));
                if (type == typeof(GameObject)) return go;
                if (typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) is Component c && c) return c;
                throw new Bad("no " + type.Name + " at " + word.Substring(1));
            }
            if (type == typeof(string)) return word;
            if (type == typeof(PointerEventData))
            {
                var v = word.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).Concat(new float[4]).ToArray();
                return new PointerEventData(EventSystem.current) { position = new Vector2(v[0], v[1]), delta = new Vector2(v[2], v[3]), eligibleForClick = true, pointerPress = target, pointerEnter = target };
            }
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type == typeof(bool)) return word is "on" or "true" or "1";
            if (type.IsPrimitive) return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
            throw new Bad("cannot pass text as " + type.Name);
        }
    }
}
