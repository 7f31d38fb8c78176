/*
 * Shows loaded and spare ammo for gun slot m_gunIndex as "loaded/spare". It does nothing until
 * SetGunData hands it a PlayerGunManager, which HudWidget_GunController sends to its children by
 * message. After that, Update rewrites the label only when either count changes.
 */
using UnityEngine;

public class HudWidget_GunAmmo : MonoBehaviour
{
	public int m_gunIndex = 0;
	private UILabel m_ammoLabel = null;
	
	private PlayerGunManager m_gunManager = null;
	
	private int m_ammo = -1;
	private int m_spareAmmo = -1;
	
	private void Awake()
	{
		m_ammoLabel = this.gameObject.GetComponent<UILabel>();
	}
	
	private void SetGunData(PlayerGunManager data)
	{
		m_gunManager = data;
	}
	
	private void Update()
	{
		if(m_ammoLabel != null && m_gunManager != null)
		{
			int currAmmo = m_gunManager.GetAmmo(m_gunIndex);
			int currSpareAmmo = m_gunManager.GetSpareAmmo(m_gunIndex);
			if(currAmmo != m_ammo || currSpareAmmo != m_spareAmmo)
			{
				m_ammo = currAmmo;
				m_spareAmmo = currSpareAmmo;
				// For example, 12 loaded and 90 spare gives "12/90".
				m_ammoLabel.text = currAmmo + "/" + currSpareAmmo;
			}
		}
	}
}
