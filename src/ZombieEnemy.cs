/*
 * Zombie AI driven by two callbacks registered with EnemyUpdateController while the object is
 * enabled. A round-robin update reads sight and moves through the eState machine: looking, chasing
 * a visible target, lost sight. A per-frame update for zombies in range steers toward the target
 * and runs the eAttackState cycle that deals damage. Collision, hurt, spawn, hit-animation and
 * difficulty messages change the same state fields. Chase time goes to ZombieEnemyController when
 * a chase ends or the zombie dies.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class ZombieEnemy : MonoBehaviour
{
	/// <summary>
	/// The attack cycle within a chase. CHASING lasts until the zombie touches the target.
	/// ATTACKING lasts up to 2 s or until the per-attack damage budget is spent. RESTING lasts
	/// m_timeBetweenAttacks, then the cycle returns to CHASING.
	/// </summary>
	private enum eAttackState
	{
		CHASING,
		RESTING,
		ATTACKING,
	}

	private enum eState
	{
		LOOKING_FOR_PREY,
		CHASING_VISIBLE_PREY,
		LOST_SIGHT_OF_PREY
	}

	/// <summary>
	/// Used both as the interval between wander targets and as the minimum time before switching to
	/// a different visible target.
	/// </summary>
	private const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f;
	/// <summary>
	/// Seconds without a sighting after which a zombie in LOST_SIGHT_OF_PREY goes back to
	/// wandering.
	/// </summary>
	private const float TIME_TO_LOSE_INTEREST_IN_LOST_TARGET = 7.0f;

	private float m_timeStartedAttackingCurrentObject = -1000.0f;
	private float m_timeObjectWasLastSeen = -TIME_TO_CHANGE_WANDER_TARGET;
	private float m_timeStartedChasingPrey = -1000.0f;
	private float m_nextTargetPositionChangeTime = 0.0f;
	/// <summary>
	/// Damage left in the current attack; refilled to m_maxDamagePerAttack when a rest ends.
	/// </summary>
	private float m_maxAllowedDamage = 0.1f;
	/// <summary>
	/// Once health falls below this, a hit reaction is picked and the threshold drops to 0.
	/// </summary>
	private float m_healthToApplyHitReaction = 0.5f;

	private CanBeShotByPlayer m_canBeShot = null;
	private CanBeAttackedByEnemy m_objectToAttack = null;
	private Health m_health = null;
	private EnemySight m_sight = null;
	private CharacterSteering m_steering = null;
	private Enemy m_enemy = null;
	public Rigidbody m_rigidBody = null;
	/// <summary>
	/// 0 means no hit reaction, and 1 or 2 selects one. OnHitFinished resets it to 0.
	/// </summary>
	private int m_hitSequence = 0;
	private bool m_isAttacking = false;
	private bool m_isMovementPaused = false;
	private eState m_state = eState.LOOKING_FOR_PREY;
	private eAttackState m_attackState = eAttackState.CHASING;
	private float m_attackTimer = 0.0f;
	/// <summary>
	/// Set while touching the target, so damage applies even at 1 unit or more; cleared after each
	/// damage tick and when a rest ends.
	/// </summary>
	private bool m_collidingWithEnemy = false;

	public float m_damagePerSecond = 0.5f;
	public float m_maxDamagePerAttack = 0.1f;
	public float m_timeBetweenAttacks = 1f;
	public float m_attackSpeed = 5f;
	public float m_maxAttackSpeed = 10f;

	public float m_hardcoreDamagePerSecond = 0.5f;
	public float m_hardcoreMaxDamagePerAttack = 0.1f;
	public float m_hardcoreAttackSpeed = 5f;

	private void Awake()
	{
	}

	private void OnEnable()
	{
		m_health = gameObject.GetComponent<Health>();
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_canBeShot = gameObject.GetComponent<CanBeShotByPlayer>();
		m_rigidBody = rigidbody;
		m_enemy = gameObject.GetComponent<Enemy>();

		// Run speed is drawn between 80% and 100% of the attack speed, so 4 to 5 for the default
		// of 5.
		m_steering.m_runSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
		m_maxAllowedDamage = m_maxDamagePerAttack;
		SetStateAndMoveSpeed(eState.LOOKING_FOR_PREY);
		m_objectToAttack = null;
		m_isMovementPaused = false;
		m_hitSequence = 0;
		Vector3 targetPosition = transform.position;
		// The first wander target is a random point up to 100 units away on each horizontal axis.
		targetPosition.x += Random.Range(-100f, 100f);
		targetPosition.z += Random.Range(-100f, 100f);
		m_steering.SetTargetPosition(targetPosition);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		// Removed again in OnDisable and OnKilled, so the callbacks stop when the zombie is
		// disabled or dies.
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(this.UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(this.UpdateInRangePerFrame));
	}

	private void OnDisable()
	{
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(this.UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(this.UpdateInRangePerFrame));
		ZombieEnemyController.Instance().Remove(this);
	}

	private void OnApplyDifficultyScale(float scale)
	{
		// In hardcore mode the hardcore values replace the base ones and the rest time is halved
		// before the difficulty curves scale them; each call halves and scales again.
		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_attackSpeed = m_hardcoreAttackSpeed;
			m_damagePerSecond = m_hardcoreDamagePerSecond;
			m_maxDamagePerAttack = m_hardcoreMaxDamagePerAttack;
			m_timeBetweenAttacks *= 0.5f;
		}

		m_attackSpeed *= DifficultySettings.Instance().m_zombieAttackSpeedFactor.Evaluate(scale);
		m_damagePerSecond *= DifficultySettings.Instance().m_zombieDamageFactor.Evaluate(scale);
		// Scales the per-attack maximum used for refills and the remaining budget of the current
		// attack.
		m_maxDamagePerAttack *= DifficultySettings.Instance().m_zombieMaxDamageFactor.Evaluate(scale);
		m_maxAllowedDamage *= DifficultySettings.Instance().m_zombieMaxDamageFactor.Evaluate(scale);
		// Attack speed is capped after scaling: 5 × 2.4 = 12 becomes 10 with the default cap.
		m_attackSpeed = Mathf.Min(m_attackSpeed, m_maxAttackSpeed);
		m_canBeShot.m_damageScale *= DifficultySettings.Instance().m_zombiePlayerBulletFactor.Evaluate(scale);
		// Run speed is drawn again from the scaled attack speed.
		m_steering.m_runSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
	}

	private void OnKilled(bool causedByPlayer)
	{
		m_objectToAttack = null;
		m_state = eState.LOOKING_FOR_PREY;
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(this.UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(this.UpdateInRangePerFrame));
		m_enemy.m_forceInRangeUpdate = false;

		// Only a chase in progress (start time above 0) adds its duration before the timer is
		// reset.
		if (m_timeStartedChasingPrey > 0.0f)
		{
			ZombieEnemyController.Instance().AddChaseTime(Time.time - m_timeStartedChasingPrey);
		}
		m_timeStartedChasingPrey = -1000.0f;
	}

	public bool IsAttacking()
	{
		return m_isAttacking;
	}

	public int GetHitSequence()
	{
		return m_hitSequence;
	}

	public bool IsDead()
	{
		return m_health.IsDead();
	}

	public void UpdateInRangePerFrame()
	{
		// While a hit reaction plays, movement is paused in short steps and no chase or attack
		// logic runs.
		if (m_isMovementPaused)
		{
			m_steering.PauseMovement(0.05f);
			return;
		}

		m_isAttacking = false;
		if (m_state == eState.CHASING_VISIBLE_PREY)
		{
			// Unit direction to the target; its negation is passed as the hit direction.
			Vector3 direction = m_objectToAttack.transform.position - transform.position;
			float distanceToPrey = direction.magnitude;
			direction *= 1.0f/distanceToPrey;
			Vector3 preyPosition = m_objectToAttack.transform.position;

			if (m_attackState == eAttackState.CHASING)
			{
				// While chasing, the timer is held at 2 s, which becomes the attack window once
				// contact switches to ATTACKING.
				m_attackTimer = 2f;
			}
			else if (m_attackState == eAttackState.ATTACKING)
			{
				m_attackTimer -= Time.deltaTime;
				if (m_attackTimer > 0f && m_maxAllowedDamage > 0f)
				{
					if (distanceToPrey < 1f || m_collidingWithEnemy)
					{
						m_steering.PauseMovement(0.5f);
						// Damage per frame is damage per second × deltaTime, capped by the budget
						// left. At 0.5 × 0.02 = 0.01 a frame, a 0.1 budget lasts 10 frames of
						// contact.
						float damage = Mathf.Min(m_maxAllowedDamage, m_damagePerSecond * Time.deltaTime);
						m_maxAllowedDamage -= damage;
						m_objectToAttack.Damage(preyPosition, -direction, gameObject, damage);
						m_isAttacking = true;
						m_collidingWithEnemy = false;
					}
				}
				else
				{
					// The window has run out or the budget is spent, so the zombie rests for
					// m_timeBetweenAttacks.
					m_attackState = eAttackState.RESTING;
					m_attackTimer = m_timeBetweenAttacks;
				}
			}
			else
			{
				m_attackTimer -= Time.deltaTime;
				// After the rest, the budget is refilled and the zombie chases until it touches
				// the target again.
				if (m_attackTimer < 0f)
				{
					m_attackState = eAttackState.CHASING;
					m_maxAllowedDamage = m_maxDamagePerAttack;
					m_collidingWithEnemy = false;
				}
			}

			m_steering.ChangeTargetPosition(preyPosition);
		}
		// Steering advances every frame, whatever the state.
		m_steering.UpdateCharacter(Time.deltaTime);
	}

	public void UpdateOwnedRoundRobin()
	{
		UpdateState();

		if (m_state == eState.LOOKING_FOR_PREY && 
			Time.time > m_nextTargetPositionChangeTime)
		{
			CalculateNewWanderTarget();
		}
	}

	private void UpdateState()
	{
		CanBeAttackedByEnemy objectInSight = m_sight.GetClosestAttackableInSight(m_state == eState.CHASING_VISIBLE_PREY);
		if (m_state == eState.LOOKING_FOR_PREY ||
			m_state == eState.LOST_SIGHT_OF_PREY)
		{
			if (objectInSight != null)
			{
				AudioManager.Instance().SpottedByZombie();
				
				m_objectToAttack = objectInSight;
				m_attackState = eAttackState.CHASING;
				SetStateAndMoveSpeed(eState.CHASING_VISIBLE_PREY);
				m_timeObjectWasLastSeen = Time.time;
				m_timeStartedAttackingCurrentObject = Time.time;
				m_steering.SetTargetPosition(m_objectToAttack.transform.position);

				AudioManager.Instance().OnZombieAttack();
			}
			else if (m_state == eState.LOST_SIGHT_OF_PREY)
			{
				// Gives up when steering has no target left or after 7 s without a sighting, then
				// picks a wander target.
				if (!m_steering.HasTarget() ||
					Time.time - m_timeObjectWasLastSeen > TIME_TO_LOSE_INTEREST_IN_LOST_TARGET)
				{
					CalculateNewWanderTarget();
					SetStateAndMoveSpeed(eState.LOOKING_FOR_PREY);
				}
			}

		}
		else if (m_state == eState.CHASING_VISIBLE_PREY)
		{
			// The chase ends when sight finds nothing or the target is inactive in the hierarchy.
			if (objectInSight == null ||
				!m_objectToAttack.gameObject.activeInHierarchy)
			{
				m_objectToAttack = null;
				SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
			}
			else
			{
				m_timeObjectWasLastSeen = Time.time;
			}

			// A different visible target replaces the current one only when more than 5 s have
			// passed since the current one was taken.
			if (objectInSight != null &&
				objectInSight != m_objectToAttack &&
				Time.time - m_timeStartedAttackingCurrentObject > TIME_TO_CHANGE_WANDER_TARGET)
			{
				m_timeStartedAttackingCurrentObject = Time.time;
				m_objectToAttack = objectInSight;
				m_steering.SetTargetPosition(m_objectToAttack.transform.position);
			}
		}
	}

	public void CalculateNewWanderTarget()
	{
		// The next wander point is 100 units away within ±30° of the zombie's facing.
		Vector3 direction = Quaternion.Euler(0f, Random.Range(-30f, 30f), 0f) * transform.forward;
		m_steering.SetTargetPosition(transform.position + direction * 100f);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only a wandering zombie that has a steering target is deflected when it hits world
		// geometry.
		if (m_state == eState.LOOKING_FOR_PREY &&
			collision.gameObject.layer == LayerManager.m_worldLayerBit &&
			m_steering.HasTarget())
		{
			HandleCollision(collision.contacts[0].point, collision.contacts[0].normal);
		}
	}

	private void OnCollisionStay(Collision collision)
	{
		if (m_objectToAttack != null &&
			collision.gameObject == m_objectToAttack.gameObject)
		{
			m_collidingWithEnemy = true;
			if (m_state == eState.CHASING_VISIBLE_PREY && m_attackState == eAttackState.CHASING)
			{
				m_attackState = eAttackState.ATTACKING;
			}
		}
	}

	private void HandleCollision(Vector3 point, Vector3 normal)
	{
		// Normals with |y| above 0.1 count as ground or ceiling and are skipped; only wall-like
		// contacts deflect.
		if (normal.y > 0.1f ||
			normal.y < -0.1f)
		{
			// don't care about ground plane.
			return;
		}

		Vector3 nextTargetPosition = m_steering.GetNextWayPointPosition();
		// A waypoint behind the wall (negative dot with the normal) is mirrored across the wall
		// plane. An offset of (0,0,-3) against normal (0,0,1) gives a dot of -3, and the point
		// moves +6 along z to an offset of (0,0,3).
		float dotProduct = Vector3.Dot(nextTargetPosition - transform.position, normal);
		if (dotProduct < 0f)
		{
			nextTargetPosition -= normal * (dotProduct  * 2f);
			m_steering.SetTargetPosition(nextTargetPosition);
		}
	}

	private void OnHurt(OnHurtParams info)
	{
		// An attacker that can itself be attacked becomes the target if there is none or if it is
		// closer, compared by squared distance. Any such attacker switches the zombie to chasing.
		CanBeAttackedByEnemy attacker = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();

		if (attacker != null)
		{
			if (m_objectToAttack != attacker)
			{
				Vector3 myPosition = transform.position;
				if (m_objectToAttack == null || 
					(myPosition - attacker.transform.position).sqrMagnitude < (myPosition - m_objectToAttack.transform.position).sqrMagnitude)
				{
					m_steering.SetTargetPosition(info.m_attacker.transform.position);
					m_objectToAttack = attacker;
				}
			}
			SetStateAndMoveSpeed(eState.CHASING_VISIBLE_PREY);
			m_timeObjectWasLastSeen = Time.time;
		}
		else if (m_state == eState.LOOKING_FOR_PREY)
		{
			// An attacker that cannot be attacked draws a wandering zombie toward its position in
			// the lost-sight state.
			SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
			m_timeObjectWasLastSeen = Time.time;
			m_steering.SetTargetPosition(info.m_attacker.transform.position);
		}

		if (m_health.GetHealth() < m_healthToApplyHitReaction)
		{
			// The integer Random.Range excludes its maximum, so the sequence is 1 or 2.
			m_hitSequence = Random.Range(1, 3);
			m_healthToApplyHitReaction = 0f;
		}
	}

	private void OnSpawn(List<Vector3> path)
	{
		SetStateAndMoveSpeed(eState.LOST_SIGHT_OF_PREY);
		m_steering.Run();
		m_steering.ClearPath();
		m_steering.AddWayPoints(path);
		// A last-seen time 1000 s ahead keeps the 7 s timeout from ending the lost state, so it
		// ends only when steering runs out of target. Sight range is widened to 1000.
		m_timeObjectWasLastSeen = Time.time + 1000f;
		m_sight.m_distance = 1000.0f;
		m_enemy.m_forceInRangeUpdate = true;
	}

	private void SetStateAndMoveSpeed(eState state)
	{

		// Leaving the chase reports its duration, and entering it records the start time.
		// LOST_SIGHT_OF_PREY leaves the gait unchanged.
		if (state != eState.CHASING_VISIBLE_PREY &&
			m_state == eState.CHASING_VISIBLE_PREY)
		{
			if (m_timeStartedChasingPrey > 0.0f)
			{
				ZombieEnemyController.Instance().AddChaseTime(Time.time - m_timeStartedChasingPrey);
			}
			m_timeStartedChasingPrey = -1000.0f;
		}
		else if (state == eState.CHASING_VISIBLE_PREY &&
			m_state != eState.CHASING_VISIBLE_PREY)
		{
			m_timeStartedChasingPrey = Time.time;
		}
 		
		m_state = state;
		if (m_state == eState.LOOKING_FOR_PREY)
		{
			m_steering.Walk();
		}
		else if (m_state == eState.CHASING_VISIBLE_PREY)
		{
			m_steering.Run();
		}
	}

	private void OnHitStarted()
	{
		m_isMovementPaused = true;
	}

	private void OnHitFinished()
	{
		m_isMovementPaused = false;
		m_hitSequence = 0;
	}
}
