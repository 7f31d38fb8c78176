/*
 * Sends a configurable event to a PlayMaker FSM on each frame that SoldierGunState reports a fired
 * shot.
 */
using UnityEngine;

public class SendEventOnShotFired : MonoBehaviour
{
	public PlayMakerFSM m_fsm;
	public string m_eventName = "ON_FIRED_SHOT";
	SoldierGunState m_gunState;
	
	void Start()
	{
		m_gunState = gameObject.GetComponent<SoldierGunState>();
	}
	
	void Update()
	{
		if (m_gunState.m_firedShotThisFrame)
		{
			m_fsm.SendEvent(m_eventName);
		}
	}
}
