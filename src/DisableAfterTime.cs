using UnityEngine;

/// <summary>
/// Switches its object off m_activeTime seconds after each time it is switched on (one-shot
/// effects).
/// </summary>
public class DisableAfterTime : MonoBehaviour
{
	public float m_activeTime = 1.0f;

	float m_timer;

	void OnEnable()
	{
		m_timer = m_activeTime;
	}

	void Update()
	{
		m_timer -= Time.deltaTime;
		if (m_timer <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}
}
