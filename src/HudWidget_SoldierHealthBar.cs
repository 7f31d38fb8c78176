/*
 * Moves a progress bar toward the soldier's health times m_maxHealthSliderValue, clamped to 0–1,
 * by at most one unit per second.
 */
using UnityEngine;

public class HudWidget_SoldierHealthBar : MonoBehaviour 
{
	public float	m_maxHealthSliderValue = 1.0f;

	private UIProgressBar	m_healthBar;
	private Health			m_soldiersHealth;

	void Awake()
	{
		m_healthBar = gameObject.GetComponent<UIProgressBar>();
	}

	void SetSoldierData(LocalPlayer data)
	{
		m_soldiersHealth = data.GetComponent<Health>();
	}
	
	void Update()
	{
		if( null != m_healthBar && null != m_soldiersHealth )
		{
			float newValue = Mathf.Clamp01(m_maxHealthSliderValue * m_soldiersHealth.GetHealth());
			// Falling from 1.0 to a health of 0.5 takes half a second.
			m_healthBar.value = Mathf.MoveTowards(m_healthBar.value, newValue, Time.deltaTime);
		}
	}
}
