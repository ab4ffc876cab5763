// Stand-in for the Unity engine's PlayerPrefs: kept in memory, saved to playerprefs.txt in the data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> prefs;
		static bool dirty;

		static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.txt"); } }

		// One line a key: kind (i, f, s), key and value, tab-separated and escaped.
		static Dictionary<string, object> Data {
			get {
				if (prefs != null) return prefs;
				// Read first: the first use of Engine.DataPath sets it, which unloads the prefs.
				string path = FilePath;
				prefs = new Dictionary<string, object>();
				if (File.Exists(path)) {
					foreach (var line in File.ReadAllLines(path, Encoding.UTF8)) {
						var f = line.Split('\t');
						if (f.Length != 3) continue;
						string key = Unescape(f[1]), value = Unescape(f[2]);
						if (f[0] == "i") prefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
						else if (f[0] == "f") prefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
						else prefs[key] = value;
					}
				}
				return prefs;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) {
					b.Append(s[i]);
					continue;
				}
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		/// <summary>
		/// Any thread may read and write here under the lock, while Unity allows PlayerPrefs calls
		/// only from the main thread.
		/// </summary>
		static T Get<T>(string key, T defaultValue)
		{
			lock (gate) {
				object v;
				return Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}
		static void Set(string key, object value)
		{
			lock (gate) {
				Data[key] = value;
				dirty = true;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static bool HasKey(string key) { lock (gate) return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) dirty |= Data.Remove(key); }
		public static void DeleteAll()
		{
			lock (gate) {
				Data.Clear();
				dirty = true;
			}
		}

		public static void Save()
		{
			lock (gate) {
				var b = new StringBuilder();
				foreach (var kv in Data) {
					string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
					string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
					b.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
				}
				var tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, b.ToString(), new UTF8Encoding(false));
				File.Move(tmp, FilePath, true);
				dirty = false;
			}
		}
		internal static void SaveIfDirty()
		{
			lock (gate) if (dirty) Save();
		}
		// Saved if changed, then read again from the file on next use.
		internal static void Unload()
		{
			lock (gate) {
				if (prefs != null && dirty) Save();
				prefs = null;
				dirty = false;
			}
		}
	}
}
