using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for components that may exist several times at once: each instance is tracked from Awake
/// to OnDestroy, so ForEach reaches every one of them, active or not.
/// </summary>
public class TrackedObject<T> : MonoBehaviour where T : TrackedObject<T>
{
	static List<T> g_instances = new List<T>();

	public static void ForEach(Action<T> action)
	{
		// Copied so that the action may create or destroy instances; destroyed ones are dropped.
		g_instances.RemoveAll(a => a == null);
		foreach (T instance in g_instances.ToArray())
		{
			action(instance);
		}
	}

	protected virtual void Awake()
	{
		g_instances.Add((T)this);
	}

	protected virtual void OnDestroy()
	{
		g_instances.Remove((T)this);
	}
}
