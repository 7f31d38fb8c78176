/*
 * Holds start infections as a location name plus infection level; IsStartLocation reports whether
 * a location's object name exactly matches any of those entries.
 */
using UnityEngine;

public class StageStartInfection : MonoBehaviour
{
	[System.Serializable]
	public class ZomPodParams
	{
		public string m_locationName = string.Empty;
		public float m_infectionLevel = 0.5f;
	}

	public ZomPodParams[] m_startInfections;

	public void AddLocation(GlobeLocation location)
	{
	}



	private bool IsStartLocation(GlobeLocation location)
	{
		foreach (ZomPodParams param in m_startInfections)
		{
			// Exact, case-sensitive name comparison; the first match returns.
			if (location.name == param.m_locationName)
			{
				return true;
			}
		}

		return false;
	}



	private void CreateInfections()
	{
	}
}
