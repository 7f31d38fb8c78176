// Stand-in for the NGUI plug-in (Localization): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// Text per key for the current language, read from a "KEY = Value" TextAsset named after the
/// language under Resources. A missing key gives the key back.
public class Localization
{
	static string g_language;
	static bool g_loadTried;
	static Localization g_loaded;
	static readonly Dictionary<string, string> g_strings = new Dictionary<string, string>();

	/// The loaded localisation, or null while no text for the language was found.
	public static Localization instance
	{
		get
		{
			EnsureLoaded();
			return g_loaded;
		}
	}

	public static string language
	{
		get { return g_language ?? "English"; }
		set
		{
			if (g_language == value && g_loadTried)
			{
				return;
			}
			g_language = value;
			Load();
			Localization loc = g_loaded ?? new Localization();
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			{
				go.SendMessage("OnLocalize", loc, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public static string Get(string key)
	{
		EnsureLoaded();
		if (key == null)
		{
			return null;
		}
		string text;
		return g_strings.TryGetValue(key, out text) ? text : key;
	}

	public static string Get(string key, params object[] args)
	{
		string text = Get(key);
		if (text == null || args == null || args.Length == 0)
		{
			return text;
		}
		try
		{
			return string.Format(text, args);
		}
		catch (FormatException)
		{
			return text;
		}
	}

	static void EnsureLoaded()
	{
		if (!g_loadTried)
		{
			Load();
		}
	}

	static void Load()
	{
		g_loadTried = true;
		g_strings.Clear();
		g_loaded = null;
		TextAsset asset = Resources.Load(language, typeof(TextAsset)) as TextAsset;
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return;
		}
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0 || line.StartsWith("//") || eq <= 0)
			{
				continue;
			}
			string key = line.Substring(0, eq).Trim();
			g_strings[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		g_loaded = new Localization();
	}
}
