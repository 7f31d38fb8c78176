/*
 * OnKilled turns off the collider and, if m_clearVelocity is set, zeroes the rigidbody's linear
 * and angular velocity.
 */
using UnityEngine;

public class DisableCollisionOnDeath : MonoBehaviour 
{
	public bool m_clearVelocity = true;

	void OnKilled(bool causedByPlayer)
	{
		collider.enabled = false;

		if (m_clearVelocity)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}
}
