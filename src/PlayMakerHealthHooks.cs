/*
 * Forwards revive, kill and hurt events to a PlayMaker state machine as named events. For a hurt,
 * it first copies the details into FSM variables so the machine can read them when it handles
 * ON_HURT. When no FSM is assigned, it uses the one on the same object.
 */
using UnityEngine;

using HutongGames.PlayMaker;

public class PlayMakerHealthHooks : MonoBehaviour {

	public PlayMakerFSM m_fsm;
	
	//values we're going to send to fsm
	FsmFloat m_hitDamage;
	FsmVector3 m_hitPoint;
	FsmVector3 m_hitNormal;
	FsmGameObject m_hitAttacker;

	void Awake () {
		if (m_fsm == null)
		{
			m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		}

		// Each lookup may return null when the FSM lacks that variable, and OnHurt checks for that
		// before writing.
		m_hitDamage = m_fsm.FsmVariables.FindFsmFloat("hitDamage");
		m_hitPoint = m_fsm.FsmVariables.FindFsmVector3("hitPoint");
		m_hitNormal = m_fsm.FsmVariables.FindFsmVector3("hitNormal");
		m_hitAttacker = m_fsm.FsmVariables.FindFsmGameObject("hitAttacker");
	}

	void OnRevived() {
		m_fsm.SendEvent("ON_REVIVED");
	}

	void OnKilled(bool causedByPlayer) {
		m_fsm.SendEvent("ON_KILLED");
	}

	void OnHurt(OnHurtParams hurtParams) {

		if (m_hitDamage != null) {
			m_hitDamage.Value = hurtParams.m_damage;
		}

		if (m_hitNormal != null) {
			m_hitNormal.Value = hurtParams.m_hitNormal;
		}

		if (m_hitPoint != null) {
			m_hitPoint.Value = gameObject.transform.InverseTransformPoint(hurtParams.m_hitPoint); // convert to local, in case world moves etc.
		}

		if (m_hitAttacker != null) {
			m_hitAttacker.Value = hurtParams.m_attacker;
		}

		m_fsm.SendEvent("ON_HURT");
	}
}
