/*
 * Holds a waypoint's outgoing links and chooses among them by direction, nearness or destination
 * score, each by a linear scan over m_links. Links are one-way, so a two-way connection needs a
 * link in each endpoint's list.
 */
using UnityEngine;
using System.Collections.Generic;


public class AIWayPoint : MonoBehaviour 
{
	public List<AIWayPointLink> m_links = new List<AIWayPointLink>(8);

	/// <summary>
	/// The direction is the offset divided by its length; the link goes into this list only, not
	/// into other's.
	/// </summary>
	public AIWayPointLink JoinToWayPoint(AIWayPoint other)
	{
		AIWayPointLink link = new AIWayPointLink();
		link.m_start = this;
		link.m_end = other;

		Vector3 delta = other.transform.position - transform.position;

		link.m_length = delta.magnitude;
		link.m_direction = delta * (1.0f / link.m_length);

		m_links.Add(link);
		return link;
	}
	
	public bool IsLinkedTo(AIWayPoint other)
	{
		foreach (AIWayPointLink link in m_links)
		{
			if (link.m_end == other)
			{
				return true;
			}
		}
		return false;
	}
	
	public AIWayPointLink FindLinkToWayPointFromEnd(AIWayPoint otherPoint)
	{
		foreach (AIWayPointLink link in m_links)
		{
			if (link.m_end == otherPoint)
			{
				return link;
			}
		}
		return null;
	}
	
	public AIWayPointLink GetBestLinkInDirection(Vector3 desiredDirection)
	{
		// Dot products of unit vectors are at least -1, so starting at -2 lets any link win;
		// returns null when there are no links.
		float bestScore = -2;
		AIWayPointLink bestLink = null;
		foreach(AIWayPointLink link in m_links)
		{
			float dot = Vector3.Dot(desiredDirection,link.m_direction);
			if (bestScore < dot)
			{
				bestScore = dot;
				bestLink = link;
			}
		}
		return bestLink;
	}

	public AIWayPointLink GetLinkClosestToPoint(Vector3 point)
	{
		float closestDistanceSq = float.PositiveInfinity;
		AIWayPointLink bestLink = null;
		foreach(AIWayPointLink link in m_links)
		{
			float t;
			Vector3 p = link.GetClosestPointOnLink(point,out t);
			float sqDistance = (p - point).sqrMagnitude;
			if (sqDistance < closestDistanceSq)
			{
				closestDistanceSq = sqDistance;
				bestLink = link;
			}
		}
		
		return bestLink;
	}

	public AIWayPointLink GetLinkWithBestDestinationScore(Vector3 destination,float currentDistance, float directionFactor, float endDistanceFactor, float closestPointDistanceFactor, out float bestScoreOut)
	{
		// With no links the result is null and the out score is negative infinity.
		float bestScore = float.NegativeInfinity;
		AIWayPointLink bestLink = null;
		foreach(AIWayPointLink link in m_links)
		{
			float score = link.GetDestinationScore(destination,currentDistance,directionFactor,endDistanceFactor,closestPointDistanceFactor);
			if (score > bestScore)
			{
				bestScore = score;
				bestLink = link;
			}
		}
		bestScoreOut = bestScore;
		return bestLink;
	}

	void OnDrawGizmos()
	{
		// Each waypoint draws only its outgoing links, so a two-way connection is drawn twice.
		foreach(AIWayPointLink link in m_links)
		{
			Gizmos.DrawLine(link.m_start.transform.position,link.m_end.transform.position);
		}
	}
}
