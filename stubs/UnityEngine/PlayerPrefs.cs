// Stand-in for Unity's PlayerPrefs: one file, PlayerPrefs.txt under Application.persistentDataPath,
// a line per key "type<TAB>key<TAB>value" with \ tab CR LF escaped; written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> cache;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> Values
		{
			get
			{
				if (cache != null) return cache;
				cache = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return cache;
				foreach (var line in File.ReadAllLines(FilePath))
				{
					var p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Unescape(p[1]), v = Unescape(p[2]);
					if (p[0] == "i") cache[key] = int.Parse(v, CultureInfo.InvariantCulture);
					else if (p[0] == "f") cache[key] = float.Parse(v, CultureInfo.InvariantCulture);
					else cache[key] = v;
				}
				return cache;
			}
		}

		internal static void DropCache() => cache = null;

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }

		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void Save()
		{
			var text = new StringBuilder();
			foreach (var e in Values)
			{
				string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
				string v = e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : string.Format(CultureInfo.InvariantCulture, "{0}", e.Value);
				text.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			// Unity keeps PlayerPrefs in a platform store, such as the registry on Windows or a
			// plist on macOS, rather than in this text file.
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, text.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c; }
				b.Append(c);
			}
			return b.ToString();
		}
	}
}
