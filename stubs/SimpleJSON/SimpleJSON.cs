// Stand-in for the SimpleJSON parser: not SimpleJSON, only what Torn.cs calls, handing the parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON {
    public static class JSON {

        public static JSONNode Parse(string text) {
            return new JSONNode(JsonDocument.Parse(text).RootElement);
        }
    }

    public class JSONNode {

        readonly JsonElement element;

        internal JSONNode(JsonElement element) {
            this.element = element;
        }

        public JSONNode this[string key] {
            // A missing key gives null; SimpleJSON gives a placeholder that equals null.
            get { return element.TryGetProperty(key, out JsonElement value) ? new JSONNode(value) : null; }
        }

        // the n-th value of an object, or element of an array
        public JSONNode this[int index] {
            get { return Children.ElementAt(index); }
        }

        // a string, or a number as text
        public string Value {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); }
        }

        // the values of an object, or the elements of an array
        public IEnumerable<JSONNode> Children {
            get {
                return element.ValueKind == JsonValueKind.Object
                    ? element.EnumerateObject().Select(property => new JSONNode(property.Value))
                    : element.EnumerateArray().Select(value => new JSONNode(value));
            }
        }

        public static implicit operator string(JSONNode node) {
            return node?.Value;
        }

        public override string ToString() {
            return element.GetRawText();
        }
    }
}
