// Stand-in for the Boomlagoon JSON library: JSONObject, JSONArray and JSONValue with the members the
// game calls. Parsing hands on to System.Text.Json. JSONValueType is the library's own enum, kept in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON {
    public class JSONValue {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type) { Type = type; }
        public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
        public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
        public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }
        public JSONValue(JSONObject obj) { Type = JSONValueType.Object; Obj = obj; }
        public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }

        internal static JSONValue From(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.String: return new JSONValue(e.GetString());
                case JsonValueKind.Number: return new JSONValue(e.GetDouble());
                case JsonValueKind.True: return new JSONValue(true);
                case JsonValueKind.False: return new JSONValue(false);
                case JsonValueKind.Object: return new JSONValue(JSONObject.From(e));
                case JsonValueKind.Array: return new JSONValue(JSONArray.From(e));
                default: return new JSONValue(JSONValueType.Null);
            }
        }
    }

    public class JSONArray : IEnumerable<JSONValue> {
        private readonly List<JSONValue> m_values = new List<JSONValue>();

        public int Length { get { return m_values.Count; } }
        public JSONValue this[int index] { get { return m_values[index]; } }
        public void Add(JSONValue value) { m_values.Add(value); }

        internal static JSONArray From(JsonElement e) {
            JSONArray array = new JSONArray();
            foreach (JsonElement item in e.EnumerateArray()) array.Add(JSONValue.From(item));
            return array;
        }

        public IEnumerator<JSONValue> GetEnumerator() { return m_values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>> {
        private readonly Dictionary<string, JSONValue> m_values = new Dictionary<string, JSONValue>();

        public void Add(string key, JSONValue value) { m_values[key] = value; }
        public bool ContainsKey(string key) { return m_values.ContainsKey(key); }

        /// <summary>Null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string text) {
            try {
                using (JsonDocument doc = JsonDocument.Parse(text)) {
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? From(doc.RootElement) : null;
                }
            } catch (JsonException) {
                return null;
            }
        }

        internal static JSONObject From(JsonElement e) {
            JSONObject obj = new JSONObject();
            foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, JSONValue.From(p.Value));
            return obj;
        }

        private JSONValue Get(string key, JSONValueType type) {
            JSONValue value;
            return m_values.TryGetValue(key, out value) && value.Type == type ? value : null;
        }

        // A missing key or a value of another type gives null for strings, objects and arrays,
        // false for booleans, and throws for numbers, which callers catch to use their defaults.
        public string GetString(string key) { JSONValue v = Get(key, JSONValueType.String); return v == null ? null : v.Str; }
        public JSONObject GetObject(string key) { JSONValue v = Get(key, JSONValueType.Object); return v == null ? null : v.Obj; }
        public JSONArray GetArray(string key) { JSONValue v = Get(key, JSONValueType.Array); return v == null ? null : v.Array; }
        public bool GetBoolean(string key) { JSONValue v = Get(key, JSONValueType.Boolean); return v != null && v.Boolean; }

        public double GetNumber(string key) {
            JSONValue v = Get(key, JSONValueType.Number);
            if (v == null) throw new KeyNotFoundException("No number under '" + key + "'");
            return v.Number;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return m_values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
