// Stand-in for the Unity engine (Application): level loads load no content; they clear the scene and send OnLevelWasLoaded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsEditor = 7,
		WindowsPlayer = 2,
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Spanish = 34,
	}

	public static class Application
	{
		sealed class PendingLoad
		{
			public string m_name;
			public bool m_additive;
			public AsyncOperation m_operation;
		}

		static readonly List<PendingLoad> g_pendingLoads = new List<PendingLoad>();
		static readonly List<string> g_levelNames = new List<string>();
		static string g_loadedLevelName = "";

		public static string loadedLevelName
		{
			get { return g_loadedLevelName; }
		}

		/// <summary>The index of the last level loaded; an additive load leaves it as it was.</summary>
		public static int loadedLevel
		{
			get { return LevelIndex(g_loadedLevelName); }
		}

		public static bool isLoadingLevel
		{
			get { return g_pendingLoads.Count > 0; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static SystemLanguage systemLanguage
		{
			// Always English here, where Unity gives the operating system's language.
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void LoadLevel(string name)
		{
			Queue(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Queue(name, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Queue(name, true);
		}

		static AsyncOperation Queue(string name, bool additive)
		{
			PendingLoad load = new PendingLoad();
			load.m_name = name;
			load.m_additive = additive;
			load.m_operation = new AsyncOperation();
			load.m_operation.m_doneFrame = int.MaxValue;
			g_pendingLoads.Add(load);
			return load.m_operation;
		}

		/// <summary>
		/// Level indexes are handed out in the order names are first seen, so they need not match
		/// the build-settings index that Unity gives.
		/// </summary>
		static int LevelIndex(string name)
		{
			int index = g_levelNames.IndexOf(name);
			if (index < 0)
			{
				g_levelNames.Add(name);
				index = g_levelNames.Count - 1;
			}
			return index;
		}

		/// <summary>Runs the loads asked for this frame (called by Engine.Step at the end of the frame).</summary>
		internal static void ProcessLoads()
		{
			while (g_pendingLoads.Count > 0)
			{
				PendingLoad load = g_pendingLoads[0];
				g_pendingLoads.RemoveAt(0);
				if (!load.m_additive)
				{
					Engine.DestroySceneForLoad();
					g_loadedLevelName = load.m_name;
					Time.g_levelLoadTime = Time.time;
				}
				load.m_operation.m_doneFrame = Time.frameCount + 1;
				Engine.Broadcast("OnLevelWasLoaded", LevelIndex(load.m_name));
			}
		}

		internal static void Reset()
		{
			g_pendingLoads.Clear();
			g_loadedLevelName = "";
			targetFrameRate = -1;
		}
	}
}
