// Stand-in for PreviewLabs' PlayerPrefs replacement: values are kept in memory; Flush writes them
// all to a text file under Application.persistentDataPath, and the first access after start
// reads that file back. One line per key: a type letter (i, l, f, s, b), the key and the value,
// separated by tabs, with backslash, tab, CR and LF escaped. A missing key (or one stored as
// another type) gives the default: 0, false, or null for a string without a default.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	/// <summary>
	/// The static values dictionary is loaded once, on the first Get, Set or Flush through Values,
	/// and Reset clears it so the next access reloads the file. Flush rewrites the whole file from
	/// that dictionary. A string set to null is kept in memory but skipped by Flush, so after a
	/// reload it is missing. GetInt reads a stored long by a plain cast, which wraps values outside
	/// the int range.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, FileName); }
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v = Get(key);
			if (v is int) return (int)v;
			if (v is long) return (int)(long)v;
			return defaultValue;
		}

		public static long GetLong(string key) { return GetLong(key, 0L); }
		public static long GetLong(string key, long defaultValue)
		{
			object v = Get(key);
			if (v is long) return (long)v;
			if (v is int) return (int)v;
			return defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v = Get(key);
			if (v is float) return (float)v;
			if (v is int) return (int)v;
			if (v is long) return (long)v;
			return defaultValue;
		}

		public static string GetString(string key) { return GetString(key, null); }
		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key) as string;
			return v != null ? v : defaultValue;
		}

		public static bool GetBool(string key) { return GetBool(key, false); }
		public static bool GetBool(string key, bool defaultValue)
		{
			object v = Get(key);
			if (v is bool) return (bool)v;
			return defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetLong(string key, long value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetBool(string key, bool value) { Set(key, value); }

		public static void Flush()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				if (pair.Value == null) continue;
				sb.Append(TypeLetter(pair.Value)).Append('\t')
					.Append(Escape(pair.Key)).Append('\t')
					.Append(Escape(Format(pair.Value))).Append('\n');
			}
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString());
		}

		// Host hook: drops the in-memory values so the next access reads the file again (as a restart would).
		public static void Reset()
		{
			values = null;
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = Load();
				}
				return values;
			}
		}

		static object Get(string key)
		{
			object v;
			Values.TryGetValue(key, out v);
			return v;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
		}

		static Dictionary<string, object> Load()
		{
			Dictionary<string, object> loaded = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path)) return loaded;
			foreach (string line in File.ReadAllText(path).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				object v = Parse(parts[0], Unescape(parts[2]));
				if (v != null)
				{
					loaded[Unescape(parts[1])] = v;
				}
			}
			return loaded;
		}

		static string TypeLetter(object v)
		{
			if (v is int) return "i";
			if (v is long) return "l";
			if (v is float) return "f";
			if (v is bool) return "b";
			return "s";
		}

		static string Format(object v)
		{
			if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
			if (v is bool) return (bool)v ? "1" : "0";
			return System.Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		static object Parse(string type, string text)
		{
			switch (type)
			{
			case "i": return int.Parse(text, CultureInfo.InvariantCulture);
			case "l": return long.Parse(text, CultureInfo.InvariantCulture);
			case "f": return float.Parse(text, CultureInfo.InvariantCulture);
			case "b": return text == "1";
			case "s": return text;
			default: return null;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0) return s;
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					i++;
					switch (s[i])
					{
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'n': sb.Append('\n'); break;
					default: sb.Append(s[i]); break;
					}
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
