// Stand-in for SimpleJSON (the JSON parser UnityFacebook reads the Graph API's answers with), over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>A parsed JSON value: an object, an array, or a plain value (string, number, boolean, null).</summary>
    public class JSONNode
    {
        private readonly JsonElement _element;

        internal JSONNode(JsonElement element) { _element = element; }

        /// <summary>The member of an object by name; null when this is no object or has no such member.</summary>
        public JSONNode this[string key]
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Object && _element.TryGetProperty(key, out JsonElement e))
                    return new JSONNode(e);
                return null;
            }
        }

        /// <summary>The item of an array by index; null when this is no array or the index is outside it.</summary>
        public JSONNode this[int index]
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Array && index >= 0 && index < _element.GetArrayLength())
                    return new JSONNode(_element[index]);
                return null;
            }
        }

        /// <summary>Items of an array or members of an object; 0 for a plain value.</summary>
        public int Count
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Array) return _element.GetArrayLength();
                if (_element.ValueKind == JsonValueKind.Object)
                {
                    int n = 0;
                    foreach (JsonProperty p in _element.EnumerateObject()) n++;
                    return n;
                }
                return 0;
            }
        }

        /// <summary>The value as text: a string as it is, a number or boolean as written, null as "null"; objects and arrays as JSON.</summary>
        public string Value
        {
            get
            {
                switch (_element.ValueKind)
                {
                    case JsonValueKind.String: return _element.GetString();
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    case JsonValueKind.Null:
                    case JsonValueKind.Undefined: return "null";
                    default: return _element.GetRawText();
                }
            }
        }

        public int AsInt
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.Number)
                    return _element.TryGetInt32(out int i) ? i : (int)_element.GetDouble();
                int.TryParse(Value, out int v);
                return v;
            }
        }

        public bool AsBool
        {
            get
            {
                if (_element.ValueKind == JsonValueKind.True) return true;
                if (_element.ValueKind == JsonValueKind.False) return false;
                bool.TryParse(Value, out bool b);
                return b;
            }
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

        public override string ToString() { return _element.GetRawText(); }
    }

    public static class JSON
    {
        /// <summary>The root of a JSON text; null for empty text. Malformed text throws JsonException.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            using (JsonDocument doc = JsonDocument.Parse(text))
                return new JSONNode(doc.RootElement.Clone());
        }
    }
}
