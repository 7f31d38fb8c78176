// Stand-in for the Unity engine (Resources, TextAsset): text files from src/Resources, blank placeholders otherwise.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(m_bytes); }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> g_loaded = new Dictionary<string, Object>();
		static string g_folder;

		/// <summary>src/Resources, found from UNITY_RESOURCES_PATH or by walking up from the program's folder.</summary>
		static string Folder()
		{
			if (g_folder != null)
			{
				return g_folder;
			}
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env))
			{
				return g_folder = env;
			}
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Resources");
				if (Directory.Exists(candidate))
				{
					return g_folder = candidate;
				}
			}
			return g_folder = "";
		}

		static string FindFile(string path)
		{
			string folder = Folder();
			if (folder.Length == 0)
			{
				return null;
			}
			string full = Path.Combine(folder, path);
			if (File.Exists(full))
			{
				return full;
			}
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string[] found = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			Array.Sort(found, StringComparer.Ordinal);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object given = Engine.GetResource(path);
			if (given != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(given)))
			{
				return given;
			}
			string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.FullName);
			Object loaded;
			if (g_loaded.TryGetValue(key, out loaded) && loaded)
			{
				return loaded;
			}
			loaded = Create(path, systemTypeInstance);
			g_loaded[key] = loaded;
			return loaded;
		}

		static Object Create(string path, Type type)
		{
			string file = FindFile(path);
			if (file != null && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
			{
				TextAsset asset = new TextAsset();
				asset.name = Path.GetFileNameWithoutExtension(path);
				asset.m_bytes = File.ReadAllBytes(file);
				return asset;
			}
			if (type == typeof(TextAsset))
			{
				return null;
			}
			// Unity's Resources.Load returns null for a path with no asset. This stub instead
			// fabricates one: a named GameObject, a component added to it, its transform, or an
			// instance of another concrete Object type.
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == null || type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = new GameObject(name, true);
				if (type != null && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform))
				{
					return prefab.AddComponent(type);
				}
				return type == null || type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.transform;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
			{
				return null;
			}
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This frees nothing and only stamps the operation with the current frame, whereas
			// Unity unloads assets that are no longer referenced.
			AsyncOperation op = new AsyncOperation();
			op.m_doneFrame = Time.frameCount;
			return op;
		}

		internal static void Reset()
		{
			g_loaded.Clear();
		}
	}
}
