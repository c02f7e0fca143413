// Stand-in for SimpleJSON's JSONNode: the members ConfigLoader reads, with the parsing handed to
// System.Text.Json. As in SimpleJSON, a missing key or index reads as 0 or false.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement? value;

        JSONNode(JsonElement? value) { this.value = value; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement.Clone());

        public JSONNode this[string aKey] =>
            new JSONNode(value?.ValueKind == JsonValueKind.Object && value.Value.TryGetProperty(aKey, out JsonElement v) ? v : null);

        public JSONNode this[int aIndex] =>
            new JSONNode(value?.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < value.Value.GetArrayLength() ? value.Value[aIndex] : null);

        public float AsFloat =>
            value?.ValueKind == JsonValueKind.Number ? value.Value.GetSingle()
            : value?.ValueKind == JsonValueKind.String && float.TryParse(value.Value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f
            : 0;

        public int AsInt => (int)AsFloat;

        public bool AsBool =>
            value?.ValueKind == JsonValueKind.True
            || value?.ValueKind == JsonValueKind.String && bool.TryParse(value.Value.GetString(), out bool b) && b;
    }
}
