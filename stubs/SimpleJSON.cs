// Stand-in for SimpleJSON: JSON.Parse and JSONNode's indexers, Count and implicit int and string, handing the parsing on to System.Text.Json.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(doc.RootElement.Clone());
            }
        }
    }

    /// <summary>A missing key or index gives an empty node: Count 0, int 0, string null.</summary>
    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out value) ? new JSONNode(value) : new JSONNode(default(JsonElement));
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                bool inside = element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength();
                return new JSONNode(inside ? element[aIndex] : default(JsonElement));
            }
        }

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                return element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;
            }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    // A number comes back as written in the text, so 1.50 stays 1.50, whereas
                    // SimpleJSON stores a double and gives its formatted value, 1.5.
                    case JsonValueKind.False: return element.GetRawText();
                    default: return null;
                }
            }
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static implicit operator int(JSONNode d)
        {
            double v;
            return d != null && double.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
        }
    }
}
