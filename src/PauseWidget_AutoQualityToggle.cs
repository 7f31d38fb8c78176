/*
 * Keeps QualitySettingsManager's auto-quality flag and a UIToggle in step: Awake shows the flag on
 * the toggle, and OnToggleAuto writes the toggle's state back.
 */
using UnityEngine;
 
public class PauseWidget_AutoQualityToggle : MonoBehaviour
{
	public UIToggle m_toggle;

	private void Awake()
	{
		if ( m_toggle == null ){ 
			m_toggle = gameObject.GetComponent<UIToggle>();
		}
		
		if ( m_toggle != null )
		{
			m_toggle.value = QualitySettingsManager.Instance().AutoQualityEnabled;
		}
	}
	
	public void OnToggleAuto()
	{
		if ( m_toggle != null )
		{
			QualitySettingsManager.Instance().AutoQualityEnabled = m_toggle.value;	
		}
		else
		{
			// With no toggle found on this object, reads the toggle that is raising the change
			// event.
			QualitySettingsManager.Instance ().AutoQualityEnabled = UIToggle.current.value;
		}

	}
}
