/*
 * Passes explosion damage on to the sibling Health component, which RequireComponent makes sure is
 * present. Damage caused by the player is scaled and then capped, while damage caused by anything
 * else is only scaled.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
class CanBeDamagedByExplosion : MonoBehaviour {
	Health m_health;
	
	public float m_damagedByPlayerScale = 1.0f;
	public float m_damagedByEnemyScale = 1.0f;
	public float m_maxDamagedByPlayer = 100.0f;
	
	void Awake()
	{
		m_health = gameObject.GetComponent<Health>();
	}
	
	void OnApplyDifficultyScale( float scale )
	{
		
	}
	
	public bool IsDead()
	{
		return m_health.IsDead();
	}
	
	public float DamageAndKick( Vector3 hitPoint, Vector3 hitNormal, float damage, Vector3 knockBackImpulse, bool playerCreated )
	{
		if( playerCreated )
		{
			// The scale is applied before the cap. With scale 2 and cap 100, a 60-point blast
			// gives min(120, 100) = 100.
			return m_health.Damage( hitPoint, hitNormal, gameObject, Mathf.Min( damage * m_damagedByPlayerScale, m_maxDamagedByPlayer ), playerCreated );
		}
		else
		{
			return m_health.Damage( hitPoint, hitNormal, gameObject, damage * m_damagedByEnemyScale, playerCreated );
		}
	}
}
