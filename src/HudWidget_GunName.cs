/*
 * On SetGunData, writes the name of gun slot m_gunIndex into the label on this object, fetching
 * the label on first use.
 */
using UnityEngine;

public class HudWidget_GunName : MonoBehaviour
{
	public int m_gunIndex = 0;
	private UILabel m_nameLabel = null;
	
	private void SetGunData(PlayerGunManager data)
	{
		if(m_nameLabel == null)
		{
			m_nameLabel = this.gameObject.GetComponent<UILabel>();
		}
		m_nameLabel.text = data.GetGunName(m_gunIndex);
	}
}
