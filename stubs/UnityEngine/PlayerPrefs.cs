// Stand-in for the Unity engine: PlayerPrefs, kept in a plain text file prefs.txt in Host.DataPath
// (one "key<TAB>type<TAB>value" line each, with \\, \t, \n and \r escaped), so a run's saved state can be read afterwards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;
		static bool dirty;

		static PlayerPrefs() {
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
		}

		static string FilePath(string dir) { return Path.Combine(dir, "prefs.txt"); }

		static void Ensure() {
			if (loadedFrom == null) Reload();
		}

		// Reads the file in Host.DataPath afresh (writing out what is pending for the folder read before).
		internal static void Reload() {
			Flush();
			values.Clear();
			loadedFrom = Host.DataPath;
			string file = FilePath(loadedFrom);
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[0]), value = Unescape(parts[2]);
				switch (parts[1]) {
				case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
				default: values[key] = value; break;
				}
			}
		}

		internal static void Flush() {
			if (!dirty || loadedFrom == null) return;
			dirty = false;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values) {
				string type = kv.Value is int ? "int" : "string";
				string value = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(loadedFrom);
			File.WriteAllText(FilePath(loadedFrom), sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) {
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s) {
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		static void Set(string key, object value) {
			Ensure();
			values[key] = value;
			dirty = true;
		}

		public static bool HasKey(string key) { Ensure(); return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue) {
			Ensure();
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			Ensure();
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static void DeleteKey(string key) {
			Ensure();
			if (values.Remove(key)) dirty = true;
		}
	}
}
