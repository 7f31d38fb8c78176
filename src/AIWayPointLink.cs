/*
 * A directed edge between two waypoints with a cached unit direction and length. It projects
 * positions onto the edge and converts between positions and a 0-to-1 parameter t. It also scores
 * the edge against a destination and steps to neighbouring edges through its end or start
 * waypoint.
 */
using UnityEngine;

[System.Serializable]
public class AIWayPointLink 
{
	public AIWayPoint m_start;
	public AIWayPoint m_end;
	
	public Vector3 m_direction = Vector3.zero;
	public float m_length;
	
	
	public void Create(AIWayPoint start, AIWayPoint end)
	{
		m_start = start;
		m_end = end;

		Vector3 delta = m_end.transform.position - m_start.transform.position;
		
		m_direction = delta.normalized;
		m_length = Vector3.Dot(delta,m_direction);
	}

	/// <summary>
	/// Sums three weighted terms: how well the link points at the destination from its start, and
	/// the fraction of currentDistance saved at the link's end and at its closest point. With
	/// currentDistance 10, distanceToEnd 6 and endDistanceFactor 2, the middle term is (10-6)/10*2
	/// = 0.8.
	/// </summary>
	public float GetDestinationScore(Vector3 destination,float currentDistance, float directionFactor, float endDistanceFactor, float closestPointDistanceFactor)
	{
		float oneOverCurrentDistance = 1.0f / currentDistance;
		Vector3 destinationDelta = destination - m_start.transform.position;
		Vector3 nextDirection = destinationDelta.normalized;
		float distanceToEnd = (destination - m_end.transform.position).magnitude;
		float score = Vector3.Dot(nextDirection,m_direction) * directionFactor;
		score += (currentDistance - distanceToEnd) * oneOverCurrentDistance * endDistanceFactor;

		float t = Mathf.Clamp(Vector3.Dot(destinationDelta,m_direction),0,m_length);
		Vector3 closestPoint = m_start.transform.position + m_direction * t;
		float distanceToPoint = (destination - closestPoint).magnitude;

		score += (currentDistance - distanceToPoint) * oneOverCurrentDistance * closestPointDistanceFactor;
		return score;
	}

	public Vector3 GetClosestPointOnLink(Vector3 position, out float t)
	{
		Vector3 delta = position - m_start.transform.position;
		// Clamped to the segment: with length 4, a projection of 6 gives t of 1, and a negative
		// one gives t of 0.
		float p = Mathf.Clamp(Vector3.Dot(delta,m_direction),0.0f,m_length);
		Vector3 closestPoint = m_start.transform.position + m_direction * p;

		t = p / m_length;
		return closestPoint;
	}

	
	public float GetClosestTOnLink(Vector3 position)
	{
		Vector3 delta = position - m_start.transform.position;
		float p = Mathf.Clamp(Vector3.Dot(delta,m_direction),0.0f,m_length);
		return p / m_length;
	}
	
	public AIWayPointLink FindOppositeLink()
	{
		return m_end.FindLinkToWayPointFromEnd(m_start);
	}
	
	public Vector3 GetPositionOnLink(float t)
	{
		return m_start.transform.position + m_direction * (m_length * t);
	}
	
	public AIWayPointLink GetRandomLinkFromEnd()
	{
		return GetRandomLink(m_end);
	}
	
	public AIWayPointLink GetBestLinkInDirectionFromEnd(Vector3 desiredDirection)
	{
		return m_end.GetBestLinkInDirection(desiredDirection);
	}

	public AIWayPointLink GetBestLinkInDirectionFromStart(Vector3 desiredDirection)
	{
		return m_start.GetBestLinkInDirection(desiredDirection);
	}

	AIWayPointLink GetRandomLink(AIWayPoint wayPoint)
	{
		int count = wayPoint.m_links.Count;
		int link = Random.Range(0,count);
		return wayPoint.m_links[link];
	}
}
