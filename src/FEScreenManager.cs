using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen stack, by GameObject name. A screen is a child of this object or an active object
/// anywhere; pushing activates it and removing deactivates it. Transitions are instant, so the
/// Started and Finished messages go out together. A screen that cannot be found is logged and still
/// stacked, so the stack queries keep working without it.
/// </summary>
public class FEScreenManager : MonoBehaviour
{
	private static FEScreenManager g_instance;

	private List<string> m_stack = new List<string>();
	private Dictionary<string, GameObject> m_screens = new Dictionary<string, GameObject>();

	public static FEScreenManager Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Escape is the back button; only the top screen hears it.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_stack.Count > 0)
		{
			SendToLayers(FindScreen(m_stack[m_stack.Count - 1]), "OnBackButton");
		}
	}

	/// <summary>
	/// A screen already on the stack is taken off first, so it comes back on top and transitions in
	/// again.
	/// </summary>
	public void PushScreen(string screenName)
	{
		RemoveScreen(screenName, false);
		m_stack.Add(screenName);
		GameObject screen = FindScreen(screenName);
		if (screen == null)
		{
			Debug.LogError("FEScreenManager: no screen named " + screenName);
			return;
		}
		screen.SetActive(true);
		SendToLayers(screen, "OnTransitionInStarted");
		SendToLayers(screen, "OnTransitionToScreenStarted");
		SendToLayers(screen, "OnTransitionToScreenFinished");
	}

	public void RemoveScreen(string screenName)
	{
		RemoveScreen(screenName, true);
	}

	/// <summary>
	/// Goes back down to a screen on the stack, removing those above it, or pushes it. A screen gone
	/// back to transitions in again, as the screens draw their data then; the top screen is left as
	/// it is.
	/// </summary>
	public void GoToScreen(string screenName)
	{
		if (!m_stack.Contains(screenName))
		{
			PushScreen(screenName);
			return;
		}
		if (IsAtScreen(screenName))
		{
			return;
		}
		while (!IsAtScreen(screenName))
		{
			RemoveScreen(m_stack[m_stack.Count - 1], m_stack[m_stack.Count - 2] == screenName);
		}
		SendToLayers(FindScreen(screenName), "OnTransitionInStarted");
	}

	/// <summary>
	/// The screen leaves the stack before it is told, so its handlers may push it again; the screen
	/// that it uncovers is resumed if asked.
	/// </summary>
	private void RemoveScreen(string screenName, bool resume)
	{
		int index = m_stack.LastIndexOf(screenName);
		if (index < 0)
		{
			return;
		}
		m_stack.RemoveAt(index);
		GameObject screen = FindScreen(screenName);
		SendToLayers(screen, "OnTransitionOutStarted");
		SendToLayers(screen, "OnTransitionAwayFromScreenStarted");
		SendToLayers(screen, "OnTransitionOutFinished");
		SendToLayers(screen, "OnTransitionAwayFromScreenFinished");
		if (screen != null && !m_stack.Contains(screenName))
		{
			screen.SetActive(false);
		}
		if (resume && index == m_stack.Count && index > 0)
		{
			SendToLayers(FindScreen(m_stack[index - 1]), "OnScreenResumed");
		}
	}

	public bool IsScreenOnStack(string screenName)
	{
		return m_stack.Contains(screenName);
	}

	public bool IsAtScreen(string screenName)
	{
		return m_stack.Count > 0 && m_stack[m_stack.Count - 1] == screenName;
	}

	public bool IsTransitioning()
	{
		return false;
	}

	/// <summary>
	/// To the top screen's own object only: its lists pass a message on to their items themselves.
	/// </summary>
	public void SendMessageToScreen(string message, object value)
	{
		GameObject screen = (m_stack.Count > 0) ? FindScreen(m_stack[m_stack.Count - 1]) : null;
		if (screen != null)
		{
			screen.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SendMessageToActiveScreensAndLayers(string message, object value)
	{
		foreach (string screenName in m_stack.ToArray())
		{
			Broadcast(FindScreen(screenName), message, value);
		}
	}

	/// <summary>
	/// The top screen's layers: a dialog on top leaves the screens under it out of reach.
	/// </summary>
	public List<FELayer> GetActiveLayers()
	{
		GameObject screen = m_stack.Count > 0 ? FindScreen(m_stack[m_stack.Count - 1]) : null;
		return screen != null ? new List<FELayer>(screen.GetComponentsInChildren<FELayer>()) : new List<FELayer>();
	}

	public FEScreen GetCurrentScreen()
	{
		GameObject screen = m_stack.Count > 0 ? FindScreen(m_stack[m_stack.Count - 1]) : null;
		return screen != null ? screen.GetComponent<FEScreen>() : null;
	}

	/// <summary>
	/// Looks in the screen's inactive children too, as a screen off the stack is inactive.
	/// </summary>
	public T GetComponentOnScreen<T>(string screenName) where T : Component
	{
		GameObject screen = FindScreen(screenName);
		if (screen == null)
		{
			Debug.LogError("FEScreenManager: no screen named " + screenName);
			return null;
		}
		T[] found = screen.GetComponentsInChildren<T>(true);
		return found.Length > 0 ? found[0] : null;
	}

	private GameObject FindScreen(string screenName)
	{
		GameObject screen;
		if (!m_screens.TryGetValue(screenName, out screen) || screen == null)
		{
			screen = GameObjectUtils.FindChildGameObject(transform, screenName) ?? GameObject.Find(screenName);
			if (screen != null)
			{
				m_screens[screenName] = screen;
			}
		}
		return screen;
	}

	private static void Broadcast(GameObject screen, string message, object value)
	{
		if (screen != null)
		{
			screen.BroadcastMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static void SendToLayers(GameObject screen, string message)
	{
		if (screen != null)
		{
			SendToLayers(screen.transform, message, null);
		}
	}

	/// <summary>
	/// A broadcast in which each object gets the layer that it is on or under, or null.
	/// </summary>
	private static void SendToLayers(Transform target, string message, FELayer layer)
	{
		FELayer own = target.GetComponent<FELayer>();
		if (own != null)
		{
			layer = own;
		}
		target.gameObject.SendMessage(message, layer, SendMessageOptions.DontRequireReceiver);
		foreach (Transform child in target)
		{
			SendToLayers(child, message, layer);
		}
	}
}
