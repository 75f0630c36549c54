// Stand-in for Unity's Instantiate: deep-clones a GameObject hierarchy, copies serialized fields and remaps
// references that point inside the original hierarchy to their clones; then the clones wake as Unity wakes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineHost.BeginBuild();
            GameObject copy;
            try
            {
                copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Value is Component c && !(c is Transform)) CopyFields(pair.Key, c, map);
                foreach (var pair in map.ToArray())
                    if (pair.Value is Transform t) CopyFields(pair.Key, t, map);
                if (parent != null) { copy.transform.parent_ = parent; parent.children.Add(copy.transform); }
                else { copy.scene = SceneManagement.SceneManager.GetActiveScene(); EngineHost.AddRoot(copy); }
            }
            finally { EngineHost.EndBuild(); }
            return original is Component oc ? (Object)map[oc] : copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { placeholder = src.placeholder, tag = src.tag, layer = src.layer };
            go.activeSelf_ = src.activeSelf_;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Skip(1))
                if (!c.destroyed) map[c] = EngineHost.AddComponent(go, c.GetType(), true);
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parent_ = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Assembly engine = typeof(Object).Assembly;
        static bool EngineType(Type t) => t.Assembly == engine || t.Assembly.GetName().Name is "Plugins" or "DOTween";

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var type = t; type != null && type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (EngineType(type) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                var v = f.GetValue(src);
                if (v is UnityEventBase) v = Activator.CreateInstance(f.FieldType);
                f.SetValue(dst, Remap(v, map));
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Array a && !(a.GetType().GetElementType().IsValueType))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is Array va) return va.Clone();
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) copy.Add(Remap(x, map));
                return copy;
            }
            return v;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (var f in Fields(original.GetType())) f.SetValue(copy, Remap(f.GetValue(original), new Dictionary<object, object>()));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
