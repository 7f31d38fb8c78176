/*
 * Passes player shots to the Health component after applying a difficulty-based damage scale, and
 * limits skill shots to one per second. Awake works out the scale and copies it onto a
 * CanBeAttackedByEnemy component, adding one if it is missing, so both kinds of attack use the
 * same factor.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
class CanBeShotByPlayer : MonoBehaviour {
	Health m_health;
	
	public bool m_alwaysAccurate = false;

	/// <summary>
	/// Starting far in the past lets the first skill shot pass the one-second check at once.
	/// OnEnable sets it back here so a re-enabled object starts fresh.
	/// </summary>
	float m_timeOfLastSkillShot = -1000.0f;
	
	// difficulty scaling
	public float m_startDamageScale = -1.0f;
	public float m_endDamageScale = -1.0f;
	public float m_damageScale = 1.0f;
	
	public bool m_canTakeSkillShots = true;

	public bool m_canBeMeleed = true;
	public bool m_allowAutoTargeting = true;

	void Awake()
	{
		m_health = gameObject.GetComponent<Health>();
		
		// A positive start scale turns on interpolation by mission progression. For example, start
		// 0.5, end 1.5 and progression 0.5 give 1.0. Mathf.Lerp clamps the progression to 0..1.
		// Otherwise the inspector value of m_damageScale is kept.
		if( m_startDamageScale > 0.0f )
		{
			m_damageScale = Mathf.Lerp( m_startDamageScale, m_endDamageScale, CurrentMissionSetup.Instance().GetProgressionLevel() );
		}
		
		CanBeAttackedByEnemy attacked = gameObject.GetComponent<CanBeAttackedByEnemy>();
		if( attacked == null )
		{
			attacked = gameObject.AddComponent<CanBeAttackedByEnemy>();
		}
		
		attacked.m_damageScale = m_damageScale;
	}
	
	void OnEnable()
	{
		m_timeOfLastSkillShot = -1000.0f;
	}
	
	public float Damage( Vector3 hitPosition, Vector3 hitTangent, GameObject attackingObject, float damage, bool causedByPlayer )
	{
		return m_health.Damage( hitPosition, hitTangent, attackingObject, damage * m_damageScale, causedByPlayer );
	}
	
	public bool IsDead()
	{
		return m_health.IsDead();
	}
	
	public bool CanTakeSkillShot()
	{
		// True only when more than one second has passed since OnSkillShot last ran.
		return m_canTakeSkillShots && ( Time.time - m_timeOfLastSkillShot ) > 1.0f;
	}
	
	public void OnSkillShot()
	{
		m_timeOfLastSkillShot = Time.time;
	}
}
