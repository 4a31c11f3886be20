// Plain stand-in for the SimpleJSON library: parse a JSON text and read values by key; parsing is done by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string text) {
			using (JsonDocument doc = JsonDocument.Parse(text)) return new JSONNode(doc.RootElement.Clone(), true);
		}
	}

	public class JSONNode {
		private readonly JsonElement elem;
		private readonly bool exists;

		internal JSONNode(JsonElement elem, bool exists) {
			this.elem = elem;
			this.exists = exists;
		}

		// A missing key gives an empty node whose Value is "".
		public JSONNode this[string key] {
			get {
				JsonElement child;
				if (exists && elem.ValueKind == JsonValueKind.Object && elem.TryGetProperty(key, out child)) return new JSONNode(child, true);
				return new JSONNode(default(JsonElement), false);
			}
		}

		public string Value {
			get {
				if (!exists) return string.Empty;
				return elem.ValueKind == JsonValueKind.String ? elem.GetString() : elem.GetRawText();
			}
		}
	}
}
