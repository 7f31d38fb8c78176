/*
 * Gives this object a HUD health bar. Start waits each frame until the bar controller exists, then
 * creates a bar from the prefab and binds it to this object's Health and offset. Enabling or
 * disabling this object shows or hides the bar, and hurt and killed messages are passed on to it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class HasFloatingHealthBar : MonoBehaviour
{
	public HudWidget_FloatingHealthBar m_prefab = null;
	public Vector3 m_worldPosOffset = Vector3.zero;
	
	private HudWidget_FloatingHealthBar m_healthBar = null;
	
	private IEnumerator Start()
	{
		while(HudWidget_FloatingHealthBarController.Instance() == null)
		{
			yield return 0;
		}
		// The wait above is needed because the bar's Awake parents itself under the controller
		// instance.
		m_healthBar = Instantiate(m_prefab) as HudWidget_FloatingHealthBar;
		m_healthBar.Init(this.GetComponent<Health>(), m_worldPosOffset);
	}
	
	private void OnEnable()
	{
		if(m_healthBar != null)
		{
			m_healthBar.gameObject.SetActive(true);
		}
	}
	
	private void OnDisable()
	{
		if(m_healthBar != null)
		{
			m_healthBar.gameObject.SetActive(false);
		}
	}
	
	private void OnHurt(OnHurtParams info)
	{
		// DontRequireReceiver means a bar without a matching handler is not an error.
		m_healthBar.SendMessage("OnHurt", info, SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnKilled(bool causedByPlayer)
	{
		m_healthBar.SendMessage("OnKilled", causedByPlayer, SendMessageOptions.DontRequireReceiver);
	}
}
