/*
 * Binds a UISlider to Unity's quality levels. OnEnable gives the slider one step per level and
 * places it at the current level, and slider changes set the level. The Increase and Decrease
 * methods step the level through QualitySettingsManager and move the slider to match.
 */
using UnityEngine;
using System;

public class PauseWidget_QualitySlider : MonoBehaviour
{
	private UISlider m_slider;
	public bool m_applyExpensiveChanges = true;
	private void Awake()
	{
		m_slider = gameObject.GetComponent<UISlider>();
	}
	
	private void OnEnable()
	{
		if ( m_slider != null )
		{
			EventDelegate.Add(m_slider.onChange, OnQualityChanged);
			
			if( PlayerPreferences.Instance() != null )
			{
				m_slider.numberOfSteps = (QualitySettings.names.Length);
				// Level to slider value is level / (count - 1), e.g. level 3 of 6 levels gives
				// 0.6.
				m_slider.value = (float)(QualitySettings.GetQualityLevel()) / (float)(QualitySettings.names.Length - 1);
				
			}
		}
	}
	
	private void OnDisable()
	{
		if ( m_slider != null )
		{
			EventDelegate.Remove(m_slider.onChange, OnQualityChanged);
		}
	}
	
	private void OnQualityChanged()
	{
		if( PlayerPreferences.Instance() != null )
		{
			float stepIncrement = (1.0f / (QualitySettings.names.Length - 1));
			// Slider value back to level, e.g. 0.6 / 0.2 = 3. Convert.ToInt32 rounds to the
			// nearest integer, so float error such as 2.9999 still gives 3.
			int qualityLevel = Convert.ToInt32(UIProgressBar.current.value / stepIncrement);	
			QualitySettings.SetQualityLevel(qualityLevel, true );
		}	
	}
	
	public void IncreaseQuality()
	{
		QualitySettingsManager.Instance().IncreaseQualityLevel(m_applyExpensiveChanges);
		
		if ( m_slider != null )
		{
			m_slider.value = (float)(QualitySettings.GetQualityLevel()) / (float)(QualitySettings.names.Length - 1);
		}
	}
	
	public void DecreaseQuality()
	{
		QualitySettingsManager.Instance().DecreaseQualityLevel(m_applyExpensiveChanges);
		
		if ( m_slider != null )
		{
			m_slider.value = (float)(QualitySettings.GetQualityLevel()) / (float)(QualitySettings.names.Length - 1);
		}
	}
}
