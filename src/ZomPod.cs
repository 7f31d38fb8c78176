/*
 * Drives a pod's animator when it is hurt or killed, and reports kills to the pod controller and
 * to the stats.
 */
using UnityEngine;

public class ZomPod : MonoBehaviour {
	
	Animator m_animator;
	public float m_timeBetweenHurtTriggers = 1.0f;
	private float m_lastOnHitTime = -1.0f;

	void Awake() {
		m_animator = gameObject.GetComponentInChildren<Animator>();
	}

	void OnKilled(bool causedByPlayer) {
		// Clears any pending Hurt trigger so it does not play after Killed.
		m_animator.ResetTrigger("Hurt");
		m_animator.SetTrigger("Killed");
		ZomPodController.Instance().ZomPodKilled(this);
		StatsData.Instance().OnZompodKilled();
	}

	void OnHurt(OnHurtParams info) {
		// Limits the Hurt trigger to one per m_timeBetweenHurtTriggers seconds.
		if (Time.time - m_lastOnHitTime > m_timeBetweenHurtTriggers) {
			m_animator.SetTrigger("Hurt");
			m_lastOnHitTime = Time.time;
		}
	}
}
