using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Analytics events: the analytics service itself is not rebuilt; each event is kept in
/// m_events and written to the log. Callers fill the shared parameter table, which is cleared
/// after each event; an event logged with no table takes the shared one.
/// </summary>
public class AnalyticsTracker : MonoBehaviour
{
	private static AnalyticsTracker g_instance = null;

	public List<string> m_events = new List<string>();

	private Dictionary<string, string> m_params = new Dictionary<string, string>();

	public static AnalyticsTracker Instance()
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

	public Dictionary<string, string> GetParamsDictionary()
	{
		return m_params;
	}

	public void LogEvent(string name, Dictionary<string, string> parameters)
	{
		StringBuilder text = new StringBuilder(name);
		foreach (KeyValuePair<string, string> pair in (parameters != null) ? parameters : m_params)
		{
			text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
		}
		m_events.Add(text.ToString());
		Debug.Log("Analytics: " + text);
		m_params.Clear();
	}
}
