/*
 * Sets this object's label to the soldier's name whenever soldier data arrives.
 */
using UnityEngine;

public class HudWidget_SoldierName : MonoBehaviour 
{
	private UILabel		m_nameLabel;

	void SetSoldierData(LocalPlayer data)
	{
		if( null == m_nameLabel )
		{
			m_nameLabel = gameObject.GetComponent<UILabel>();
		}

		m_nameLabel.text = data.GetSoldierData().GetName();
	}
}
