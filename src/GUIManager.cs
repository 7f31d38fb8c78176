using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the camera that draws the in-game overlays and, after that camera renders, calls every
/// registered GUI renderer in the order they registered.
/// </summary>
public class GUIManager : MonoBehaviour
{
	static GUIManager g_instance = null;

	List<OnGUIRenderCallback> m_renderers = new List<OnGUIRenderCallback>();

	public static GUIManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Callers register and remove fresh delegates, so they are matched by target and method.
	/// </summary>
	public void RegisterGUIRenderer(OnGUIRenderCallback renderer)
	{
		if (!m_renderers.Contains(renderer))
		{
			m_renderers.Add(renderer);
		}
	}

	public void UnRegisterGUIRenderer(OnGUIRenderCallback renderer)
	{
		m_renderers.Remove(renderer);
	}

	void OnPostRender()
	{
		foreach (OnGUIRenderCallback renderer in m_renderers.ToArray())
		{
			renderer();
		}
	}
}
