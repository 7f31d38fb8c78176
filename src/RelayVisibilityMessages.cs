using System.Collections.Generic;
using UnityEngine;

public delegate void OnBecameVisibleCallback();

/// <summary>
/// Sits on a renderer's object and passes its visibility messages on to the registered callbacks.
/// </summary>
public class RelayVisibilityMessages : MonoBehaviour
{
	public List<OnBecameVisibleCallback> m_visibleCallbacks = new List<OnBecameVisibleCallback>();
	public List<OnBecameVisibleCallback> m_invisibleCallbacks = new List<OnBecameVisibleCallback>();

	void OnBecameVisible()
	{
		// Copied so that a callback may remove itself.
		foreach (OnBecameVisibleCallback callback in m_visibleCallbacks.ToArray())
		{
			callback();
		}
	}

	void OnBecameInvisible()
	{
		foreach (OnBecameVisibleCallback callback in m_invisibleCallbacks.ToArray())
		{
			callback();
		}
	}
}
