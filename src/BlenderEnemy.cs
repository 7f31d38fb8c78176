/*
 * Drives an enemy that wanders, chases the closest attackable object its EnemySight reports, and
 * searches where it last saw it, ramming the target to deal damage and then destroying itself.
 * EnemyUpdateController calls UpdateOwnedRoundRobin for sight checks and state changes and
 * UpdateInRangePerFrame for steering; both are registered in OnEnable. They share
 * m_targetPositions, whose index 0 is the point being steered toward and whose last entry is the
 * chase or search destination. OnHurt, OnSpawn, OnKilled and OnApplyDifficultyScale are message
 * handlers that rewrite this state from outside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlenderEnemy : MonoBehaviour {
	private const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f; 
	private const float WANDER_SPEED = 0.2f;

	/// <summary>
	/// ATTACKING homes in on the target; RETREAT_AND_FLANK heads for m_targetPositions[0] at speed
	/// 3 and turns back to ATTACKING on reaching it or on hitting a body without a rigidbody.
	/// </summary>
	enum eAttakState{
		ATTACKING,
		RETREAT_AND_FLANK
	}
	enum eState{
		LOOKING_FOR_PREY,
		CHASING_VISIBLE_PREY,
		LOST_SIGHT_OF_PREY,
	}
	
	/// <summary>
	/// Steering and UpdateState index this list without a count check, so it must never be empty;
	/// waypoints are popped only while more than one remains.
	/// </summary>
	private List<Vector3> m_targetPositions = new List<Vector3>( 16 ) ;
	private float m_nextTargetPositionChangeTime ;

	private CanBeAttackedByEnemy m_objectToAttack ;
	private float m_timeObjectWasLastSeen = -5.0f ;
	private float m_targetVelocityFactor ;

	private EnemySight m_sight ;

	public Rigidbody m_rigidBody ;

	public GameObject m_explosion ;

	public float m_attackSpeed = 5.0f ;
	public float m_damagePerHit = 0.25f ;

	/// <summary>
	/// In hardcore mode these replace m_attackSpeed and m_damagePerHit before difficulty scaling,
	/// discarding the random spread applied in Awake.
	/// </summary>
	public float m_hardcoreAttackSpeed = 5.0f;
	public float m_hardcoreDamagePerHit = 0.25f;

	public float m_minRunSpeedSq = 2.0f ;
	public float m_minSprintSpeedSq = 10.0f ;
	
	private eState m_state ;
	private eAttakState m_attackState ;
	private bool m_dirty ;

	private string m_explosionId = string.Empty ;

	void Awake(){
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody ;
		m_targetVelocityFactor = UnityEngine.Random.Range( 0.0f, 1.0f ) ;
		// Randomizes attack speed to 80 to 100 percent of the inspector value, e.g. 5 becomes
		// somewhere in 4..5.
		m_attackSpeed = UnityEngine.Random.Range( m_attackSpeed*0.8f, m_attackSpeed ) ;
	}

	void Start(){
		m_explosionId = ExplosionPoolController.Instance().CreatePool( m_explosion ) ;
	}

	void OnEnable(){
		// Appends, without clearing, a point up to 100 units away on x and z as a first wander
		// goal, and starts the wander timer.
		Vector3 pos = transform.position ;
		pos.x += UnityEngine.Random.Range( -100.0f, 100.0f ) ;
		pos.z += UnityEngine.Random.Range( -100.0f, 100.0f ) ;
		m_targetPositions.Add( pos ) ;
		m_nextTargetPositionChangeTime = Time.time+TIME_TO_CHANGE_WANDER_TARGET;
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback( UpdateOwnedRoundRobin ));
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject,new UpdateInRangePerFrameCallback( UpdateInRangePerFrame ));
	}

	void OnDisable(){
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback( UpdateOwnedRoundRobin ));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback( UpdateInRangePerFrame ));
		BlenderEnemyController.Instance().Remove( this ) ;
	}

	void OnKilled( bool causedByPlayer ){
		GameObject explosion = ExplosionPoolController.Instance().Create( m_explosionId, transform.position, transform.rotation ) ;
		if( explosion != null ){
			explosion.SendMessage( "OnExplode", SendMessageOptions.DontRequireReceiver ) ;
		}

		if( TargetReticles.Instance() != null ){
			TargetReticles.Instance().RemoveTargetIcon( transform, null ) ;
		}

		// Deactivating triggers OnDisable, which unregisters the update callbacks and removes this
		// enemy from BlenderEnemyController.
		gameObject.SetActive( false ) ;
	}

	void OnApplyDifficultyScale( float scale ){
		if( InGameProgressionData.Instance().IsHardcoreMode() )
		{
			m_attackSpeed = m_hardcoreAttackSpeed;
			m_damagePerHit = m_hardcoreDamagePerHit;
		}
		// Curve factors multiply whichever base values are now set, e.g. hardcore speed 5 with a
		// curve value of 1.2 gives 6.
		m_attackSpeed 	*= DifficultySettings.Instance().m_blenderAttackSpeedFactor.Evaluate( scale ) ;
		m_damagePerHit 	*= DifficultySettings.Instance().m_blenderDamagePerHitFactor.Evaluate( scale ) ;
	}

	public bool IsDirty(){
		return m_dirty ;
	}
	
	public void UpdateInRangePerFrame(){
		Vector3 vel ;
		if( m_state == eState.CHASING_VISIBLE_PREY ){
			if( m_attackState == eAttakState.ATTACKING ){
				Vector3 toPlayer = m_objectToAttack.transform.position - transform.position ;
				float distToPlayer = toPlayer.magnitude ;
				toPlayer *= (1.0f/distToPlayer);

				Vector3 targetPos = m_objectToAttack.transform.position ;
				// Within 5 units and when the target has a rigidbody, the aim point leads by
				// velocity × factor × distance / attack speed: distance 4, speed 5, factor 0.5 and
				// velocity (2,0,0) shift it by (0.8,0,0).
				if( distToPlayer < 5.0f && m_objectToAttack.rigidbody != null ){
					targetPos += m_objectToAttack.rigidbody.velocity*m_targetVelocityFactor*(distToPlayer/m_attackSpeed ) ;
				}

				// The chase point always occupies the last slot, so waypoints queued before it are
				// still visited first.
				if( m_targetPositions.Count == 0 ){
					m_targetPositions.Add( targetPos ) ;
				} else {
					int l = m_targetPositions.Count-1 ;
					m_targetPositions[l] = targetPos ;
				}

				vel = (m_targetPositions[0] - transform.position).normalized*m_attackSpeed;
			} else {
				// Flanking ends within about 1.41 units (squared 2) of the first waypoint, asking
				// for zero velocity on that frame.
				if( (m_targetPositions[0]-transform.position).sqrMagnitude < 2.0f ){
					m_attackState = eAttakState.ATTACKING ;
					vel = Vector3.zero ;
				} else {
					vel = (m_targetPositions[0]-transform.position).normalized*3.0f ;
				}
			}

		} else {
			if( m_state == eState.LOST_SIGHT_OF_PREY ){
				vel = (m_targetPositions[0]-transform.position).normalized*m_attackSpeed ;
			}else{
				vel = (m_targetPositions[0]-transform.position).normalized * WANDER_SPEED ;
			}
		}

		if( m_targetPositions.Count > 1 ){
			if( (m_targetPositions[0]-transform.position).sqrMagnitude < 2.0f ){
				m_targetPositions.RemoveAt( 0 ) ;
			}
		}

		// Moves 5% of the way to the desired velocity per call, so from rest toward speed 5 the
		// first call gives 0.25; the rate depends on how often this runs.
		rigidbody.velocity = Vector3.Lerp( rigidbody.velocity, vel, 0.05f ) ;

		Vector3 targetLookDir ;
		if (m_objectToAttack == null)
		{
			targetLookDir = m_targetPositions[0] - transform.position ;
		}
		else
		{
			targetLookDir = m_objectToAttack.transform.position - transform.position ;
		}
		if (targetLookDir.sqrMagnitude > WANDER_SPEED)
		{
			Quaternion toTarget = Quaternion.LookRotation( targetLookDir ) ;			
			transform.rotation = Quaternion.Slerp( transform.rotation, toTarget, Time.deltaTime * 2.0f ) ;
		}

		//get dist to local player
		if (LocalPlayer.Instance () != null) {
			float distanceSq = (LocalPlayer.Instance ().transform.position - transform.position).sqrMagnitude;
			AudioManager.Instance ().SetBlenderToPlayerDistanceSq (distanceSq);
		}
	}
	public void UpdateOwnedRoundRobin(){
		UpdateState() ;
		if ( m_state == eState.LOOKING_FOR_PREY && (m_nextTargetPositionChangeTime-Time.time) <= 0.0f ){
			CalculateNewWanderTarget() ;
		}
	}

	/// <summary>
	/// Looking or lost plus a visible target starts a chase from the target's current position;
	/// lost with nothing seen returns to looking within about 0.71 units of the last waypoint or 7
	/// seconds after the last sighting; chasing with nothing seen becomes lost, keeping the
	/// waypoints so the last chase point becomes the search goal. A chase that still sees something
	/// keeps its current target even if another is now closest.
	/// </summary>
	private void UpdateState(){
		CanBeAttackedByEnemy visibleAttackable = m_sight.GetClosestAttackableInSight(m_state==eState.CHASING_VISIBLE_PREY) ;
		if( m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY ){
			if( visibleAttackable != null) {
				m_attackState = eAttakState.ATTACKING ;
				m_objectToAttack = visibleAttackable ;
				m_state = eState.CHASING_VISIBLE_PREY ;
				m_timeObjectWasLastSeen = Time.time ;
				m_dirty = true ;
				m_targetPositions.Clear() ;
				m_targetPositions.Add( m_objectToAttack.transform.position )  ;
				AudioManager.Instance().OnBlenderAttack() ;
			} else if (m_state == eState.LOST_SIGHT_OF_PREY ){
				if( (m_targetPositions[m_targetPositions.Count-1]-transform.position).sqrMagnitude < 0.5f || (Time.time-m_timeObjectWasLastSeen) > 7.0f ){
					m_nextTargetPositionChangeTime = Time.time+TIME_TO_CHANGE_WANDER_TARGET;
					m_state = eState.LOOKING_FOR_PREY ;
					m_dirty = true ;
				}
			}
		} else if ( m_state == eState.CHASING_VISIBLE_PREY && visibleAttackable == null ){
			m_objectToAttack = null ;
			m_state = eState.LOST_SIGHT_OF_PREY ;
			m_dirty = true ;
		}
	}

	public void CalculateNewWanderTarget(){
		Vector3 dir = m_targetPositions[0] - transform.position ;
		dir.y = 0.0f ;
		dir.Normalize() ;
		if( dir.sqrMagnitude < 0.5f ){
			dir = Vector3.forward ;
		}
		// up is horizontal and perpendicular to dir; for dir (0,0,1) it is (1,0,0), so a random
		// 0.5 puts the goal 50 ahead and 25 to the side.
		Vector3 up = Vector3.Cross( Vector3.up, dir ) ;
		Vector3 newPos = transform.position + dir*50.0f + up*UnityEngine.Random.Range( -1.0f, 1.0f )*50.0f  ;
		newPos.y=0.0f ;
		m_targetPositions.Clear() ;
		m_targetPositions.Add( newPos ) ;
		m_nextTargetPositionChangeTime = Time.time+TIME_TO_CHANGE_WANDER_TARGET;
		m_dirty = true ;
	}

	void OnCollisionEnter( Collision collision ){
		// In ATTACKING, touching the current target deals m_damagePerHit at the first contact
		// point and then kills this enemy; in RETREAT_AND_FLANK, hitting anything without a
		// rigidbody resumes the attack.
		if( m_attackState == eAttakState.ATTACKING ){
			if( m_objectToAttack != null && collision.gameObject == m_objectToAttack.gameObject ){
				m_objectToAttack.Damage( collision.contacts[0].point, collision.contacts[0].normal, gameObject, m_damagePerHit ) ;
				OnKilled( false ) ;
			}
		} else if ( m_attackState == eAttakState.RETREAT_AND_FLANK && collision.rigidbody == null ) {
			m_attackState = eAttakState.ATTACKING ;
		}
	}

	// This is so that if the player attacks you, you can be alerted to the new position more easily
	void OnHurt( OnHurtParams info ){
		CanBeAttackedByEnemy toAttack = info.m_attacker.GetComponent<CanBeAttackedByEnemy>() ;
		if( toAttack != null ){
			// Only a different attacker resets the waypoints to its position; the attack sub-state
			// is left as it was.
			if( m_objectToAttack != toAttack ){
				m_targetPositions.Clear() ;
				m_targetPositions.Add( info.m_attacker.transform.position ) ;
				m_objectToAttack = toAttack ;
			}
			m_state = eState.CHASING_VISIBLE_PREY ;
			m_timeObjectWasLastSeen = Time.time ;
		} else if ( m_state == eState.LOOKING_FOR_PREY ) {
			m_state = eState.LOST_SIGHT_OF_PREY ;
			m_timeObjectWasLastSeen = Time.time ;
			m_targetPositions.Clear() ;
			m_targetPositions.Add( info.m_attacker.transform.position ) ;
		}
		m_dirty = true ;
	}

	void OnSpawn( List<Vector3> path ){
		m_state = eState.LOST_SIGHT_OF_PREY;
		m_targetPositions.Clear() ;
		// Spawned enemies follow the given path in search mode with a long sight range; the
		// 7-second search timeout counts from now, so unseen they drop to wandering after 7
		// seconds even mid-path.
		m_sight.m_distance = 1000.0f;
		foreach( Vector3 pos in path ){
			m_targetPositions.Add( pos ) ;
		}
		m_timeObjectWasLastSeen=Time.time;
	}
}
