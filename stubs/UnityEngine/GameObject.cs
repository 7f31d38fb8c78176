// Stand-in for the Unity engine (GameObject): written from the project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		Transform m_transform;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			m_isAsset = isAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!isAsset)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public string tag
		{
			get { return m_tag; }
			// Accepts any string, unlike Unity, which throws for a tag that is not defined in the
			// project.
			set { m_tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// Stores any int, unlike Unity, which rejects layers outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_isAsset)
					{
						return false;
					}
				}
				return !m_isAsset && !m_destroyed;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			List<GameObject> before = ActiveBelow();
			m_activeSelf = value;
			Engine.ActivationChanged(this, before);
		}

		public void SetActiveRecursively(bool state)
		{
			if (m_destroyed)
			{
				return;
			}
			List<GameObject> before = ActiveBelow();
			List<Transform> all = new List<Transform>();
			CollectAll(m_transform, all);
			foreach (Transform t in all)
			{
				t.m_gameObject.m_activeSelf = state;
			}
			Engine.ActivationChanged(this, before);
		}

		internal List<GameObject> ActiveBelow()
		{
			List<GameObject> list = new List<GameObject>();
			if (activeInHierarchy)
			{
				CollectActive(m_transform, list);
			}
			return list;
		}

		static void CollectActive(Transform t, List<GameObject> list)
		{
			if (!t.m_gameObject.m_activeSelf)
			{
				return;
			}
			list.Add(t.m_gameObject);
			foreach (Transform c in t.m_children)
			{
				CollectActive(c, list);
			}
		}

		internal static void CollectAll(Transform t, List<Transform> list)
		{
			list.Add(t);
			foreach (Transform c in t.m_children)
			{
				CollectAll(c, list);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (m_destroyed)
			{
				return null;
			}
			if (type == typeof(Transform))
			{
				return m_transform;
			}
			// Only the first type named by each RequireComponent is added here, whereas Unity also
			// adds the second and third types the attribute can name.
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type needed = ((RequireComponent)attr).m_Type0;
				if (needed != null && GetComponent(needed) == null)
				{
					AddComponent(needed);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			Serialization.FillNulls(c);
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && activeInHierarchy)
			{
				mb.DoAwake();
				if (mb.enabled && !mb.m_destroyed)
				{
					mb.DoEnable();
				}
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T && IsAlive(c))
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && IsAlive(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T && IsAlive(c))
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(m_transform, type, false, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(m_transform, typeof(T), includeInactive, list);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; ++i)
			{
				result[i] = (T)(object)list[i];
			}
			return result;
		}

		static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list)
		{
			GameObject go = t.m_gameObject;
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_components)
			{
				if (type.IsInstanceOfType(c) && IsAlive(c))
				{
					list.Add(c);
				}
			}
			foreach (Transform child in t.m_children)
			{
				CollectInChildren(child, type, includeInactive, list);
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.m_transform.m_parent == null && go.name == rootName && go.activeInHierarchy)
					{
						if (slash < 0)
						{
							return go;
						}
						Transform found = go.m_transform.Find(path.Substring(slash + 1));
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<Transform> all = new List<Transform>();
			CollectAll(m_transform, all);
			bool received = false;
			foreach (Transform t in all)
			{
				received |= Messages.Send(t.m_gameObject, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			foreach (Transform child in new List<Transform>(m_transform.m_children))
			{
				child.m_gameObject.DestroyNow();
			}
			foreach (Component c in m_components.ToArray())
			{
				if (!c.m_destroyed)
				{
					c.OnRemoved();
					c.m_destroyed = true;
				}
			}
			m_destroyed = true;
			foreach (Component c in m_components)
			{
				c.m_destroyed = true;
			}
			if (m_transform.m_parent != null)
			{
				m_transform.m_parent.m_children.RemoveAll(c => ReferenceEquals(c, m_transform));
				m_transform.m_parent = null;
			}
			Engine.Unregister(this);
		}
	}
}
