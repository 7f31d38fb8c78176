/*
 * Copies the parent Civilian's rescue, death and repair status into Animator parameters every
 * frame, along with its rigidbody velocity split into forward and sideways parts.
 */
using UnityEngine;

public class CivilianAnimator : MonoBehaviour
{
	Civilian m_civilian;
	Rigidbody m_rigidBody;

	Animator m_animator;
			
	void Awake()
	{
		m_animator = GetComponent<Animator>();
		m_civilian = GameObjectUtils.FindComponentInParents<Civilian>(this.transform);
		m_rigidBody = m_civilian.rigidbody;
	}
	
	void Update()
	{
		m_animator.SetBool("IsRescued", m_civilian.IsRescued());

		Vector3 velocity = m_rigidBody.velocity;
		
		float speed = Vector3.Dot(velocity, m_rigidBody.transform.forward);
		float direction = Vector3.Dot(velocity, m_rigidBody.transform.right);

		m_animator.SetFloat("Speed", speed);
		m_animator.SetFloat("Direction", direction);

		if ( m_civilian.IsDead() )
		{
			// IsDead is only ever set to true here, and IsRepairing stops updating once the
			// civilian is dead.
			m_animator.SetBool("IsDead", true);
		}
		else
		{
			m_animator.SetBool("IsRepairing", m_civilian.IsFixingObject());
		}
	}
}
