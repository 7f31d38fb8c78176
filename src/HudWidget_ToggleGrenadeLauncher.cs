/*
 * A click sets a flag that LateUpdate consumes once, toggling the local player's grenade launcher.
 */
using UnityEngine;

public class HudWidget_ToggleGrenadeLauncher : MonoBehaviour 
{
	private bool		m_toggleGrenade;

	void LateUpdate()
	{
		if( m_toggleGrenade && LocalPlayer.Instance() != null )
		{
			LocalPlayer.Instance().GetState().ToggleGrenadeLauncher();
			m_toggleGrenade = false;
		}
	}

	void OnClick()
	{
		m_toggleGrenade = true;
	}
}
