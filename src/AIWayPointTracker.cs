/*
 * Moves an agent along waypoint links using m_t, the fraction along the current link m_path[0],
 * plus a queue of later links in m_path. SetCurrentLink must come first because the movement and
 * query methods index into m_path. Moves carry overshoot past a link's end onto a next link,
 * picked at random, from the queue or by direction. The path methods fill the queue by destination
 * score.
 */
using UnityEngine;
using System.Collections.Generic;


public class AIWayPointTracker : MonoBehaviour {
	public float m_t;
	private List<AIWayPointLink> m_path = new List<AIWayPointLink>(8);
	
	public void SetCurrentLink(AIWayPointLink link)
	{
		m_path.Clear();
		m_path.Add(link);
	}
	
	public void MoveAlongLinkChangeRandom(float distance)
	{		
		// One forward carry-over per call: length 5, m_t 0.9 and distance 1 give m_t 1.1 and extra
		// 0.5, which is 0.25 on a next link of length 2.
		m_t += distance / m_path[0].m_length;
		if (distance > 0.0f && m_t > 1.0f)
		{
			float extra = (m_t - 1.0f) * m_path[0].m_length;
			if (m_path.Count == 1)
			{				
				m_path[0] = m_path[0].GetRandomLinkFromEnd();
			}
			else
			{
				m_path.RemoveAt(0);
			}

			m_t = extra / m_path[0].m_length;			
		}
	}
	
	// returns true if reached end of path
	public bool MoveAlongPathStopAtEnd(float distance)
	{
		m_t += distance / m_path[0].m_length;
		// On the last link the tracker stops at the end, with m_t clamped to 1.
		if (m_t > 1.0f)
		{
			if (m_path.Count == 1)
			{
				m_t = 1.0f;
				return true;
			}
			
			float extra = (m_t - 1.0f) * m_path[0].m_length;
			m_path.RemoveAt(0);
			m_t = extra / m_path[0].m_length;
		}
		return false;
	}
	
	public Vector3 GetDirection()
	{			
		return m_path[0].m_direction;
	}
	
	public Vector3 GetLinkEndPosition()
	{
		return m_path[0].m_end.transform.position;
	}
	
	public Vector3 GetLinkStartPosition()
	{
		return m_path[0].m_start.transform.position;
	}
	
	public void SwapDirection()
	{
		AIWayPointLink link = m_path[0];
		m_path.Clear();
		m_path.Add(link.FindOppositeLink());
		// Mirroring t keeps the same physical spot on the reverse link, so 0.3 becomes 0.7.
		m_t = 1.0f - m_t;
	}
	
	public Vector3 SetToClosestPoint(Vector3 targetPoint)
	{
		return m_path[0].GetClosestPointOnLink(targetPoint, out m_t);
	}
	
	public void MoveTowardsPoint(Vector3 targetPoint, float distance)
	{		
		Vector3 delta = targetPoint - GetPositionOnLink();
		Vector3 desiredDirection = delta.normalized;
		
		float dot = Vector3.Dot(m_path[0].m_direction,desiredDirection);
		if (dot > 0.0f)
		{
			// Capped at the target's projection onto the link, so the tracker stops level with the
			// target instead of passing it.
			float maxDist = Vector3.Dot(m_path[0].m_direction,delta);
			m_t += Mathf.Min(distance,maxDist) / m_path[0].m_length;
			if (m_t > 1.0f)
			{
				float extra = (m_t - 1.0f) * m_path[0].m_length;
				m_path[0] = m_path[0].GetBestLinkInDirectionFromEnd(desiredDirection);
				m_t = extra / m_path[0].m_length;
			}
		}
		else
		{
			float maxDist = -Vector3.Dot(m_path[0].m_direction,delta);
			m_t -= Mathf.Min(distance,maxDist) / m_path[0].m_length;
			if (m_t < 0.0f)
			{
				// The replacement link starts at this link's start point, so the leftover distance
				// counts from its start.
				float prior = -m_t * m_path[0].m_length;
				m_path[0] = m_path[0].GetBestLinkInDirectionFromStart(desiredDirection);
				m_t = prior / m_path[0].m_length;
			}
		}
	}
	
	public Vector3 GetPositionOnLink()
	{
		return m_path[0].GetPositionOnLink(m_t);
	}
	
	public void StartPathToDestination(Vector3 destination)
	{
		AIWayPointLink forward = m_path[0];
		AIWayPointLink reverse = forward.FindOppositeLink();
		m_path.Clear();

		float currentDistance = (transform.position - destination).magnitude;
		float forwardScore,reverseScore;
		AIWayPointLink forwardEnd = forward.m_end.GetLinkWithBestDestinationScore(destination,currentDistance,1,2,2,out forwardScore);
		AIWayPointLink reverseEnd = reverse.m_end.GetLinkWithBestDestinationScore(destination,currentDistance,1,2,2,out reverseScore);

 		// Each side scores as the link plus the best link from its end, with weights 1, 2, 2;
 		// choosing reverse also mirrors m_t.
 		if (forward.GetDestinationScore(destination,currentDistance,1,2,2) + forwardScore > reverse.GetDestinationScore(destination,currentDistance,1,2,2) + reverseScore)
		{
			m_path.Add(forward);
			m_path.Add(forwardEnd);
		}
		else
		{
			m_t = 1.0f - m_t;
			m_path.Add(reverse);
			m_path.Add(reverseEnd);
		}
	}

	public void UpdatePathToDestination(Vector3 destination, float maxDistanceError)
	{
		AIWayPointLink lastLinkInPath = m_path[m_path.Count - 1];
		float t;
		Vector3 closestPoint = lastLinkInPath.GetClosestPointOnLink(destination,out t);
		// Adds at most one link per call, and only while the destination lies more than
		// maxDistanceError from the last link.
		if ((closestPoint - destination).sqrMagnitude > maxDistanceError * maxDistanceError)
		{
			float currentDistance = (lastLinkInPath.m_end.transform.position - destination).magnitude;
			float score;
			AIWayPointLink nextLink = lastLinkInPath.m_end.GetLinkWithBestDestinationScore(destination,currentDistance,1,2,2,out score);
			m_path.Add(nextLink);
		}
	}

	public void OptimisePathToDesination()
	{

	}
}
