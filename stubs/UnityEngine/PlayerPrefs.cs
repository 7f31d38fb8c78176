// Stand-in for the Unity engine (PlayerPrefs): kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> g_values;
		static string g_file;

		static Dictionary<string, string> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (g_values != null && file == g_file)
			{
				return g_values;
			}
			g_file = file;
			g_values = new Dictionary<string, string>();
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0)
					{
						g_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				}
			}
			return g_values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; ++i)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float f;
			// A SetString value that parses as a number is returned; Unity gives the default for
			// that key.
			if (Values().TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return f;
			}
			return defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values()[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static string GetString(string key)
		{
			string v;
			return Values().TryGetValue(key, out v) ? v : "";
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value ?? "";
		}

		/// <summary>
		/// Values reach the file only through Save; Unity also writes them when the application
		/// quits.
		/// </summary>
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values())
			{
				lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
			}
			File.WriteAllLines(g_file, lines);
		}

		internal static void Reset()
		{
			g_values = null;
		}
	}
}
