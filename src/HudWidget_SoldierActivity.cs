/*
 * Shows one HUD icon node for a soldier's current activity: taking damage, reloading or shooting,
 * checked in that priority each frame. The soldier arrives through SetSoldierData, sent by the
 * soldier data controller, and nothing runs until it does. A three-second cooldown keeps the last
 * icon visible after the activity stops.
 */
using UnityEngine;

public class HudWidget_SoldierActivity : MonoBehaviour
{
	private LocalPlayer		m_soldier;
	private float			m_lastDamage = 0.0f;
	private	float			m_stateCooldownTimer;
	private	eState			m_state = eState.NONE;

	private enum eState
	{
		ENGAGING,
		RELOADING,
		TAKING_DAMAGE,
		NONE,
	}
	/// <summary>
	/// NONE doubles as the count of real states, so the array holds three nodes.
	/// </summary>
	private GameObject[]	m_stateNodes = new GameObject[(int)eState.NONE];

	void Awake()
	{
		m_stateNodes[(int)eState.ENGAGING] = GameObjectUtils.FindChildGameObject(transform, eState.ENGAGING.ToString());
		m_stateNodes[(int)eState.RELOADING] = GameObjectUtils.FindChildGameObject(transform, eState.RELOADING.ToString());
		m_stateNodes[(int)eState.TAKING_DAMAGE] = GameObjectUtils.FindChildGameObject(transform, eState.TAKING_DAMAGE.ToString());
	}

	void SetSoldierData(LocalPlayer data)
	{
		m_soldier = data;
		m_lastDamage = m_soldier.GetTotalDamageTaken();
	}

	void Update()
	{
		if( m_soldier == null )
		{
			return;
		}

		// Find out the soldiers activity / animation
		eState newState = eState.NONE;

		if( m_soldier.GetTotalDamageTaken() > m_lastDamage )
		{
			newState = eState.TAKING_DAMAGE;
		}
		else if( m_soldier.GetGunManager().IsReloading(m_soldier.GetGunManager().GetArmedIndex()) )
		{
			newState = eState.RELOADING;
		}
		else if( m_soldier.GetState().IsShooting() )
		{
			newState = eState.ENGAGING;
		}

		// If any state is active, reset the timer
		if( eState.NONE == newState && m_stateCooldownTimer > 0.0f )
		{
			m_stateCooldownTimer -= Time.deltaTime;
		}
		else
		{
			m_stateCooldownTimer = 3.0f;
		}

		// Display the soldiers current state
		if( newState != m_state )
		{
			if( eState.NONE != newState || m_stateCooldownTimer <= 0.0f )
			{
				SetActivity(newState);
			}
		}

		m_lastDamage = m_soldier.GetTotalDamageTaken();
	}

	private void SetActivity(eState state)
	{
		m_state = state;

		m_stateNodes[(int)eState.ENGAGING].SetActive( eState.ENGAGING == m_state );
		m_stateNodes[(int)eState.RELOADING].SetActive( eState.RELOADING == m_state );
		m_stateNodes[(int)eState.TAKING_DAMAGE].SetActive( eState.TAKING_DAMAGE == m_state );
	}
}
