/*
 * Drives a charging enemy through six states. It idles and turns toward a target, winds up while
 * slowly tracking it, charges with acceleration and steering, commits to an attack, brakes to a
 * stop, then cools down before looking again. Targets come from the child EnemySight in
 * UpdateOwnedRoundRobin, while UpdateInRangePerFrame moves the Rigidbody; both are registered with
 * EnemyUpdateController while enabled and alive. Most transitions go through SwitchState, and
 * OnCollisionEnter deals damage and can cut a charge short. Public per-frame flags report wind-up
 * and attack starts until LateUpdate clears them.
 */
using UnityEngine;

public class BullEnemy : MonoBehaviour
{
	public float		m_damagePerHit = 1.0f;
	public float		m_idleTurnSpeed = 90.0f;
	/// <summary>
	/// Half-angle in degrees of the cone the target must be inside before the idle turn hands over
	/// to wind-up.
	/// </summary>
	public float		m_idleMaxAngleChargeAtEnemy = 5.0f;
	
	public float		m_windUpTurnSpeed = 10.0f;
	public float		m_windUpTime = 2.0f;
	
	public float		m_chargeTurnSpeed = 90.0f;
	public float		m_chargeInitialSpeed = 5.0f;
	public float		m_chargeMaxSpeed = 10.0f;
	public float		m_chargeAcceleration = 20.0f;
	/// <summary>
	/// Seconds from entering ATTACKING until contact; together with m_timeToComeToStop it sets both
	/// how far ahead the charge commits and how long the attack may last.
	/// </summary>
	public float		m_timeFromAnimStartToContact = 1.0f;
	public float		m_timeToComeToStop = 0.25f;
	public float		m_cooldownMinTime = 0.75f;
	/// <summary>
	/// The cooldown is lerped between the min and max times by how fast the last charge got (see
	/// SwitchState).
	/// </summary>
	public float		m_cooldownMaxTime = 2.0f;
		
	/// <summary>
	/// Radius used when scanning the charge path for walls or attackables.
	/// </summary>
	private const float	SPHERECAST_RADIUS = 0.75f;

	private enum eState
	{
		IDLE,
		WIND_UP,
		CHARGING,
		ATTACKING,
		COME_TO_STOP,
		COOLDOWN,
	};
	private eState		m_state;
	private EnemySight	m_sight;
	
	/// <summary>
	/// Point the charge aims at: set to the target's position each idle frame, or to a wall hit
	/// point during a charge, and measured against in CHARGING and ATTACKING.
	/// </summary>
	private Vector3		m_targetPosition = Vector3.zero;
	private Vector3		m_targetDirection = Vector3.forward;

	/// <summary>
	/// Only refreshed by the sight search while IDLE, so it stays fixed through wind-up and charge
	/// unless the path scan replaces or clears it.
	/// </summary>
	private CanBeAttackedByEnemy m_objectToAttack;
	
	[HideInInspector] public Rigidbody m_rigidBody;

	/// <summary>
	/// Set when ATTACKING or WIND_UP is entered and cleared in LateUpdate, so they read true for
	/// the rest of the frame in which the switch happened.
	/// </summary>
	private bool		m_attackedEnemyThisFrame;
	private bool		m_windUpThisFrame;
	private float		m_timeInState;
	/// <summary>
	/// Squared peak speed of the current charge, seeded when wind-up ends and raised by
	/// AccelerateTowardsMaxSpeed; it sets the cooldown length.
	/// </summary>
	private float		m_maxSpeedSqReached;
	/// <summary>
	/// Computed on entering COME_TO_STOP as speed / m_timeToComeToStop, so the velocity reaches
	/// zero just as the stop time ends.
	/// </summary>
	private float		m_comeToRestDeceleration;
	private float		m_cooldownTime;

	void Awake()
	{
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody;
	}
	
	void OnEnable()
	{
		// Without a controller instance nothing is registered, and neither update method runs.
		if(EnemyUpdateController.Instance() != null)
		{
			EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
			EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
		}
	}

	void OnDisable()
	{
		// A disabled object gets no LateUpdate, so the flag is cleared here instead.
		m_attackedEnemyThisFrame = false;
		
		if(EnemyUpdateController.Instance() != null)
		{
			EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
			EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
		}
	}

	void OnKilled(bool causedByPlayer)
	{
		// Resets to IDLE with no target and unregisters both callbacks, so no update runs after
		// death even if the object stays enabled.
		m_state = eState.IDLE;
		m_objectToAttack = null;
		m_attackedEnemyThisFrame = false;
		m_windUpThisFrame = false;
		
		if(EnemyUpdateController.Instance() != null)
		{
			EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
			EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
		}
	}

	/// <summary>
	/// Scales the fields in place, so repeated calls would compound; Enemy.ApplyDifficultyScale
	/// sends this message only once. Hardcore first adds 10%, then each curve value is multiplied
	/// in: with a curve value of 1.2, a max speed of 10 becomes 12, or 13.2 in hardcore.
	/// </summary>
	void OnApplyDifficultyScale(float scale)
	{	
		if( InGameProgressionData.Instance().IsHardcoreMode() )
		{
			m_chargeMaxSpeed *= 1.1f;
			m_damagePerHit *= 1.1f;
		}
		
		m_chargeMaxSpeed *= DifficultySettings.Instance().m_bullAttackSpeedFactor.Evaluate(scale);
		m_damagePerHit *= DifficultySettings.Instance().m_bullDamageFactor.Evaluate(scale);
		// Both cooldown bounds use the same factor, so their ratio is kept.
		m_cooldownMinTime *= DifficultySettings.Instance().m_bullTimeBetweenChargesFactor.Evaluate(scale);
		m_cooldownMaxTime *= DifficultySettings.Instance().m_bullTimeBetweenChargesFactor.Evaluate(scale);
		
		// Incoming player bullet damage is scaled on the sibling CanBeShotByPlayer component.
		CanBeShotByPlayer bulletHit = gameObject.GetComponent<CanBeShotByPlayer>();
		bulletHit.m_damageScale *= DifficultySettings.Instance().m_bullPlayerBulletFactor.Evaluate(scale);
	}

	/// <summary>
	/// Searches only while IDLE. Passing whether a target is already held lets EnemySight skip its
	/// spotting throttle and crowding penalty for a bull that already has one.
	/// </summary>
	void UpdateOwnedRoundRobin()
	{
		switch(m_state)
		{
		case eState.IDLE:
		{
			m_objectToAttack = m_sight.GetClosestAttackableInSight(m_objectToAttack != null);
		}
		break;
		}
	}

	void UpdateInRangePerFrame()
	{
		// m_timeInState counts time since the last SwitchState; every timed transition below
		// compares against it.
		m_timeInState += Time.deltaTime;
	
		switch(m_state)
		{
		case eState.IDLE:
		{
			// Pinned to zero each idle frame, so any push from physics is undone.
			m_rigidBody.velocity = Vector3.zero;
		
			if( m_objectToAttack != null )
			{
				m_targetPosition = m_objectToAttack.transform.position;
				m_targetDirection = (m_targetPosition - transform.position).normalized;
				
				// A zero magnitude delta makes RotateTowards only turn, keeping forward at unit
				// length; at 90 degrees per second and 60 frames per second each step is 1.5
				// degrees.
				float turnAngle = Mathf.Deg2Rad * m_idleTurnSpeed * Time.deltaTime;
				transform.forward = Vector3.RotateTowards(transform.forward, m_targetDirection, turnAngle, 0.0f);
				
				// Charges once the remaining angle is under the threshold: with 5 degrees the dot
				// product must exceed cos 5°, about 0.9962.
				if( Vector3.Dot(m_targetDirection, transform.forward) > Mathf.Cos(Mathf.Deg2Rad * m_idleMaxAngleChargeAtEnemy) )
				{
					AudioManager.Instance().OnBullAttack();
					SwitchState(eState.WIND_UP);
				}
			}
		}
		break;
		case eState.WIND_UP:
		{
			m_rigidBody.velocity = Vector3.zero;
			
			// The target is set here, because WIND_UP is only entered from IDLE with a target and
			// the sight search does not run in this state.
			Vector3 objectToAttackPos = m_objectToAttack.transform.position;
			Vector3 newDirection = (objectToAttackPos - transform.position);

			float turnAngle = Mathf.Deg2Rad * m_windUpTurnSpeed * Time.deltaTime;
			transform.forward = Vector3.RotateTowards(transform.forward, newDirection, turnAngle, 0.0f);
			
			// The facing at the end of wind-up becomes the charge direction used by
			// AccelerateTowardsMaxSpeed.
			m_targetDirection = transform.forward;
			
			if( m_timeInState > m_windUpTime )
			{
				SwitchState(eState.CHARGING);
				// The initial speed is applied after SwitchState and also seeds the peak speed
				// used for the cooldown.
				m_rigidBody.velocity = m_targetDirection * m_chargeInitialSpeed;
				m_maxSpeedSqReached = m_chargeInitialSpeed * m_chargeInitialSpeed;
			}
		}
		break;
		case eState.CHARGING:
		{
			Vector3 objectToAttackPos = m_objectToAttack.transform.position;
			float turnAngle = Mathf.Deg2Rad * m_chargeTurnSpeed * Time.deltaTime;
			
			Vector3 newDirection = objectToAttackPos - transform.position;
			
			transform.forward = Vector3.RotateTowards(transform.forward, newDirection, turnAngle, 0.0f);
			// The velocity turns by the same angle as the facing and keeps its speed, so steering
			// does not slow the charge.
			m_rigidBody.velocity = Vector3.RotateTowards(m_rigidBody.velocity, newDirection, turnAngle, 0.0f);
			m_targetDirection = transform.forward;
			
			AccelerateTowardsMaxSpeed();
			
			// Both distances are projected onto the facing. Taking the larger one means the attack
			// starts only when both the target's current position and the remembered aim point are
			// in range.
			float distanceToTarget = Vector3.Dot(transform.forward, objectToAttackPos - transform.position);
			float distanceToTargetPosition = Vector3.Dot(transform.forward, m_targetPosition - transform.position);
			float distToTargetMax = Mathf.Max(distanceToTarget, distanceToTargetPosition);
			float currentSpeed = m_rigidBody.velocity.magnitude;
			
			// Distance from committing to contact: full speed for (contact time - stop time), then
			// half speed on average while braking linearly; with the defaults at 10 units/s this
			// is 0.75*10 + 0.25*0.5*10 = 8.75 units.
			float distToAttack = (m_timeFromAnimStartToContact - m_timeToComeToStop) * currentSpeed + m_timeToComeToStop * 0.5f * currentSpeed;
			
			// If target is within attack range, we're good to go
			if( distToTargetMax <= distToAttack )
			{
				SwitchState(eState.ATTACKING);
			}
			// Otherwise scan ahead to see if there's anything in our path, that we should hit
			else
			{
				Ray charge = new Ray(transform.position, transform.forward);
				RaycastHit outHit;
			
				// The scan reaches exactly the attack distance, so only things the bull would
				// reach before stopping trigger an early attack.
				if( Physics.SphereCast(charge, SPHERECAST_RADIUS, out outHit, distToAttack, LayerManager.m_solidWorldLayers | LayerManager.m_enemyAttackableLayers) )
				{
					// By default we attack at where we hit, unless we hit an enemy
					if( (1 << outHit.transform.gameObject.layer & LayerManager.m_solidWorldLayers) != 0 )
					{
						// The aim point becomes the hit point along the facing and the object is
						// dropped, so ATTACKING uses its point branch.
						m_targetPosition = transform.position + transform.forward * outHit.distance;
						m_objectToAttack = null;
					}
					else
					{
						// Null if the hit object has no CanBeAttackedByEnemy; ATTACKING then
						// measures to m_targetPosition.
						m_objectToAttack = outHit.transform.GetComponent<CanBeAttackedByEnemy>();
					}
					SwitchState(eState.ATTACKING);
				}
			}
		}
		break;
		case eState.ATTACKING:
		{
			// Hit detection is handled on a collision. This just decides when to stop
			AccelerateTowardsMaxSpeed();
			
			// Braking may start early only inside the attack window, which is the first 0.75 s
			// with the defaults.
			if( m_timeInState < m_timeFromAnimStartToContact - m_timeToComeToStop )
			{										
				float currentSpeed = m_rigidBody.velocity.magnitude;
				// Braking distance under linear deceleration over the stop time, e.g. 0.25*0.5*10
				// = 1.25 units at 10 units/s.
				float distToStop = m_timeToComeToStop * 0.5f * currentSpeed;
				
				if( m_objectToAttack != null )
				{
					Vector3 objectToAttackPos = m_objectToAttack.transform.position;
					float distanceToTarget = Vector3.Dot(transform.forward, objectToAttackPos - transform.position);
					
					if( distanceToTarget <= distToStop )
					{
						SwitchState(eState.COME_TO_STOP);
					}
				}
				else
				{
					Vector3 targetPosition = m_targetPosition;
					float distanceToTarget = Vector3.Dot(transform.forward, targetPosition - transform.position);
						
					if( distanceToTarget <= distToStop )
					{
						SwitchState(eState.COME_TO_STOP);
					}
				}
			}
			// Anim has run out, stop
			else
			{
				SwitchState(eState.COME_TO_STOP);
			}
		}
		break;
		case eState.COME_TO_STOP:
		{
			// Constant deceleration fixed on entry: 10 units/s over 0.25 s gives 40 units/s², so
			// the velocity hits zero as the stop time ends.
			m_rigidBody.velocity = Vector3.MoveTowards(m_rigidBody.velocity, Vector3.zero, Time.deltaTime * m_comeToRestDeceleration);
			
			if( m_timeInState > m_timeToComeToStop )
			{
				SwitchState(eState.COOLDOWN);
			}
		}
		break;
		case eState.COOLDOWN:
		{
			// Held still for the speed-dependent time set on entering COOLDOWN, then back to IDLE,
			// where the sight search resumes.
			m_rigidBody.velocity = Vector3.zero;
			
			if( m_timeInState > m_cooldownTime )
			{
				SwitchState(eState.IDLE);
			}
		}
		break;
		}
	}
	
	/// <summary>
	/// Pulls the velocity toward full charge speed along m_targetDirection by at most
	/// acceleration*deltaTime per call (20*0.016 ≈ 0.32 units/s per frame) and records the highest
	/// squared speed reached.
	/// </summary>
	void AccelerateTowardsMaxSpeed()
	{
		Vector3 targetVelocity = m_targetDirection * m_chargeMaxSpeed;
		m_rigidBody.velocity = Vector3.MoveTowards(m_rigidBody.velocity, targetVelocity, Time.deltaTime * m_chargeAcceleration);
		m_maxSpeedSqReached = Mathf.Max(m_maxSpeedSqReached, m_rigidBody.velocity.sqrMagnitude);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// COME_TO_STOP still counts as attacking, so a bull that is still sliding can deal damage.
		bool isAttacking = m_state == eState.CHARGING || m_state == eState.ATTACKING || m_state == eState.COME_TO_STOP;
		
		// A contact with no Rigidbody counts as static world; during an attack the bull goes
		// straight to COOLDOWN, skipping the braking phase.
		if( collision.rigidbody == null )
		{
			// Running into something static, stop
			if( isAttacking )
			{
				SwitchState(eState.COOLDOWN);
			}
			return;
		}
	
		// Damage only reaches objects on attackable layers that have CanBeAttackedByEnemy, and
		// only while attacking. Each new collision deals m_damagePerHit once, at the first
		// contact's point and normal.
		if( (1 << collision.gameObject.layer & LayerManager.m_enemyAttackableLayers) != 0 )
		{
			CanBeAttackedByEnemy canBeAttacked = collision.gameObject.GetComponent<CanBeAttackedByEnemy>();
			
			if( canBeAttacked == null )
			{
				return;
			}

			if( !isAttacking )
			{
				return;
			}
			
			canBeAttacked.Damage(collision.contacts[0].point, collision.contacts[0].normal, gameObject, m_damagePerHit);
		
			// A hit during CHARGING commits to ATTACKING so the usual stop logic runs; hits in
			// later states keep the current state.
			if( m_state == eState.CHARGING )
			{
				SwitchState(eState.ATTACKING);
			}
		}
	}

	/// <summary>
	/// Every transition resets m_timeInState. Entry work depends on the new state: a flag for
	/// wind-up and attack, a deceleration for braking, a cooldown length for COOLDOWN.
	/// </summary>
	void SwitchState(eState state)
	{
		m_state = state;
		m_timeInState = 0.0f;

		switch(m_state)
		{
		case eState.WIND_UP:
			m_windUpThisFrame = true;
			break;
		case eState.ATTACKING:
			m_attackedEnemyThisFrame = true;
			break;
		case eState.COME_TO_STOP:
			// Uses the speed at the moment braking starts.
			m_comeToRestDeceleration = m_rigidBody.velocity.magnitude / m_timeToComeToStop;
			break;
		case eState.COOLDOWN:
			// InverseLerp clamps to 0..1. With an initial speed of 5 and a max of 10, a peak of
			// 7.5 gives 0.5, so the cooldown is Lerp(0.75, 2.0, 0.5) = 1.375 s; a charge stopped
			// at low speed gets the minimum.
			float normalizedMaxSpeed = Mathf.InverseLerp(m_chargeInitialSpeed, m_chargeMaxSpeed, Mathf.Sqrt(m_maxSpeedSqReached));			
			m_cooldownTime = Mathf.Lerp(m_cooldownMinTime, m_cooldownMaxTime, normalizedMaxSpeed);
			break;
		}
	}
	
	void LateUpdate()
	{		
		m_attackedEnemyThisFrame = false;
		m_windUpThisFrame = false;
	}
	
	public bool HasAttackedEnemyThisFrame()
	{
		return m_attackedEnemyThisFrame;
	}
	
	public bool HasWindupThisFrame()
	{
		return m_windUpThisFrame;
	}
	
	/// <summary>
	/// Returns the idle turn rate in degrees per second only while IDLE with a target, otherwise 0.
	/// The sign follows the y of forward × toTarget: in Unity's left-handed frame a target to the
	/// right gives positive y, hence +m_idleTurnSpeed. The full rate is returned however small the
	/// remaining angle, and an exact zero cross product gives the negative value.
	/// </summary>
	public float GetAngularVelocityThisFrame()
	{
		if( m_state != eState.IDLE || m_objectToAttack == null )
		{
			return 0.0f;
		}
	
		Vector3 referenceCross = Vector3.Cross(transform.forward, m_objectToAttack.transform.position - transform.position);
		float cross = referenceCross.y;
	
		if( cross > 0.0f )
		{
			return m_idleTurnSpeed;
		}
		else
		{
			return -m_idleTurnSpeed;
		}
	}
}
