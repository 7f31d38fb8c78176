/*
 * Mirrors BombAnimator for BullEnemy, also forwarding its per-frame attack and wind-up flags as
 * Animator bools; parents are searched in Start rather than Awake.
 */
using UnityEngine;

public class BullAnimator : MonoBehaviour {
	private BullEnemy m_bull;
	private Health m_health;
	private Rigidbody m_rigidBody;
	private Animator m_animator;

	void Start()
	{
		m_animator = this.GetComponent<Animator>();
		m_bull = GameObjectUtils.FindComponentInParents<BullEnemy>(transform);
		m_health = GameObjectUtils.FindComponentInParents<Health>(transform);
		m_rigidBody = m_bull.rigidbody;
	}
	
	void Update()
	{
		Vector3 vel = m_rigidBody.velocity;
		
		float headingSpeed = Vector3.Dot(vel, m_bull.transform.forward);
		m_animator.SetFloat("Speed", headingSpeed);
		
		m_animator.SetBool("IsDead", m_health.IsDead());

		m_animator.SetBool("Attack", m_bull.HasAttackedEnemyThisFrame());

		m_animator.SetFloat("AngularVelocity", m_bull.GetAngularVelocityThisFrame());

		m_animator.SetBool("PlayWindUpAnim", m_bull.HasWindupThisFrame());
	}
}
