// Stand-in for the SimpleJSON library (JSON.Parse, JSONNode, JSONArray); parsing is handed to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected readonly JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        // A missing key gives an empty node whose Value is "", as SimpleJSON does.
        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                {
                    return Wrap(child);
                }
                return new JSONNode(default(JsonElement));
            }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null:
                        return "";
                    default:
                        return element.GetRawText();
                }
            }
        }

        internal static JSONNode Wrap(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }

        public int Count
        {
            get { return element.GetArrayLength(); }
        }

        // An index out of range gives an empty node, as a missing key does.
        public JSONNode this[int index]
        {
            get { return index >= 0 && index < Count ? Wrap(element[index]) : new JSONNode(default(JsonElement)); }
        }
    }

    public static class JSON
    {
        // Text that is not JSON gives an empty node (every key reads ""), with a warning.
        public static JSONNode Parse(string json)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return JSONNode.Wrap(doc.RootElement.Clone());
                }
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.LogWarning("JSON Parse: " + e.Message);
                return new JSONNode(default(JsonElement));
            }
        }
    }
}
