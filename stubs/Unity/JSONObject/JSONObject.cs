// Stand-in for "JSONObject for Unity": the members the game calls; parsing is handed to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>();
	public List<string> keys = new List<string>();
	public string str;
	public double n;
	public bool b;

	public JSONObject() {}
	public JSONObject(Type t) { type = t; }

	public JSONObject(string s) {
		try {
			using (var doc = JsonDocument.Parse(s ?? "")) { Read(doc.RootElement); }
		} catch (JsonException) {
			type = Type.NULL;
		}
	}

	JSONObject(JsonElement e) { Read(e); }

	void Read(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			type = Type.OBJECT;
			foreach (var p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			foreach (var v in e.EnumerateArray()) { list.Add(new JSONObject(v)); }
			break;
		case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
		case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
		case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
		default: type = Type.NULL; break;
		}
	}

	public static JSONObject obj { get { return new JSONObject(Type.OBJECT); } }
	public static JSONObject arr { get { return new JSONObject(Type.ARRAY); } }

	public JSONObject this[string key] { get {
		int i = keys.IndexOf(key);
		return i < 0 ? null : list[i];
	}}

	public JSONObject this[int index] { get { return index < list.Count ? list[index] : null; } }

	public int Count { get { return list.Count; } }

	public bool HasField(string key) { return keys.Contains(key); }

	/// <summary>
	/// A null value is stored here as a JSON null field, whereas the library ignores the call and
	/// adds nothing.
	/// </summary>
	public void AddField(string key, JSONObject value) {
		// Turning a non-object into an object drops what it held here, whereas the library keeps
		// an array's elements and keys them by their indices.
		if (type != Type.OBJECT) { type = Type.OBJECT; list.Clear(); keys.Clear(); }
		keys.Add(key);
		list.Add(value ?? new JSONObject());
	}
	public void AddField(string key, string value) { AddField(key, value == null ? new JSONObject() : new JSONObject(Type.STRING) { str = value }); }
	public void AddField(string key, bool value) { AddField(key, new JSONObject(Type.BOOL) { b = value }); }
	public void AddField(string key, double value) { AddField(key, new JSONObject(Type.NUMBER) { n = value }); }

	/// <summary>
	/// A null value is added here as a null element, whereas the library ignores the call.
	/// </summary>
	public void Add(JSONObject value) {
		if (type != Type.ARRAY) { type = Type.ARRAY; list.Clear(); keys.Clear(); }
		list.Add(value);
	}

	public string print() {
		var sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb) {
		switch (type) {
		case Type.OBJECT:
			sb.Append('{');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) { sb.Append(','); }
				sb.Append(JsonSerializer.Serialize(keys[i])).Append(':');
				list[i].Print(sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) { sb.Append(','); }
				list[i].Print(sb);
			}
			sb.Append(']');
			break;
		case Type.STRING: sb.Append(JsonSerializer.Serialize(str)); break;
		case Type.NUMBER: sb.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
		case Type.BOOL: sb.Append(b ? "true" : "false"); break;
		default: sb.Append("null"); break;
		}
	}

	public override string ToString() { return print(); }

	public static implicit operator bool(JSONObject o) { return o != null; }
}
