/*
 * Dims this weapon panel to half alpha unless its slot matches the local player's active weapon;
 * the grenade slot takes precedence while a grenade launch is under way.
 */
using UnityEngine;

public class HudWidget_WeaponPanelAlpha : MonoBehaviour
{
	public enum WeaponSlot
	{
		Primary,
		Secondary,
		Fallback,
		Grenade,
	}
	public WeaponSlot	m_slot;

	private const float	INACTIVE_ALPHA = 0.5f;
	private AnimatedAlpha				m_animatedAlpha;

	void Awake()
	{
		m_animatedAlpha = GetComponent<AnimatedAlpha>();
	}

	void Update()
	{
		if( LocalPlayer.Instance() == null )
		{
			return;
		}

		if( LocalPlayer.Instance().GetState().IsLaunchingGrenade() )
		{
			m_animatedAlpha.alpha = (m_slot == WeaponSlot.Grenade) ? 1.0f : INACTIVE_ALPHA;
		}
		else
		{
			int armedIndex = LocalPlayer.Instance().GetGunManager().GetArmedIndex();
			// Armed indexes other than 0, 1 or 2 leave the alpha as it was; slot value 0 is
			// Primary.
			switch( armedIndex )
			{
				case 0:	m_animatedAlpha.alpha = ((int)m_slot == 0) ? 1.0f : INACTIVE_ALPHA;	break;
				case 1:	m_animatedAlpha.alpha = (m_slot == WeaponSlot.Secondary) ? 1.0f : INACTIVE_ALPHA;		break;
				case 2:	m_animatedAlpha.alpha = (m_slot == WeaponSlot.Fallback) ? 1.0f : INACTIVE_ALPHA;		break;
			}
		}
	}
}
