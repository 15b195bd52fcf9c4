// Stand-in for NiceJson's JsonNode and JsonArray (the NiceJson library): a parsed JSON value, read by key or index, over System.Text.Json.
using System.Text.Json;

namespace NiceJson
{
    public class JsonNode
    {
        private readonly System.Text.Json.Nodes.JsonNode _node;

        internal JsonNode(System.Text.Json.Nodes.JsonNode node)
        {
            _node = node;
        }

        /// <summary>Parses a JSON text; malformed text throws.</summary>
        public static JsonNode ParseJsonString(string json)
        {
            return Wrap(System.Text.Json.Nodes.JsonNode.Parse(json));
        }

        /// <summary>The value under the key of an object; null when this is not an object or has no such key.</summary>
        public JsonNode this[string key]
        {
            get
            {
                var obj = _node as System.Text.Json.Nodes.JsonObject;
                System.Text.Json.Nodes.JsonNode value;
                if (obj == null || key == null || !obj.TryGetPropertyValue(key, out value))
                    return null;
                return Wrap(value);
            }
        }

        public int GetInt(string key, int defaultValue)
        {
            var value = Value(key);
            int result;
            if (value == null || value.GetValueKind() != JsonValueKind.Number || !value.TryGetValue(out result))
                return defaultValue;
            return result;
        }

        public string GetString(string key, string defaultValue)
        {
            var value = Value(key);
            if (value == null || value.GetValueKind() != JsonValueKind.String)
                return defaultValue;
            return value.GetValue<string>();
        }

        /// <summary>The array under the key; null when there is none.</summary>
        public JsonArray GetArray(string key)
        {
            return this[key] as JsonArray;
        }

        /// <summary>The text of a string value (a number or a boolean as its JSON text); null for null or a missing node.</summary>
        public static explicit operator string(JsonNode node)
        {
            if (node == null || node._node == null)
                return null;
            var value = node._node as System.Text.Json.Nodes.JsonValue;
            if (value == null)
                return node._node.ToJsonString();
            if (value.GetValueKind() == JsonValueKind.String)
                return value.GetValue<string>();
            return value.ToJsonString();
        }

        public override string ToString()
        {
            return _node == null ? "null" : _node.ToJsonString();
        }

        internal static JsonNode Wrap(System.Text.Json.Nodes.JsonNode node)
        {
            var array = node as System.Text.Json.Nodes.JsonArray;
            if (array != null)
                return new JsonArray(array);
            return new JsonNode(node);
        }

        private System.Text.Json.Nodes.JsonValue Value(string key)
        {
            var obj = _node as System.Text.Json.Nodes.JsonObject;
            System.Text.Json.Nodes.JsonNode value;
            if (obj == null || key == null || !obj.TryGetPropertyValue(key, out value))
                return null;
            return value as System.Text.Json.Nodes.JsonValue;
        }
    }

    public class JsonArray : JsonNode
    {
        private readonly System.Text.Json.Nodes.JsonArray _array;

        internal JsonArray(System.Text.Json.Nodes.JsonArray array) : base(array)
        {
            _array = array;
        }

        public int Count
        {
            get { return _array.Count; }
        }

        public JsonNode this[int index]
        {
            get { return Wrap(_array[index]); }
        }
    }
}
