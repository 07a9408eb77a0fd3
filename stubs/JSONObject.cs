// Stand-in for the JSONObject asset (a JSON reader for the engine's scripts): only what the game
// calls. Parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject {
	readonly JsonElement element;

	/// <summary>An array's elements, or an object's field values.</summary>
	public List<JSONObject> list;

	public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement) { }
	public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict) : this(json) { }

	JSONObject(JsonElement e) {
		element = e;
		list = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => new JSONObject(x)).ToList()
			: e.ValueKind == JsonValueKind.Object ? e.EnumerateObject().Select(p => new JSONObject(p.Value)).ToList()
			: new List<JSONObject>();
	}

	public JSONObject GetField(string name) =>
		element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out JsonElement v) ? new JSONObject(v) : null;

	public bool b => element.ValueKind == JsonValueKind.True;
	public string str => element.ValueKind == JsonValueKind.String ? element.GetString() : null;
	public long i => element.ValueKind == JsonValueKind.Number ? (long)element.GetDouble() : 0;

	/// <summary>The element's JSON text.</summary>
	public override string ToString() => element.GetRawText();
}
