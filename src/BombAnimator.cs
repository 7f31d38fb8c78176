/*
 * Each frame copies the parent BombEnemy's forward speed (velocity projected on its facing,
 * negative when backing up), its Health death flag and its turn rate into Animator parameters.
 */
using UnityEngine;

public class BombAnimator : MonoBehaviour
{
	private BombEnemy m_bomb;
	private Health m_health;
	private Rigidbody m_rigidBody;
	private Animator m_animator;

	void Awake()
	{
		m_animator = this.GetComponent<Animator>();
		m_bomb = GameObjectUtils.FindComponentInParents<BombEnemy>(transform);
		m_health = GameObjectUtils.FindComponentInParents<Health>(transform);
		m_rigidBody = m_bomb.rigidbody;
	}
	
	void Update()
	{
		Vector3 vel = m_rigidBody.velocity;

		float headingSpeed = Vector3.Dot(vel, m_bomb.transform.forward);
		m_animator.SetFloat("Speed", headingSpeed);

		m_animator.SetBool("IsDead", m_health.IsDead());

		m_animator.SetFloat("AngularVelocity", m_bomb.GetAngularVelocityThisFrame());
	}
}
