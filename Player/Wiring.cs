// The editor's persistent listeners of a scene or prefab: serialized arrays, so Instantiate remaps them to the clone.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Player
{
    public class Wiring : MonoBehaviour
    {
        public Component[] sources = new Component[0], targets = new Component[0];
        public string[] events = new string[0], methods = new string[0];

        /// <summary>Wires source's event field to target's public method; the method gets the source if it takes one, else the event's argument.</summary>
        public static void Add(Component source, string evt, Component target, string method)
        {
            var root = source.transform.root.gameObject;
            var w = root.GetComponents<Wiring>().FirstOrDefault() ?? root.AddComponent<Wiring>();
            w.sources = w.sources.Append(source).ToArray();
            w.targets = w.targets.Append(target).ToArray();
            w.events = w.events.Append(evt).ToArray();
            w.methods = w.methods.Append(method).ToArray();
        }

        void Awake()
        {
            for (int i = 0; i < sources.Length; i++)
            {
                Component source = sources[i], target = targets[i];
                var m = target.GetType().GetMethods().First(x => x.Name == methods[i] && x.GetParameters().Length <= 1);
                var ps = m.GetParameters();
                Action<object> call = arg => m.Invoke(target, ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsInstanceOfType(source) ? source : arg });
                var ev = source.GetType().GetField(events[i]).GetValue(source);
                var add = ev.GetType().GetMethod("AddListener");
                var type = add.GetParameters()[0].ParameterType;
                add.Invoke(ev, new object[] { type.IsGenericType
                    ? typeof(Wiring).GetMethod(nameof(One), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new object[] { call })
                    : new UnityAction(() => call(null)) });
            }
        }

        static UnityAction<T> One<T>(Action<object> call) => x => call(x);
    }
}
