// Stand-in for Unity's small helpers outside the UI: JsonUtility, GUIUtility's clipboard, Bounds, AssetBundle, UnityException.
using System;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>Fills the public fields of a new T from the JSON object's members of the same name.</summary>
        public static T FromJson<T>(string json)
        {
            var obj = Activator.CreateInstance<T>();
            using var doc = JsonDocument.Parse(json);
            foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!doc.RootElement.TryGetProperty(f.Name, out var v) || v.ValueKind == JsonValueKind.Null) continue;
                f.SetValue(obj, f.FieldType == typeof(string) && v.ValueKind != JsonValueKind.String ? v.GetRawText() : v.Deserialize(f.FieldType, new JsonSerializerOptions { IncludeFields = true }));
            }
            return obj;
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;
        public bool Contains(Vector3 point) =>
            point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
    }

    public class AssetBundle : Object { }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
