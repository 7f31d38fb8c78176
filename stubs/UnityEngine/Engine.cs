// Stand-in for the Unity engine: the host's hook that runs frames (the player and the tests call it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scene by hand, one frame per Step, for a host such as the player or the tests.
	/// Scene objects, pending Starts, destroys, invokes, coroutines and resources are held in
	/// static lists, and Step works through them in a fixed order. Messages looks up script methods
	/// by name through reflection and calls them. Reset empties that shared state, and the static
	/// constructor loads the stored resolution and quality before the first frame.
	/// </summary>
	public static class Engine
	{
		internal sealed class PendingInvoke
		{
			public readonly string m_method;
			public readonly float m_time;

			public PendingInvoke(string method, float time)
			{
				m_method = method;
				m_time = time;
			}
		}

		static readonly List<GameObject> g_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> g_pendingStart = new List<MonoBehaviour>();
		static readonly List<Object> g_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> g_delayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> g_invokers = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> g_coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Object> g_resources = new Dictionary<string, Object>();
		static float g_fixedAccumulator;
		static bool g_objectsDirty;

		/// <summary>Unscaled length of one frame in seconds.</summary>
		public static float FrameTime { get; set; } = 1.0f / 30.0f;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>The player starts with the settings that it kept at its last quit.</summary>
		static Engine()
		{
			LoadPlayerSettings();
		}

		/// <summary>Runs one frame: fixed updates and physics, Start, Update, invokes, coroutines, LateUpdate, end of frame, destroys.</summary>
		public static void Step()
		{
			// Unity measures frame time with a real clock, but here it comes only from FrameTime.
			// Time.deltaTime and even the realtime count advance by exactly this much each Step,
			// so a run repeats frame for frame.
			float dt = FrameTime;
			Time.g_unscaledDeltaTime = dt;
			Time.g_realtime += dt;
			float scaled = dt * Time.timeScale;
			Time.g_deltaTime = scaled;
			Time.g_time += scaled;
			Time.g_frameCount++;
			RunStarts();
			g_fixedAccumulator += scaled;
			// Unity caps a frame's time with Time.maximumDeltaTime; here the whole scaled frame
			// goes into the accumulator with no cap. A long FrameTime or a large timeScale
			// therefore runs as many fixed steps as fit. For example, with FrameTime 1/30 and
			// fixedDeltaTime 0.02, one frame runs one step and keeps 0.0133. The next frame holds
			// 0.0467, runs two steps and keeps 0.0067.
			while (Time.fixedDeltaTime > 0.0f && g_fixedAccumulator >= Time.fixedDeltaTime)
			{
				g_fixedAccumulator -= Time.fixedDeltaTime;
				Time.g_inFixedUpdate = true;
				Time.g_fixedTime += Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				ResumeCoroutines(Coroutine.eWait.FixedUpdate);
				Time.g_inFixedUpdate = false;
				ProcessDestroys();
				RunStarts();
			}
			RunStarts();
			CallAll("Update");
			RunInvokes();
			ResumeCoroutines(Coroutine.eWait.Frame);
			ProcessDestroys();
			CallAll("LateUpdate");
			ProcessDestroys();
			Application.ProcessLoads();
			ResumeCoroutines(Coroutine.eWait.EndOfFrame);
			ProcessDestroys();
			Input.EndFrame();
			Compact();
		}

		/// <summary>Runs n frames, or up to the one that ends with Application.Quit.</summary>
		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; ++i)
			{
				Step();
			}
		}

		/// <summary>Destroys every object and resets time, input and scene state so that a test starts clean.</summary>
		public static void Reset()
		{
			for (int pass = 0; pass < 4 && g_objects.Exists(Object.IsAlive); ++pass)
			{
				foreach (GameObject go in g_objects.ToArray())
				{
					if (Object.IsAlive(go) && go.transform.parent == null)
					{
						Try(() => go.DestroyNow());
					}
				}
			}
			g_objects.Clear();
			g_pendingStart.Clear();
			g_destroyQueue.Clear();
			g_delayedDestroys.Clear();
			g_invokers.Clear();
			g_coroutines.Clear();
			g_resources.Clear();
			g_fixedAccumulator = 0.0f;
			QuitRequested = false;
			Time.Reset();
			Random.Reset();
			Input.Reset();
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			LoadPlayerSettings();
		}

		/// <summary>What the player does at quit: OnApplicationQuit to every active script, then its quality level, its resolution and the PlayerPrefs written.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.SetFloat("UnityGraphicsQuality", QualitySettings.GetQualityLevel());
			PlayerPrefs.SetFloat("Screenmanager Resolution Width", Screen.width);
			PlayerPrefs.SetFloat("Screenmanager Resolution Height", Screen.height);
			PlayerPrefs.SetFloat("Screenmanager Is Fullscreen mode", Screen.fullScreen ? 1.0f : 0.0f);
			PlayerPrefs.Save();
		}

		/// <summary>The quality level and resolution that the player stored at its last quit, as Unity's player keeps them.</summary>
		static void LoadPlayerSettings()
		{
			int width = (int)PlayerPrefs.GetFloat("Screenmanager Resolution Width", 1280.0f);
			int height = (int)PlayerPrefs.GetFloat("Screenmanager Resolution Height", 720.0f);
			Screen.SetResolution(width, height, PlayerPrefs.GetFloat("Screenmanager Is Fullscreen mode", 0.0f) != 0.0f);
			QualitySettings.SetQualityLevel((int)PlayerPrefs.GetFloat("UnityGraphicsQuality", 3.0f), false);
		}

		/// <summary>A key (or mouse button, KeyCode.Mouse0...) goes down for the next frame and up the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			Input.PressKey(key);
		}

		/// <summary>Holds a key (or mouse button) down until released.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetKey(key, held);
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.mousePosition = position;
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.SetAxis(axisName, value);
		}

		/// <summary>A GameObject held as a prefab: out of the scene and never woken; Instantiate makes live copies.</summary>
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name, true);
		}

		/// <summary>Makes Resources.Load(path) return this object; a GameObject becomes a prefab (out of the scene).</summary>
		public static void SetResource(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null)
			{
				List<Transform> all = new List<Transform>();
				GameObject.CollectAll(go.transform, all);
				foreach (Transform t in all)
				{
					t.gameObject.m_isAsset = true;
				}
			}
			g_resources[path] = asset;
		}

		internal static Object GetResource(string path)
		{
			Object o;
			return g_resources.TryGetValue(path, out o) ? o : null;
		}

		internal static void Register(GameObject go)
		{
			g_objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			g_objectsDirty = true;
		}

		internal static List<GameObject> SceneObjects()
		{
			if (g_objectsDirty)
			{
				Compact();
			}
			return g_objects;
		}

		static void Compact()
		{
			g_objects.RemoveAll(go => go.m_destroyed || go.m_isAsset);
			g_invokers.RemoveAll(mb => mb.m_destroyed || mb.m_invokes.Count == 0);
			g_objectsDirty = false;
		}

		internal static void NoteEnabled(MonoBehaviour mb)
		{
			if (!mb.m_started)
			{
				g_pendingStart.Add(mb);
			}
		}

		internal static void NoteInvoke(MonoBehaviour mb)
		{
			if (!g_invokers.Contains(mb))
			{
				g_invokers.Add(mb);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			g_destroyQueue.Add(obj);
		}

		internal static void QueueDelayedDestroy(Object obj, float time)
		{
			g_delayedDestroys.Add(new KeyValuePair<Object, float>(obj, time));
		}

		internal static void ProcessDestroys()
		{
			for (int i = g_delayedDestroys.Count - 1; i >= 0; --i)
			{
				if (g_delayedDestroys[i].Value <= Time.time)
				{
					Object.Destroy(g_delayedDestroys[i].Key);
					g_delayedDestroys.RemoveAt(i);
				}
			}
			while (g_destroyQueue.Count > 0)
			{
				Object[] batch = g_destroyQueue.ToArray();
				g_destroyQueue.Clear();
				foreach (Object o in batch)
				{
					if (Object.IsAlive(o))
					{
						Try(() => o.DestroyNow());
					}
				}
			}
		}

		/// <summary>Destroys every scene object that is not kept by DontDestroyOnLoad (a non-additive level load).</summary>
		internal static void DestroySceneForLoad()
		{
			foreach (GameObject go in new List<GameObject>(SceneObjects()))
			{
				if (Object.IsAlive(go) && go.transform.parent == null && !go.m_dontDestroyOnLoad)
				{
					Try(() => go.DestroyNow());
				}
			}
			Compact();
		}

		/// <summary>Calls Awake/OnEnable or OnDisable on what became active or inactive under root.</summary>
		internal static void ActivationChanged(GameObject root, List<GameObject> before)
		{
			List<GameObject> after = root.ActiveBelow();
			HashSet<GameObject> beforeSet = new HashSet<GameObject>(before);
			HashSet<GameObject> afterSet = new HashSet<GameObject>(after);
			foreach (GameObject go in before)
			{
				if (!afterSet.Contains(go))
				{
					foreach (Component c in go.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_destroyed)
						{
							mb.DoDisable();
							mb.StopAllCoroutines();
						}
					}
				}
			}
			foreach (GameObject go in after)
			{
				if (!beforeSet.Contains(go))
				{
					foreach (Component c in go.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_destroyed && go.activeInHierarchy)
						{
							mb.DoAwake();
							if (mb.enabled && go.activeInHierarchy)
							{
								mb.DoEnable();
							}
						}
					}
				}
			}
		}

		static bool Runnable(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.enabled && mb.m_gameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			while (g_pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = g_pendingStart.ToArray();
				g_pendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (!mb.m_started && Runnable(mb))
					{
						mb.DoStart();
					}
				}
			}
		}

		internal static void CallAll(string message)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_started && Messages.Has(mb.GetType(), message))
					{
						list.Add(mb);
					}
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (Runnable(mb))
				{
					Messages.Call(mb, message);
				}
			}
		}

		/// <summary>Sends a message with one argument to every active script (OnLevelWasLoaded, OnApplicationQuit...).</summary>
		internal static void Broadcast(string message, object arg)
		{
			List<GameObject> roots = SceneObjects().FindAll(go => go.transform.parent == null && go.activeInHierarchy);
			foreach (GameObject go in roots)
			{
				go.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in g_invokers.ToArray())
			{
				if (mb.m_destroyed)
				{
					continue;
				}
				foreach (PendingInvoke inv in mb.m_invokes.ToArray())
				{
					if (inv.m_time > Time.time || !mb.m_invokes.Contains(inv))
					{
						continue;
					}
					mb.m_invokes.Remove(inv);
					Messages.CallByName(mb, inv.m_method);
					if (mb.m_destroyed)
					{
						break;
					}
				}
			}
		}

		static void ResumeCoroutines(Coroutine.eWait phase)
		{
			foreach (Coroutine co in g_coroutines.ToArray())
			{
				co.Tick(phase);
			}
			g_coroutines.RemoveAll(co => co.m_done);
		}

		internal static void Try(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>Finds and calls script methods by name (public or private, inherited), as Unity's messages do.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> g_cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] All(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (g_cache.TryGetValue(key, out found))
			{
				return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						list.Add(m);
					}
				}
			}
			found = list.ToArray();
			g_cache[key] = found;
			return found;
		}

		internal static bool Has(Type type, string name)
		{
			return All(type, name).Length > 0;
		}

		/// <summary>The most derived method of that name that takes the value (or no argument).</summary>
		internal static MethodInfo Find(Type type, string name, object value)
		{
			MethodInfo noArg = null;
			MethodInfo oneArg = null;
			foreach (MethodInfo m in All(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					noArg = noArg ?? m;
					continue;
				}
				Type p = ps[0].ParameterType;
				bool takes = value == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(value);
				if (takes)
				{
					oneArg = oneArg ?? m;
				}
			}
			return value == null ? noArg ?? oneArg : oneArg ?? noArg;
		}

		internal static object Invoke(MonoBehaviour target, MethodInfo method, object value, bool startRoutine = true)
		{
			try
			{
				object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
				object result = method.Invoke(target, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && startRoutine)
				{
					target.StartCoroutine(routine);
					return null;
				}
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void Call(MonoBehaviour target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0)
			{
				Invoke(target, m, null);
			}
		}

		internal static void CallByName(MonoBehaviour target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, null);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			Invoke(target, m, null);
		}

		/// <summary>SendMessage to one object: every script on it with a matching method; false if none.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!Object.IsAlive(go) || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed)
				{
					continue;
				}
				MethodInfo m = Find(mb.GetType(), name, value);
				if (m != null)
				{
					received = true;
					Invoke(mb, m, value);
				}
			}
			return received;
		}
	}
}
