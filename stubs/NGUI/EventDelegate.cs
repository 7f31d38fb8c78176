// Stand-in for the NGUI plug-in (EventDelegate): written from the project's callers.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// A callback held in a widget's event list (onChange, onSubmit): a delegate, or a target and a
/// method name as a scene wires it.
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	Callback m_callback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		m_callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	bool Matches(Callback call)
	{
		return m_callback != null && m_callback.Equals(call);
	}

	public bool Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return true;
		}
		if (target != null && !string.IsNullOrEmpty(methodName))
		{
			MethodInfo method = target.GetType().GetMethod(methodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(target, null);
				return true;
			}
		}
		return false;
	}

	/// Adds the callback unless an equal one (same target and method) is already in the list.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate del in list)
		{
			if (del != null && del.Matches(callback))
			{
				return del;
			}
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	/// Runs every delegate in order; a delegate may remove itself while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
			}
			if (i < list.Count && list[i] == del)
			{
				++i;
			}
		}
	}
}
