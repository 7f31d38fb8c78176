/*
 * Feeds the reinforcement soldier's Animator each frame from the rigidbody velocity, health,
 * steering, the soldier's target search and the gun's firing flag.
 */
using UnityEngine;

public class ReinforcementSoldierAnimator : MonoBehaviour
{
	Animator m_animator;
	Rigidbody m_rigidBody;
	Health m_health;
	
	ReinforcementSoldier m_soldier;
	ReinforcementGun m_gun;
	CharacterSteering m_steering;
	
	public float m_stationaryThreshold = 0.2f;
	
	void Start()
	{
		m_rigidBody = GameObjectUtils.FindComponentInParents<Rigidbody>(transform);
		m_health = GameObjectUtils.FindComponentInParents<Health>(transform);
		
		m_steering = GameObjectUtils.FindComponentInParents<CharacterSteering>(transform);
		m_soldier = GameObjectUtils.FindComponentInParents<ReinforcementSoldier>(transform);
		m_gun = GameObjectUtils.GetComponentInChildren<ReinforcementGun>(m_soldier.gameObject, true);
		
		m_animator = GetComponent<Animator>();		
	}		
	
	void Update()
	{
		Vector3 velocity = m_rigidBody.velocity;
		float speed = Vector3.Dot(velocity, transform.forward);
		float direction = Vector3.Dot(velocity, transform.right);
		
		m_animator.SetFloat("Speed", speed);
		m_animator.SetFloat("Direction", direction);
		m_animator.SetBool("IsDead", m_health.IsDead());
		
		m_animator.SetBool("IsHit", false);
		
		// Stationary means within about 0.45 units (squared 0.2) of the steering target and under
		// 0.1 in both velocity components.
		m_animator.SetBool("IsStationary", (m_steering.GetTargetPosition() - m_steering.transform.position).sqrMagnitude < m_stationaryThreshold && Mathf.Abs(speed) < 0.1f && Mathf.Abs(direction) < 0.1f);

		// Runs a full target search every frame, which is separate from the target the gun is
		// currently firing at.
		m_animator.SetBool("WantsGunUp", m_soldier.GetTarget() != null);
		m_animator.SetBool("IsFiring", m_gun.HasFiredThisFrame());
		
		m_animator.SetBool("IsHandGun", false);
		m_animator.SetBool("IsReloading", false);
	}
}
