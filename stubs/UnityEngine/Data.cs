// Stand-in for Unity's engine (UnityEngine) PlayerPrefs and JsonUtility: plain C#, over System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = "playerprefs.json";
        static Dictionary<string, object> prefs;

        // Host API: the JSON file Save writes and the first access reads; setting it drops the values in memory.
        public static string Path
        {
            get => path;
            set { path = value; prefs = null; }
        }

        static Dictionary<string, object> P => prefs ??= !File.Exists(path) ? new Dictionary<string, object>()
            : JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)).ToDictionary(p => p.Key,
                p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                    : p.Value.TryGetInt32(out var i) ? i : (object)p.Value.GetSingle());

        public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => P.TryGetValue(key, out var v) && (v is float || v is int) ? System.Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => P[key] = value;
        public static void SetFloat(string key, float value) => P[key] = value;
        public static void SetString(string key, string value) => P[key] = value;
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteAll() => P.Clear();
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(P));
    }

    // Unity's rules: public and [SerializeField] fields only, no properties, enums as numbers.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
        };

        static void Fields(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            ti.Properties.Clear();
            foreach (var f in Object.SerFields(ti.Type))
            {
                var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                ti.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        /// <summary>
        /// Unlike Unity, which rejects types derived from UnityEngine.Object here, this tries to
        /// build an instance of any type.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static void FromJsonOverwrite(string json, object obj)
        {
            var fields = Object.SerFields(obj.GetType()).ToList();
            foreach (var p in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                var f = fields.FirstOrDefault(f => f.Name == p.Name);
                f?.SetValue(obj, p.Value.Deserialize(f.FieldType, options));
            }
        }
    }
}
