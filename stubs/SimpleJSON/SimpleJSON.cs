/*
 * Stand-in for the SimpleJSON library: a tree of JSON nodes (objects, arrays, values). Indexing a
 * missing key or position gives an empty node that equals null and reads as empty; assigning to
 * it creates the path, so node["results"][i]["price"].AsInt = 5 builds the object, the array and
 * the entry. Parse reads JSON text; SaveToFile, LoadFromFile and LoadFromStream write and read JSON
 * text; ToString gives a node's JSON text, a string value in quotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string key]
		{
			get { return new JSONLazy(this, key, -1); }
			set { }
		}

		public virtual JSONNode this[int index]
		{
			get { return new JSONLazy(this, null, index); }
			set { }
		}

		public virtual int Count { get { return 0; } }

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual IEnumerable<JSONNode> Children { get { return Enumerable.Empty<JSONNode>(); } }

		/// <summary>
		/// Yields the child nodes for an object as well, unlike SimpleJSON, whose JSONClass
		/// enumerates key-value pairs.
		/// </summary>
		public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

		public virtual void Add(string key, JSONNode item) { }

		public void Add(JSONNode item) { Add(null, item); }

		public int AsInt
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, inv, out d) ? (int)d : 0;
			}
			set { Assign(new JSONData(value.ToString(inv), true)); }
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, inv, out f) ? f : 0f;
			}
			set { Assign(new JSONData(value.ToString("R", inv), true)); }
		}

		public bool AsBool
		{
			get
			{
				bool b;
				// Text that is neither true nor false reads as true unless it is empty or "0";
				// SimpleJSON reads "0" as true as well.
				return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value) && Value != "0";
			}
			set { Assign(new JSONData(value ? "true" : "false", true)); }
		}

		/// <summary>Puts a value where this node stands; a value node takes it in place.</summary>
		internal virtual void Assign(JSONData value) { Value = value.Value; }

		internal virtual void Write(StringBuilder sb) { }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s, false); }

		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a is JSONLazy;
			bool bNull = b == null || b is JSONLazy;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void Quote(StringBuilder sb, string s) { sb.Append(JsonSerializer.Serialize(s)); }

		public static JSONNode Parse(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
					return c;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) a.Add(From(item));
					return a;
				case JsonValueKind.String: return new JSONData(e.GetString(), false);
				case JsonValueKind.Null: return new JSONData("null", true);
				default: return new JSONData(e.GetRawText(), true);
			}
		}

		/// <summary>
		/// Writes the node's JSON text, unlike SimpleJSON, whose SaveToFile writes its own binary
		/// form for LoadFromFile and LoadFromStream to read back.
		/// </summary>
		public void SaveToFile(string path)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, ToString());
		}

		/// <summary>The tree in the file; null when the file does not hold JSON.</summary>
		public static JSONNode LoadFromFile(string path)
		{
			try { return Parse(File.ReadAllText(path)); }
			catch (JsonException) { return null; }
		}

		public static JSONNode LoadFromStream(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream))
			{
				try { return Parse(reader.ReadToEnd()); }
				catch (JsonException) { return null; }
			}
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string json) { return JSONNode.Parse(json); }
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			get
			{
				int i = items.FindIndex(p => p.Key == key);
				return i >= 0 ? items[i].Value : new JSONLazy(this, key, -1);
			}
			set
			{
				int i = items.FindIndex(p => p.Key == key);
				if (i >= 0) items[i] = new KeyValuePair<string, JSONNode>(key, value);
				else items.Add(new KeyValuePair<string, JSONNode>(key, value));
			}
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index].Value : new JSONLazy(this, null, index); }
			set
			{
				if (index >= 0 && index < items.Count) items[index] = new KeyValuePair<string, JSONNode>(items[index].Key, value);
				else Add(null, value);
			}
		}

		public override int Count { get { return items.Count; } }

		public override IEnumerable<JSONNode> Children { get { return items.Select(p => p.Value).ToList(); } }

		public IEnumerable<string> Keys { get { return items.Select(p => p.Key).ToList(); } }

		public override void Add(string key, JSONNode item)
		{
			if (key != null) this[key] = item;
			else items.Add(new KeyValuePair<string, JSONNode>(Guid.NewGuid().ToString(), item));
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, items[i].Key);
				sb.Append(':');
				items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazy(this, null, index); }
			set
			{
				if (index >= 0 && index < items.Count) items[index] = value;
				else items.Add(value);
			}
		}

		public override JSONNode this[string key]
		{
			get { return new JSONLazy(this, key, -1); }
			set { items.Add(value); }
		}

		public override int Count { get { return items.Count; } }

		public override IEnumerable<JSONNode> Children { get { return items.ToList(); } }

		public override void Add(string key, JSONNode item) { items.Add(item); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				items[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONData : JSONNode
	{
		string value;
		bool bare;

		/// <summary>A value; a bare one is written without quotes (numbers, booleans, null).</summary>
		public JSONData(string value, bool bare)
		{
			this.value = value;
			this.bare = bare;
		}

		public JSONData(string value) : this(value, false) { }

		public override string Value
		{
			get { return bare && value == "null" ? "" : value; }
			set
			{
				this.value = value;
				bare = false;
			}
		}

		internal override void Assign(JSONData v)
		{
			value = v.value;
			bare = v.bare;
		}

		internal override void Write(StringBuilder sb)
		{
			if (bare) sb.Append(value);
			else Quote(sb, value);
		}
	}

	/// <summary>A node that is not there yet; it comes into being in its parent when given a value or a child.</summary>
	class JSONLazy : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;
		readonly int index;
		JSONNode became;

		public JSONLazy(JSONNode parent, string key, int index)
		{
			this.parent = parent;
			this.key = key;
			this.index = index;
		}

		JSONNode Become(JSONNode node)
		{
			became = node;
			if (key != null) parent[key] = node;
			else parent[index] = node;
			return node;
		}

		public override JSONNode this[string k]
		{
			get { return became != null ? became[k] : new JSONLazy(this, k, -1); }
			set { (became ?? Become(new JSONClass()))[k] = value; }
		}

		public override JSONNode this[int i]
		{
			get { return became != null ? became[i] : new JSONLazy(this, null, i); }
			set { (became ?? Become(new JSONArray()))[i] = value; }
		}

		public override int Count { get { return became == null ? 0 : became.Count; } }

		public override string Value
		{
			get { return became == null ? "" : became.Value; }
			set { Become(new JSONData(value, false)); }
		}

		internal override void Assign(JSONData v) { Become(v); }

		internal override void Write(StringBuilder sb)
		{
			if (became == null) sb.Append("null");
			else became.Write(sb);
		}

		public override string ToString() { return became == null ? "" : became.ToString(); }
	}
}
