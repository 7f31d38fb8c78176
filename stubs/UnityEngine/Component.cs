// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.transform; }
		}

		public override string name
		{
			get { return ReferenceEquals(m_gameObject, null) ? base.name : m_gameObject.name; }
			set
			{
				if (!ReferenceEquals(m_gameObject, null))
				{
					m_gameObject.name = value;
				}
			}
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			m_gameObject.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			m_gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_gameObject.BroadcastMessage(methodName, parameter, options);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			if (this is Transform && m_gameObject != null && !m_gameObject.m_destroyed)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			OnRemoved();
			m_destroyed = true;
			if (m_gameObject != null)
			{
				m_gameObject.m_components.RemoveAll(c => ReferenceEquals(c, this));
			}
		}

		internal virtual void OnRemoved()
		{
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.m_awoken && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy)
				{
					if (value)
					{
						mb.DoEnable();
					}
					else
					{
						mb.DoDisable();
					}
				}
			}
		}

		internal bool m_enabledRaw
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_onEnableCalled;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		internal readonly List<Engine.PendingInvoke> m_invokes = new List<Engine.PendingInvoke>();

		internal void DoAwake()
		{
			if (m_awoken || m_destroyed)
			{
				return;
			}
			m_awoken = true;
			Messages.Call(this, "Awake");
		}

		internal void DoEnable()
		{
			if (m_onEnableCalled || m_destroyed)
			{
				return;
			}
			m_onEnableCalled = true;
			Engine.NoteEnabled(this);
			Messages.Call(this, "OnEnable");
		}

		internal void DoDisable()
		{
			if (!m_onEnableCalled)
			{
				return;
			}
			m_onEnableCalled = false;
			Messages.Call(this, "OnDisable");
		}

		internal void DoStart()
		{
			if (m_started || m_destroyed)
			{
				return;
			}
			m_started = true;
			Messages.Call(this, "Start");
		}

		internal override void OnRemoved()
		{
			DoDisable();
			m_coroutines.Clear();
			m_invokes.Clear();
			if (m_awoken)
			{
				Messages.Call(this, "OnDestroy");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, null);
			m_coroutines.Add(co);
			co.Resume();
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.Find(GetType(), methodName, value);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Messages.Invoke(this, method, value, false) as IEnumerator;
			Coroutine co = StartCoroutine(routine);
			if (co != null)
			{
				co.m_methodName = methodName;
			}
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_coroutines)
			{
				if (co.m_methodName == methodName)
				{
					co.m_stopped = true;
				}
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in m_coroutines)
			{
				if (co.Holds(routine))
				{
					co.m_stopped = true;
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.m_stopped = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines)
			{
				co.m_stopped = true;
			}
			m_coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			m_invokes.Add(new Engine.PendingInvoke(methodName, Time.time + time));
			Engine.NoteInvoke(this);
		}

		public void CancelInvoke()
		{
			m_invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			m_invokes.RemoveAll(i => i.m_method == methodName);
		}
	}
}
