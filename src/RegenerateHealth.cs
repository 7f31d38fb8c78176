/*
 * Restores health at m_healthPerSecond once five seconds pass without a drop; at 0.01 per second
 * that adds 0.05 over five seconds.
 */
using UnityEngine;

public class RegenerateHealth : MonoBehaviour {
	
	Health m_health;
	public float m_healthPerSecond = 0.01f;
		
	float m_lastHealth = 1.0f;		
	/// <summary>
	/// Starts far in the past so regeneration can begin at once.
	/// </summary>
	float m_timeLastHurt = -10000.0f;

	void Awake() {
		m_health = gameObject.GetComponent<Health>();
	}

	// Update is called once per frame
	void Update () {

		if (m_health.GetHealth() < m_lastHealth) {
			m_timeLastHurt = Time.time;
		}
		else if (Time.time - m_timeLastHurt > 5.0f) {
			m_health.AwardHealth(m_healthPerSecond * Time.deltaTime);	
		}

		m_lastHealth = m_health.GetHealth();
	}
}
