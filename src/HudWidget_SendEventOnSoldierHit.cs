using UnityEngine;

public class HudWidget_SendEventOnSoldierHit : MonoBehaviour 
{
	public PlayMakerFSM		m_fsm = null;
	public string			m_event = "ON_HIT";	

	void Awake()
	{
		if( null == m_fsm )  
		{
			m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		}
	}

	void Update()
	{
		// Set the target soldier name to the local player, though this will change depending on which soldier is selected
		if( m_soldier != LocalPlayer.Instance() )
		{
			m_soldier = LocalPlayer.Instance();
			// The baseline is reset on a soldier switch so the new soldier's earlier damage does
			// not fire a hit event.
			m_lastDamage = m_soldier.GetTotalDamageTaken();
		}

		if( null != m_soldier && m_soldier.GetTotalDamageTaken() > m_lastDamage )
		{
			m_lastDamage = m_soldier.GetTotalDamageTaken();
			m_fsm.SendEvent(m_event);
		}
	}

	private LocalPlayer		m_soldier;
	private float			m_lastDamage;
}
