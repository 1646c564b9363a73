// Stand-in for SimpleJSON as the UTNotifications package ships it (UTNotifications.JSON / JSONNode),
// handed on to Newtonsoft.Json. A missing key or a text that is not JSON gives an empty node.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UTNotifications {
    public class JSONNode {
        readonly JToken _token;
        JSONNode(JToken token) { _token = token; }

        public static JSONNode Parse(string json) {
            try { return new JSONNode(JToken.Parse(json)); }
            catch (JsonException) { return new JSONNode(null); }
        }

        public JSONNode this[string key] => new JSONNode((_token as JObject)?[key]);
        public JSONNode this[int index] => new JSONNode(_token is JArray a && index < a.Count ? a[index] : null);
        public int Count => _token is JContainer c ? c.Count : 0;
        string Value => _token == null ? string.Empty : _token.Type == JTokenType.Null ? "null" : _token is JValue v ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : _token.ToString(Formatting.None);
        public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (int)AsFloat;
        public float AsFloat => float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;

        public static explicit operator string(JSONNode node) => node.Value;
        public override string ToString() => _token == null ? string.Empty : _token.ToString(Formatting.None);
    }

    public static class JSON {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }
}
