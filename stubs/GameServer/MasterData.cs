// Stand-in for the game server's master tables: reads data/master/mst_* (JSON arrays of rows) (own code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class MasterData
	{
		private readonly string dir;
		private readonly Dictionary<string, List<JsonObject>> tables = new Dictionary<string, List<JsonObject>>();

		public MasterData(string dir) { this.dir = dir; }

		public List<JsonObject> Rows(string table)
		{
			List<JsonObject> rows;
			if (tables.TryGetValue(table, out rows)) return rows;
			rows = new List<JsonObject>();
			string file = Path.Combine(dir, table);
			if (File.Exists(file))
			{
				var arr = JsonNode.Parse(File.ReadAllText(file)) as JsonArray;
				if (arr != null) rows.AddRange(arr.OfType<JsonObject>());
			}
			tables[table] = rows;
			return rows;
		}

		// The row whose <table>_id (e.g. mst_card_id) equals id, or null.
		public JsonObject Row(string table, ulong id)
		{
			string key = table + "_id";
			return Rows(table).FirstOrDefault(r => JsonRead.U64(r, key) == id);
		}
	}

	// Reading numbers that may arrive as numbers or as strings.
	public static class JsonRead
	{
		public static ulong U64(JsonObject o, string key)
		{
			JsonNode n;
			if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return 0;
			var v = n.AsValue();
			ulong u; long l; double d; string s; int i; uint ui;
			if (v.TryGetValue(out u)) return u;
			if (v.TryGetValue(out l)) return (ulong)l;
			// A value built in code (not parsed) answers only to its own type.
			if (v.TryGetValue(out i)) return (ulong)i;
			if (v.TryGetValue(out ui)) return ui;
			if (v.TryGetValue(out d)) return (ulong)d;
			if (v.TryGetValue(out s) && ulong.TryParse(s, out u)) return u;
			return 0;
		}

		public static uint U32(JsonObject o, string key) { return (uint)U64(o, key); }

		public static string Str(JsonObject o, string key)
		{
			JsonNode n;
			if (o == null || !o.TryGetPropertyValue(key, out n) || n == null) return "";
			string s;
			return n.AsValue().TryGetValue(out s) ? s : n.ToJsonString();
		}
	}
}
