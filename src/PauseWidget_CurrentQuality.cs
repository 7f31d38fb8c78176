/*
 * Each frame, copies the quality level text from QualitySettingsManager into this object's
 * UILabel, when one exists.
 */
using UnityEngine;
 
public class PauseWidget_CurrentQuality : MonoBehaviour
{
	private UILabel m_qualityLabel;

	private void Awake()
	{
		m_qualityLabel = gameObject.GetComponent<UILabel>();
	}
	
	private void Update()
	{
		if ( m_qualityLabel != null )
		{
			m_qualityLabel.text = QualitySettingsManager.Instance().GetQualityLevel();
		}
	}
}
