/*
 * Computes a per-frame spread multiplier for an automatic gun and writes the resulting spread to
 * SoldierGunState.m_accuracy. OnApplySpec loads the stats and base spread, and Start reads both,
 * so the spec has to be applied before Start runs. Update multiplies curve values for target
 * distance, sustained firing, movement, and how far a slowly turning tracked direction lags behind
 * the target.
 */
using UnityEngine;

public class AutomaticGunAccuracy : MonoBehaviour
{
	public const float MIN_DISTANCE = 10.0f;
	
	PlayerState m_playerState;
	Rigidbody m_soldierRigidBody;
	SoldierGunState m_gunState;
	AutomaticGunAccuracyStats m_stats;
	float m_baseAccuracy;
	
	float m_timeFiring;
	float m_accuracyScale;
	Vector3 m_direction = Vector3.forward;
	float m_maxDirectionAccuaracyScale = 1.0f;
	float m_directionRotateSpeed = 1.0f;
	
	void Start()
	{
		m_playerState = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerState)) as PlayerState;
		m_soldierRigidBody = m_playerState.rigidbody;
		m_gunState = gameObject.GetComponent<SoldierGunState>();
		// The best accuracy is the base spread scaled by the distance curve at a fixed 15 units.
		m_gunState.m_bestAccuracy = m_baseAccuracy * m_stats.m_distanceScale.Evaluate(15.0f);
	}
	
	void OnEnable()
	{
		m_direction = transform.forward;
	}

	void OnApplySpec(GunStats.UpdateGunSpecData gunSpecData)
	{
		m_stats = gunSpecData.m_statsGO.GetComponent<AutomaticGunAccuracyStats>();
		m_baseAccuracy = m_stats.GetBaseAccuracy(gunSpecData.m_gunStats, gunSpecData.m_accuracySkill);
        m_maxDirectionAccuaracyScale = m_stats.GetMaxDirectionAccuaracyScale(gunSpecData.m_gunStats, gunSpecData.m_accuracySkill);
		m_directionRotateSpeed = m_stats.GetDirectionRotateSpeed(gunSpecData.m_gunStats, gunSpecData.m_accuracySkill);
	}
	
	public float GetAccuracy()
	{		
		// Gives a uniform value between minus and plus the base spread, scaled by the multiplier
		// from the latest Update.
		return Random.Range(-m_baseAccuracy, m_baseAccuracy) * m_accuracyScale;
	}
	
	public float GetBaseAccuracy()
	{
		return m_baseAccuracy;
	}
	
	void Update()
	{
		if (m_gunState.m_shooting)
		{
			m_timeFiring += Time.deltaTime;
			// Capped at the curve's last level so a long burst stops growing; when not shooting,
			// firing time drains at m_fireTimeReduceSpeed and stops at zero.
			m_timeFiring = Mathf.Min(m_timeFiring, m_stats.m_fireTimeToAccuracyScale.m_maxLevel);
		}
		else
		{
			m_timeFiring -= Time.deltaTime * m_stats.m_fireTimeReduceSpeed;
			m_timeFiring = Mathf.Max(m_timeFiring, 0.0f);
		}
		
		Vector3 targetDir = (m_playerState.m_desiredShootingTarget - m_playerState.transform.position);
		Vector3 targetNormal = targetDir.normalized;
		// The dot with its own normal is the target distance, and anything closer is treated as 10
		// units away.
		float targetDist = Mathf.Max(MIN_DISTANCE, Vector3.Dot(targetNormal, targetDir));
		
		float distScale = m_stats.m_distanceScale.Evaluate(targetDist);
		float fireTimeScale = m_stats.m_fireTimeToAccuracyScale.Evaluate(m_timeFiring);
		
		float movingScale = 1.0f;
		float timeToTurn = 1.0f;
		float rigidBodySqrMag = m_soldierRigidBody.velocity.sqrMagnitude;
		// A squared speed above 1 means moving faster than 1 unit per second.
		if (rigidBodySqrMag > 1.0f)
		{
			if (m_playerState.IsWantingToAim())
			{
				movingScale = m_stats.m_aimingMovingAccuracyScale;
				timeToTurn = 0.9f;
			}
			else
			{
				movingScale = m_stats.m_movingAccuracyScale;
				timeToTurn = 0.8f;
			}
		}
		else
		{
			if (m_playerState.IsWantingToAim())
			{
				timeToTurn = 1.25f;
			}
		}


		
		// The angle as a 0..1 fraction: at 90 degrees it is 0.5, so with a max scale of 2,
		// dirScale is 2 and the turn rate is multiplied by 1.5.
		float dot = Vector3.Angle(m_direction, targetNormal)/180.0f;
		float dirScale = dot;
		
		dirScale = 1.0f + (dirScale * m_maxDirectionAccuaracyScale);
		
		m_accuracyScale = distScale * fireTimeScale * movingScale * dirScale;
		
		timeToTurn *= Mathf.Lerp(1.0f, 2.0f, dot);
		// Turns at most timeToTurn * rotate speed * pi radians per second; with both at 1, that is
		// half a turn per second.
		m_direction = Vector3.RotateTowards(m_direction, targetNormal, timeToTurn * m_directionRotateSpeed * Mathf.PI * Time.deltaTime, float.MaxValue);
		
		m_gunState.m_accuracy = m_accuracyScale * m_baseAccuracy;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawLine(m_playerState.transform.position, m_playerState.transform.position + m_direction * MIN_DISTANCE);
	}
}
