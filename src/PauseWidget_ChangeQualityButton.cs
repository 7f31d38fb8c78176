/*
 * On click, steps the quality level up or down through QualitySettingsManager, then refreshes the
 * nearest parent UIPanel so widgets showing the level redraw.
 */
using UnityEngine;

public class PauseWidget_ChangeQualityButton : MonoBehaviour
{
	public bool m_increase = true;
	public bool m_applyExpensiveChanges = true;

	void OnClick()
	{
		if ( m_increase )
		{
			QualitySettingsManager.Instance().IncreaseQualityLevel(m_applyExpensiveChanges);
		}
		else
		{
			QualitySettingsManager.Instance().DecreaseQualityLevel(m_applyExpensiveChanges);
		}
		
		UIPanel panel = GameObjectUtils.FindComponentInParents<UIPanel>(transform);
		if ( panel != null )
		{
			panel.Refresh();
		}
	}
}
