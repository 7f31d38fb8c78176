using UnityEngine;

/// <summary>
/// Sits in a locale scene and switches on the lighting set for the mission's time of day: one
/// root per eTimeOfDay value, in the enum's order; the others are switched off.
/// </summary>
public class TimeOfDaySetup : MonoBehaviour
{
	public GameObject[] m_timeOfDayRoots;

	static TimeOfDaySetup g_instance = null;
	public static TimeOfDaySetup Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void Init(eTimeOfDay time)
	{
		for (int i = 0; i < m_timeOfDayRoots.Length; ++i)
		{
			if (m_timeOfDayRoots[i] != null)
			{
				m_timeOfDayRoots[i].SetActive(i == (int)time);
			}
		}
	}
}
