/*
 * Makes a character trail a moving Transform through its CharacterSteering, adding waypoints and
 * scaling speed by distance. Following ends when the target is deactivated, when StopFollowing is
 * called, or when SetTargetPosition sends the character to a fixed point.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterSteering))]
public class CharacterFollowObject : MonoBehaviour
{
	private CharacterSteering m_steering;

	public Transform m_objectToFollow;

	public float m_followObjectDistance;

    public float m_distanceToAddNewPoint = 1.0f;

	void Awake()
	{
		m_steering = gameObject.GetComponent<CharacterSteering>();
	}

	void Update()
	{
		if (m_objectToFollow != null)
		{
			if (!m_objectToFollow.gameObject.activeInHierarchy)
			{
				StopFollowing();
			}
			else
			{
				Vector3 positionDest = m_objectToFollow.position;
				
				Vector3 currentDest = m_steering.GetTargetPosition();
				Vector3 btwn = positionDest - currentDest;
				
				float btwnSqr = btwn.sqrMagnitude;
				
                // Squared lengths are compared to avoid a square root. With the default of 1.0, a
                // waypoint is added once the target is over one unit from the steering's target
                // position.
                if (btwnSqr > m_distanceToAddNewPoint * m_distanceToAddNewPoint)
				{
					m_steering.AddWayPoint(positionDest);
				}
				
				float nearestDist = m_followObjectDistance * 0.8f;
				float furthestDist = m_followObjectDistance;
				
				Vector3 vecToPos = positionDest - transform.position;
				
				// The ramp runs over squared distances. With a follow distance of 10, the speed is
				// 0 up to 8 and full run speed from 10, while a distance of 9 gives (81-64)/36,
				// about 0.47.
				float speedLerp = Mathf.InverseLerp(nearestDist * nearestDist, furthestDist * furthestDist, vecToPos.sqrMagnitude);
				
				float newSpeed = speedLerp * m_steering.m_runSpeed;
				
				m_steering.SetSpeed(newSpeed);
			}
		}
	}

	public void FollowObject(Transform objectToFollow)
	{
		m_steering.SetTargetPosition(objectToFollow.position);
		m_objectToFollow = objectToFollow;
	}

    public void SetTargetPosition(Vector3 position)
    {
        m_steering.SetTargetPosition(position);
        m_steering.Run();
        m_objectToFollow = null;
    }

	public void StopFollowing()
	{
		m_objectToFollow = null;
	}

	public bool IsFollowing()
	{
		return (m_objectToFollow != null);
	}

	public CharacterSteering GetSteering()
	{
		return m_steering;
	}

	public void OptimisePath(LayerMask mask)
	{
		m_steering.OptimisePath(mask, 0.0f);
	}
}
