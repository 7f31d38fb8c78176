using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyed pause requests: the newest request sets Time.timeScale, and with none left it is 1. An
/// owner asking again replaces its request; a destroyed owner's request is dropped.
/// </summary>
public class TimeScaleController : MonoBehaviour
{
	private static TimeScaleController g_instance = null;

	private List<KeyValuePair<GameObject, float>> m_requests = new List<KeyValuePair<GameObject, float>>();

	public static TimeScaleController Instance()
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

	public void AddPauseRequest(GameObject owner, float scale)
	{
		m_requests.RemoveAll(a => a.Key == owner);
		m_requests.Add(new KeyValuePair<GameObject, float>(owner, scale));
		Apply();
	}

	public void RemovePauseRequest(GameObject owner)
	{
		m_requests.RemoveAll(a => a.Key == owner);
		Apply();
	}

	void Update()
	{
		if (m_requests.RemoveAll(a => a.Key == null) > 0)
		{
			Apply();
		}
	}

	private void Apply()
	{
		Time.timeScale = (m_requests.Count > 0) ? m_requests[m_requests.Count - 1].Value : 1f;
	}
}
