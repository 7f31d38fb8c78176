/*
 * Drives a walking bomb that wanders, chases the closest attackable object its EnemySight reports,
 * and calls Health.Suicide once close enough; OnKilled plays a pooled explosion and calls
 * ExplosionUtils.CreateExplosion with its radius, damage and knockback. EnemyUpdateController runs
 * UpdateOwnedRoundRobin for sight checks and state changes and UpdateInRangePerFrame for steering,
 * both registered in OnEnable. They share m_targetPositions, with index 0 steered toward and the
 * last entry holding the chase or search destination. BombAnimator reads the turn rate recorded
 * each frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BombEnemy : MonoBehaviour {
	private const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f; 
	private const float WANDER_SPEED = 1.0f;
	
	enum eState{
		LOOKING_FOR_PREY,
		CHASING_VISIBLE_PREY,
		LOST_SIGHT_OF_PREY,
	}

	public GameObject m_explosion ;
	
	private List<Vector3> m_targetPositions = new List<Vector3>( 16 ) ;
	private float m_nextTargetPositionChangeTime ;
	
	private CanBeAttackedByEnemy m_objectToAttack ;
	private float m_timeObjectWasLastSeen = -5.0f ;
	private float m_targetVelocityFactor ;
	
	private EnemySight m_sight ;
	
	public Rigidbody m_rigidBody ;
	private Health m_health;
	
	public float m_attackSpeed = 5.0f ;
	public float m_walkSpeed = 1.5f ;
	public float m_distanceToExplode = 2.0f;
	
	public float m_exlosionRadius = 3.0f;
	public float m_damage = 1.0f;
	public float m_knockBackImpulse = 1.0f;
	
	public float m_minRunSpeedSq = 2.0f ;
	
	float m_timeLastHurt = -1000.0f;
	
	private eState m_state ;
	private bool m_dirty ;

	private string m_explosionId = string.Empty ;

	/// <summary>
	/// Degrees per second turned on the last rotating frame, read by BombAnimator; it keeps its old
	/// value on frames that skip turning.
	/// </summary>
	private float m_lastFrameTurnSpeed = 0.0f;

	void Awake(){
		m_health = GetComponent<Health>();
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody ;
		m_targetVelocityFactor = UnityEngine.Random.Range( 0.0f, 1.0f ) ;
		m_attackSpeed = UnityEngine.Random.Range( m_attackSpeed*0.8f, m_attackSpeed ) ;
	}

	void Start(){
		m_explosionId = ExplosionPoolController.Instance().CreatePool( m_explosion ) ;
	}

	/// <summary>
	/// Appends a random wander goal within 100 units on x and z and registers both update callbacks
	/// with EnemyUpdateController.
	/// </summary>
	void OnEnable(){
		Vector3 pos = transform.position ;
		pos.x += UnityEngine.Random.Range( -100.0f, 100.0f ) ;
		pos.z += UnityEngine.Random.Range( -100.0f, 100.0f ) ;
		m_targetPositions.Add( pos ) ;
		m_nextTargetPositionChangeTime = Time.time+TIME_TO_CHANGE_WANDER_TARGET;
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback( UpdateOwnedRoundRobin ));
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback( UpdateInRangePerFrame ));
	}

	void OnDisable(){
		if( EnemyUpdateController.Instance() != null ){
			EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback( UpdateOwnedRoundRobin ));
			EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback( UpdateInRangePerFrame ));
		}
		if( BombEnemyController.Instance() != null )
		{
			BombEnemyController.Instance().Remove( this ) ;
		}
	}

	/// <summary>
	/// Curves scale the base values first, then hardcore adds 20% to damage and walk speed: damage
	/// 1 with curve 1.5 becomes 1.8. Requires a CanBeShotByPlayer on the same object.
	/// </summary>
	void OnApplyDifficultyScale( float scale ){
		m_attackSpeed 	*= DifficultySettings.Instance().m_bombAttackSpeedFactor.Evaluate( scale ) ;
		m_damage 		*= DifficultySettings.Instance().m_bombDamageFactor.Evaluate( scale ) ;

		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_damage *= 1.2f;
			m_walkSpeed *= 1.2f;

		}

		CanBeShotByPlayer shotByPlayer = gameObject.GetComponent<CanBeShotByPlayer>();
		shotByPlayer.m_damageScale *= DifficultySettings.Instance().m_bombPlayerBulletFactor.Evaluate( scale );
	}

	public bool IsDirty(){
		return m_dirty ;
	}
	
	public void UpdateInRangePerFrame(){
		Vector3 vel ;
		if ( m_state == eState.CHASING_VISIBLE_PREY ){
			Vector3 toPlayer = m_objectToAttack.transform.position - transform.position ;
			float distToPlayer = toPlayer.magnitude ;
			toPlayer *= (1.0f/distToPlayer);

			Vector3 targetPos = m_objectToAttack.transform.position ;
			// Leads a target within 5 units by velocity × random factor × distance / attack speed;
			// the target must have a rigidbody.
			if( distToPlayer < 5.0f ){ targetPos += m_objectToAttack.rigidbody.velocity*m_targetVelocityFactor*(distToPlayer/m_attackSpeed ) ; }

			if( m_targetPositions.Count == 0 ){
				m_targetPositions.Add( targetPos ) ;
			} else {
				int l = m_targetPositions.Count-1 ;
				m_targetPositions[l] = targetPos ;
			}

			// Walks until within 6 units, then closes at attack speed; for 0.5 seconds after
			// OnHurt the speed is halved, e.g. 5 becomes 2.5.
			float moveSpeed = m_walkSpeed;
			if(distToPlayer < 6.0f)
			{
			 	moveSpeed = m_attackSpeed;
			}
			if ((Time.time - m_timeLastHurt) < 0.5f)
			{
				moveSpeed *= 0.5f;
			}
			vel = (m_targetPositions[0] - transform.position).normalized*moveSpeed;

			// Within m_distanceToExplode the bomb hands itself to Health.Suicide, while still
			// steering on this frame.
			if (distToPlayer < m_distanceToExplode)
			{
				m_health.Suicide();
			}
		} else {
			if( m_state == eState.LOST_SIGHT_OF_PREY ){
				// Searching uses a fixed speed of 1.5, wandering uses WANDER_SPEED 1.
				vel = (m_targetPositions[0]-transform.position).normalized*1.5f;
			}else{
				vel = (m_targetPositions[0]-transform.position).normalized * WANDER_SPEED ;
			}
		}

		if( m_targetPositions.Count > 1 ){
			// Pops a reached waypoint but never the last one.
			if( (m_targetPositions[0]-transform.position).sqrMagnitude < 2.0f ){
				m_targetPositions.RemoveAt( 0 ) ;
			}
		}

		rigidbody.velocity = Vector3.Lerp( rigidbody.velocity, vel, 0.05f ) ;

		// Faces the first waypoint rather than the target, turning only when it is more than about
		// 0.32 units away.
		Vector3 moveDirection = m_targetPositions[0] - transform.position;
		if (moveDirection.sqrMagnitude > 0.1f)
		{
			Quaternion toTarget = Quaternion.LookRotation( moveDirection ) ;	
			Quaternion newOrientation = Quaternion.Slerp( transform.rotation, toTarget, Time.deltaTime * 2.0f ) ;
			// Angle turned this frame over frame time: 3 degrees in 0.02 seconds gives 150.
			m_lastFrameTurnSpeed = Quaternion.Angle(transform.rotation, newOrientation) / Time.deltaTime;
			transform.rotation = newOrientation;
		}

	}

	public void UpdateOwnedRoundRobin(){
		UpdateState() ;
		if ( m_state == eState.LOOKING_FOR_PREY &&  m_nextTargetPositionChangeTime < Time.time){
			CalculateNewWanderTarget() ;
		}
	}

	/// <summary>
	/// Same transitions as BlenderEnemy's UpdateState without an attack sub-state: a sighting
	/// starts a chase at the target's position, lost sight ends within about 0.71 units of the last
	/// waypoint or after 7 seconds, and losing the target keeps the waypoints as a search path.
	/// </summary>
	private void UpdateState(){
		CanBeAttackedByEnemy visibleAttackable = m_sight.GetClosestAttackableInSight(m_state==eState.CHASING_VISIBLE_PREY) ;
		if( m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY ){
			if( visibleAttackable != null ){
				m_objectToAttack = visibleAttackable ;
				m_state = eState.CHASING_VISIBLE_PREY ;
				m_timeObjectWasLastSeen = Time.time ;
				m_dirty = true ;
				m_targetPositions.Clear() ;
				m_targetPositions.Add( m_objectToAttack.transform.position )  ;
				AudioManager.Instance().OnBombAttack();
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
		// A zero-length direction after flattening falls back to world forward; the new goal is 50
		// ahead plus up to 50 to either side, at y 0.
		if( dir.sqrMagnitude < 0.5f ){
			dir = Vector3.forward ;
		}
		Vector3 up = Vector3.Cross( Vector3.up, dir ) ;
		Vector3 newPos = transform.position + dir*50.0f + up*UnityEngine.Random.Range( -1.0f, 1.0f )*50.0f  ;
		newPos.y=0.0f ;
		m_targetPositions.Clear() ;
		m_targetPositions.Add( newPos ) ;
		m_nextTargetPositionChangeTime = Time.time+TIME_TO_CHANGE_WANDER_TARGET;
		m_dirty = true ;
	}
	
	// This is so that if the player attacks you, you can be alerted to the new position more easily
	void OnHurt( OnHurtParams info ){
		CanBeAttackedByEnemy toAttack = info.m_attacker.GetComponent<CanBeAttackedByEnemy>() ;
		if( toAttack != null ){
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
		// Recorded on every hit, including ones that change nothing else, to start the half-speed
		// window.
		m_timeLastHurt = Time.time;
		m_dirty = true ;
	}

	void Explode( bool shotByPlayer ){

		GameObject explosion = ExplosionPoolController.Instance().Create( m_explosionId, transform.position, transform.rotation ) ;
		if( explosion != null ){
			explosion.SendMessage( "OnExplode", SendMessageOptions.DontRequireReceiver ) ;
		}
		// Area damage uses the difficulty-scaled m_damage.
		ExplosionUtils.CreateExplosion ( transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, false );
		if( TargetReticles.Instance() != null ){
			TargetReticles.Instance().RemoveTargetIcon( transform, null ) ;
		}
	}

	/// <summary>
	/// Pushing the last-seen time 100 seconds ahead keeps the 7-second search timeout from firing
	/// for about 107 seconds, so the bomb normally leaves search mode by reaching the end of the
	/// path.
	/// </summary>
	void OnSpawn( List<Vector3> path ){
		m_state = eState.LOST_SIGHT_OF_PREY;
		m_targetPositions.Clear() ;
		foreach( Vector3 pos in path ){
			m_targetPositions.Add( pos ) ;
		}
		m_timeObjectWasLastSeen=Time.time + 100;	//make sure our logic doesn't try to jump states
	}

	void OnKilled( bool killedByPlayer ){
		Explode( killedByPlayer ) ;
	}

	public float GetAngularVelocityThisFrame()
	{
		return m_lastFrameTurnSpeed;
	}
}
