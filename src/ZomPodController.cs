/*
 * Collects every ZomPod active in the scene at Awake, parents them under itself and counts them.
 * Killed pods are removed, so the remaining count falls while the total stays fixed.
 */
using UnityEngine;
using System.Collections.Generic;

internal class ZomPodController : MonoBehaviour {

	static ZomPodController g_instance = null;	
	public static ZomPodController Instance() {
		return g_instance;
	}

	internal List<ZomPod> m_zomPods;
	private int m_total;

	void Awake () {
		g_instance = this;
		
		ZomPod[] pods = FindObjectsOfType(typeof(ZomPod)) as ZomPod[];
		m_zomPods = new List<ZomPod>(pods);

		foreach(ZomPod pod in m_zomPods) {
			pod.transform.parent = transform;
		}
	
		m_total = m_zomPods.Count;
	}

	public void ZomPodKilled(ZomPod pod) {
		// Removing a pod that is not in the list changes nothing, though the stats are still
		// notified.
		m_zomPods.Remove(pod);
		StatsAndAchievements.Instance().OnZompodKilled();
	}

	public int GetTotalNumZomPods() {
		return m_total;
	}

	public int GetNumZomPodsRemaining() {
		return m_zomPods.Count;
	}
}
