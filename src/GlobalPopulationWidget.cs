/*
 * Shows global population as a fraction of the starting population, on a fill slider and a
 * rounded-up percent label. It fires ON_PULSE on its PlayMakerFSM each time that percent reaches
 * the next threshold, which steps down in multiples of 5 above 10% and by 1% at or below 10%.
 */
using UnityEngine;

internal class GlobalPopulationWidget : MonoBehaviour
{
	private const int PERCENT_CHANGE_PER_PULSE = 5;

	private UISprite m_slider;
	private UILabel m_percentage;
	
	private float m_population;
	private float m_invStartPopulation;
	private int m_nextPulsePercentage = 90;

	private void Awake()
	{
		m_slider = transform.parent.GetChildComponent<UISprite>("CODE_PopulationSlider", true);
		m_percentage = transform.parent.GetChildComponent<UILabel>("CODE_PopulationPercent", true);

		m_invStartPopulation = 1.0f / GlobeDataController.Instance().GetGlobalStartPopulation();

		float percent = GlobeDataController.Instance().GetGlobalPopulation() * m_invStartPopulation;
		int currentPercent = Mathf.CeilToInt(percent * 100.0f);

		if (currentPercent > 10)
		{
			m_nextPulsePercentage = currentPercent - PERCENT_CHANGE_PER_PULSE;
			// Above 10%, Awake rounds up: 82% gives 77, ceil(15.4) = 16, so the threshold is 80.
			// Update rounds to nearest instead, and 82% would give 75 there.
			m_nextPulsePercentage = Mathf.CeilToInt((float)m_nextPulsePercentage / (float)PERCENT_CHANGE_PER_PULSE);
			m_nextPulsePercentage *= PERCENT_CHANGE_PER_PULSE;
		}
		else
		{
			// At or below 10%, the next pulse is one percent lower; for example 7% gives 6.
			m_nextPulsePercentage = currentPercent - 1;
		}
	}

	private void Update() 
	{
		float population = GlobeDataController.Instance().GetGlobalPopulation();
		
		// m_population starts at 0, so the first frame with a population above 0.005 always
		// refreshes the display. Smaller changes after that are ignored.
		if (Mathf.Abs(population - m_population) > 0.005f)
		{
			m_population = population;
			
			float percent = m_population * m_invStartPopulation;
			int currentPercent = Mathf.CeilToInt(percent * 100.0f);
			
			m_slider.fillAmount = percent;
			m_percentage.text = currentPercent + "%";
			
			if(currentPercent <= m_nextPulsePercentage)
			{
				if (currentPercent > 10)
				{
					m_nextPulsePercentage = currentPercent - PERCENT_CHANGE_PER_PULSE;
					m_nextPulsePercentage = Mathf.RoundToInt((float)m_nextPulsePercentage / (float)PERCENT_CHANGE_PER_PULSE);
					m_nextPulsePercentage *= PERCENT_CHANGE_PER_PULSE;			
				}
				else
				{				
					m_nextPulsePercentage = currentPercent - 1;
				}
				
				PlayMakerFSM fsm = gameObject.GetComponent<PlayMakerFSM>();
				fsm.SendEvent("ON_PULSE");
			}
		}
	}
}
