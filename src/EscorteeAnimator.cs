/*
 * Feeds an escortee's movement, health, targeting and gun state into its Animator every frame,
 * using parent components found once in Start.
 */
using UnityEngine;

public class EscorteeAnimator : MonoBehaviour {
	
	Animator m_animator;
	
	Rigidbody m_rigidBody;
	Health m_health;
    Escortee m_escortee;
    EscortGun m_gun;
	
	void Start()
	{			
		m_rigidBody = GameObjectUtils.FindComponentInParents<Rigidbody>(this.transform);
		m_health = GameObjectUtils.FindComponentInParents<Health>(this.transform);
        m_escortee = GameObjectUtils.FindComponentInParents<Escortee>(this.transform);
        m_gun = GameObjectUtils.GetComponentInChildren<EscortGun>(m_escortee.gameObject, true);
		m_animator = GetComponent<Animator>();
	}
	
	void Update()
	{
		Vector3 velocity = m_rigidBody.velocity;

		// Velocity is projected onto this object's own axes, not the rigidbody's.
		float speed = Vector3.Dot(velocity, this.transform.forward);
		float direction = Vector3.Dot(velocity, this.transform.right);

		m_animator.SetFloat("Speed", speed);
		m_animator.SetFloat("Direction", direction);
		
		m_animator.SetBool("IsDead", m_health.IsDead());
		
		m_animator.SetBool("IsHit", false);
		// Counts as stationary only when both forward and sideways speed are below 0.1.
		m_animator.SetBool("IsStationary", Mathf.Abs(speed) < 0.1f && Mathf.Abs(direction) < 0.1f);
        // Runs a fresh GetTarget query, so the gun is raised for any visible enemy in range.
        m_animator.SetBool("WantsGunUp", m_escortee.GetTarget() != null);
        m_animator.SetBool("IsFiring", m_gun.HasFiredThisFrame());

        m_animator.SetBool("IsHandGun", false);
		m_animator.SetBool("IsReloading", false);
	}
}
