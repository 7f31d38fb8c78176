using UnityEngine;

/// <summary>
/// Wires game logic into the unity mecanim system to simplify state management
/// </summary>

public class SoldierAnimator : MonoBehaviour
{
	// fields
	Animator m_animator;
	PlayerState m_playerState;
	PlayerGunManager m_gunManager;
	Rigidbody m_rigidBody;
	Health m_health;

	bool m_isGunUp;

	public float m_stationaryThreshold = 0.2f;

	//methods
	public void Init()
	{
		// Parts are found in parents because the animator sits on a child of the soldier.
		m_rigidBody = GameObjectUtils.FindComponentInParents<Rigidbody>(transform);
		m_playerState = GameObjectUtils.FindComponentInParents<PlayerState>(transform);
		m_gunManager =  GameObjectUtils.FindComponentInParents<PlayerGunManager>(transform);
		m_health = GameObjectUtils.FindComponentInParents<Health>(transform);
		
		m_animator = GetComponent<Animator>();

		// bind events to this script
		AnimatorEvents animatorEvents = GetComponent<AnimatorEvents>();
		// Points every animation event at this transform so OnGunUp and OnGunDown are received
		// here.
		foreach(AnimEvent animEvent in animatorEvents.Events)
		{
			animEvent.target = transform;
		}
	}

	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}

	/// <summary>
	/// these functions are needed for looping functionality in unity mecanim
	/// they are hooked up to transitions using anim events
	/// </summary>

	void OnGunUp()
	{
		m_isGunUp = true;
	}

	void OnGunDown()
	{
		m_isGunUp = false;
	}

	void Update()
	{
		// get input we are interested in

		Vector3 velocity = m_rigidBody.velocity;
		
		// Velocity is split into forward and sideways parts in the soldier's local frame for the
		// blend tree.
		float speed = Vector3.Dot(velocity, transform.forward);
		float direction = Vector3.Dot(velocity, transform.right);
        
		SoldierGunState currentGunState = m_gunManager.GetCurrentGunState();

		// construct the animation parameters

		m_animator.SetFloat("Speed" , speed);
		m_animator.SetFloat("Direction", direction);
        
		m_animator.SetBool("IsDead", m_health.IsDead());
        m_animator.SetBool("IsHit", false);
		m_animator.SetBool("WantsGunUp", currentGunState.m_wantsGunUp);
        m_animator.SetBool("IsFiring", currentGunState.m_firedShotThisFrame);
        m_animator.SetBool("IsHandGun", m_gunManager.IsHandGun());
        // Stationary only when close to the move target and nearly still along both axes.
        m_animator.SetBool("IsStationary", (m_playerState.m_targetMovePosition - m_playerState.transform.position).sqrMagnitude < m_stationaryThreshold
                                            && Mathf.Abs(speed) < 0.1f && Mathf.Abs(direction) < 0.1f);
        m_animator.SetBool("IsReloading", m_gunManager.IsAnyGunReloading());

        // make the inferred changes to game state
        m_playerState.m_isGunUp = m_isGunUp;
    }
}
