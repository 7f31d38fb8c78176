/*
 * Shows the local soldier's grenade count in the label on this object and rewrites the text only
 * when the count changes.
 */
using UnityEngine;

public class HudWidget_GrenadeAmmo : MonoBehaviour
{
	private UILabel m_ammoLabel = null;
	
	/// <summary>
	/// The -1 start makes the first count read differ, so the label is filled on the first frame
	/// unless the count itself is -1.
	/// </summary>
	private int m_lastAmmo = -1;
	
	private void Awake()
	{
		m_ammoLabel = this.gameObject.GetComponent<UILabel>();
	}
	
	private void Update()
	{
		if(m_ammoLabel != null && LocalSoldierController.Instance() != null)
		{
			int currAmmo = LocalSoldierController.Instance().GetNumGrenades();
			if(currAmmo != m_lastAmmo)
			{
				m_ammoLabel.text = currAmmo.ToString();
				m_lastAmmo = currAmmo;
			}
		}
	}
}
