// Plain stand-in for the Unity engine: saved preferences, web requests and the sign-in service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	// Kept in the file PLAYERPREFS_FILE (else playerprefs.prefs in the working folder), written by Save.
	// One line a key: type (i, f, s), key and value, tab separated, with \ \t \n \r escaped.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		static string file;

		internal static void Load() {
			file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			if (string.IsNullOrEmpty(file)) file = "playerprefs.prefs";
			values = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string v = Unescape(p[2]);
				values[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
					: p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}

		public static void Save() {
			StringBuilder s = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				s.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t')
					.Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			File.WriteAllText(file, s.ToString());
		}

		static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }
		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		/// <summary>
		/// Set calls here change only the dictionary in memory, and this class writes it to the
		/// file only in Save, whereas Unity also writes preferences to disk when the application
		/// quits.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			StringBuilder r = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				r.Append(c);
			}
			return r.ToString();
		}
	}

	// A real HTTP GET. WWW_SERVER (such as http://127.0.0.1:8080) replaces the scheme, host and port of the URL.
	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		string body, fault;

		public WWW(string url) {
			string server = Environment.GetEnvironmentVariable("WWW_SERVER");
			if (!string.IsNullOrEmpty(server)) url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
			task = Task.Run(async () => {
				try {
					using (HttpResponseMessage r = await client.GetAsync(url)) {
						body = await r.Content.ReadAsStringAsync();
						if (!r.IsSuccessStatusCode) fault = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				} catch (Exception e) {
					fault = e.Message;
				}
			});
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return isDone && body != null ? body : string.Empty; } }
		public string error { get { return isDone ? fault : null; } }
		internal void Wait() { task.Wait(); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	// The sign-in service: the local player signs in at once; reports and the achievements screen are printed.
	public static class Social {
		public static ILocalUser localUser { get; } = new LocalUser();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Host.Print("ReportProgress: " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
			if (callback != null) callback(localUser.authenticated);
		}

		public static void ShowAchievementsUI() { Host.Print("ShowAchievementsUI"); }

		class LocalUser : ILocalUser {
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback) {
				authenticated = true;
				Host.Print("Authenticate: signed in as the local player");
				if (callback != null) callback(true);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}
