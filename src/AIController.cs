/*
 * Builds a waypoint graph once at startup and answers position and route queries over it. Awake
 * links every pair of waypoints under the grid whose sphere-cast sight line is clear. It adds a
 * link each way, but m_links records only the link from the earlier to the later waypoint.
 * SnapToClosestLink uses m_links to place a tracker. The closest-waypoint lookups map positions to
 * waypoints, which GeneratePathThroughPoints and the A* methods turn into lists of waypoint
 * positions. Instance returns null until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class AIController : MonoBehaviour {
	private static AIController g_instance = null;
	private static Ray g_ray = new Ray();
	private AIWayPoint[] m_wayPoints;
	private List<AIWayPointLink> m_links = new List<AIWayPointLink>(256);

	public static AIController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		WorldGrid grid = FindObjectOfType(typeof(WorldGrid)) as WorldGrid;

		m_wayPoints = grid.GetComponentsInChildren<AIWayPoint>();
		// Each unordered pair is tested once because j starts after i, so 10 waypoints cost 45
		// line-of-sight tests.
		for (int i = 0;i < m_wayPoints.Length;++i)
		{
			AIWayPoint startPoint = m_wayPoints[i];
			Vector3 start = startPoint.transform.position;
			for (int j = i + 1;j < m_wayPoints.Length;++j)
			{
				AIWayPoint endPoint = m_wayPoints[j];				
				if (IsLineOfSightClear(start,endPoint.transform.position))
				{
					AIWayPointLink forward = startPoint.JoinToWayPoint(endPoint);
					m_links.Add(forward);
					endPoint.JoinToWayPoint(startPoint);
				}
			}

		}
	}

	public bool IsLineOfSightClear(Vector3 start, Vector3 end)
	{
		Vector3 delta = end - start;
		g_ray.origin = start;
		// Ray normalises its direction, so the dot product is the full distance: a delta of
		// (3,0,4) gives direction (0.6,0,0.8) and length 5.
		g_ray.direction = delta;
		float length = Vector3.Dot(g_ray.direction, delta);
		RaycastHit testHit;
		if (Physics.SphereCast(g_ray, 0.25f, out testHit, length, LayerManager.m_aiWayPointSightLayers))
		{
			return false;
		}
		else
		{
			// The cast is repeated from the far end back, and the line counts as clear only if
			// neither direction hits the sight layers.
			g_ray.origin = end;
			g_ray.direction = -delta;

			bool ret =  !Physics.SphereCast(g_ray, 0.25f, out testHit, length, LayerManager.m_aiWayPointSightLayers);

			return ret;
		}
	}

	public bool IsLineOfSightClear(Vector3 start, Collider targetCollider)
	{
		Vector3 end = targetCollider.transform.position;
		Vector3 delta = end - start;
		g_ray.origin = start;
		g_ray.direction = delta;
		float length = Vector3.Dot(g_ray.direction, delta);
		RaycastHit testHit;
		// A single cast: clear when nothing is hit, or when the first thing hit is the target
		// collider itself.
		if (!Physics.SphereCast(g_ray, 0.25f, out testHit, length, LayerManager.m_aiWayPointSightLayers))
		{
			return true;
		}

		return testHit.collider == targetCollider;
	}

	public void SnapToClosestLink(AIWayPointTracker tracker)
	{
		Vector3 pos = tracker.transform.position;

		Vector3 closestPoint,totalClosestPoint = pos;
		float closestT = 0.0f;

		// Starting at infinity lets the first link win; with no links the tracker keeps its
		// position, gets t of 0 and a null link.
		float closestDistanceSq, totalClosestDistanceSq = float.PositiveInfinity;
		AIWayPointLink closestLink = null;

		foreach(AIWayPointLink l in m_links)
		{
			float t = 0.0f;
			closestPoint = l.GetClosestPointOnLink(pos,out t);
			closestDistanceSq = (closestPoint - pos).sqrMagnitude;

			if (closestDistanceSq < totalClosestDistanceSq)
			{
				totalClosestDistanceSq = closestDistanceSq;
				totalClosestPoint = closestPoint;
				closestT = t;
				closestLink = l;
			}
		}

		tracker.transform.position = totalClosestPoint;
		tracker.m_t = closestT;
		tracker.SetCurrentLink(closestLink);
	}

	public AIWayPoint GetClosestWayPoint(Vector3 position)
	{
		AIWayPoint closest = null;
		float closestDistanceSq = float.PositiveInfinity;
		foreach (AIWayPoint w in m_wayPoints)
		{
			float sq = (w.transform.position - position).sqrMagnitude;
			if (sq < closestDistanceSq)
			{
				closest = w;
				closestDistanceSq = sq;
			}
		}
		return closest;
	}

	/// <summary>
	/// Tries waypoints from nearest to farthest and returns the first with a clear sight line, or
	/// null when none has one.
	/// </summary>
	public AIWayPoint GetClosestVisibleWayPoint(Vector3 position)
	{
		Dictionary<AIWayPoint,float> distances = new Dictionary<AIWayPoint, float>();
		foreach (AIWayPoint w in m_wayPoints)
		{
			float sq = (w.transform.position - position).sqrMagnitude;
			distances[w] = sq;
		}

		List<AIWayPoint> todo = new List<AIWayPoint>(m_wayPoints);

		while(todo.Count > 0)
		{
			AIWayPoint closest = null;
			float closestDistanceSq = float.PositiveInfinity;

			foreach (AIWayPoint w in todo)
			{
				float sq = distances[w];
				if (sq < closestDistanceSq)
				{
					closest = w;
					closestDistanceSq = sq;
				}
			}

			if (IsLineOfSightClear(position,closest.transform.position))
			{
				return closest;
			}

			todo.Remove(closest);
		}
		return null;
	}

	/// <summary>
	/// Walks target points from last to first and prepends a route between the nearest waypoints of
	/// each consecutive pair. Each route ends at the start of the following pair, so the final
	/// insert adds only the first waypoint. Needs at least one target point. A failed route adds
	/// nothing.
	/// </summary>
	public void GeneratePathThroughPoints(List<Vector3> targetPoints,List<Vector3> generatedPath)
	{		
		AIWayPoint destinationPoint = GetClosestWayPoint(targetPoints[targetPoints.Count-1]);
		for (int i = targetPoints.Count - 2;i >= 0;--i)
		{
			AIWayPoint nextPoint = GetClosestWayPoint(targetPoints[i]);
			FindRoute(nextPoint,destinationPoint,generatedPath,0);
			destinationPoint = nextPoint;
		}

		generatedPath.Insert(0,destinationPoint.transform.position);
	}

	/// <summary>
	/// Depth-limited greedy depth-first search: a direct link ends it, otherwise neighbours are
	/// tried nearest-to-destination first. Positions are prepended while unwinding, so currentPoint
	/// itself is not added. Calls run at depths 0 to 10, allowing up to 11 links, with no visited
	/// set.
	/// </summary>
	bool FindRoute(AIWayPoint currentPoint, AIWayPoint detinationPoint, List<Vector3> generatedPath,int depth)
	{
		for (int i = 0;i < currentPoint.m_links.Count;++i)
		{
			if (currentPoint.m_links[i].m_end == detinationPoint)
			{
				generatedPath.Insert(0,currentPoint.m_links[i].m_end.transform.position);
				return true;
			}
		}

		depth++;
		if (depth > 10) return false;

		List<AIWayPointLink> links = new List<AIWayPointLink>(currentPoint.m_links);
		links.Sort(delegate(AIWayPointLink a,AIWayPointLink b) { 
			float adist = (a.m_end.transform.position - detinationPoint.transform.position).sqrMagnitude;
			float bdist = (b.m_end.transform.position - detinationPoint.transform.position).sqrMagnitude;
			if (adist > bdist) return 1;
			if (bdist > adist) return -1;
			return 0;
		});
		for (int i = 0;i < links.Count;++i)
		{
			if (FindRoute(links[i].m_end,detinationPoint,generatedPath,depth))
			{
				generatedPath.Insert(0,links[i].m_end.transform.position);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A* record: heuristic is the straight-line distance to the target, and distanceTo stays at
	/// MaxValue until a link reaches this point.
	/// </summary>
	class AstarWayPoint {
		public AIWayPoint point;
		public AstarWayPoint prev;

		public float heuristic;
		public float distanceTo = float.MaxValue;
		public float total;

		public AstarWayPoint(AIWayPoint source, AIWayPoint target)
		{
			point = source;
			heuristic = (point.transform.position - target.transform.position).magnitude;
		}
	};

	/// <summary>
	/// The open list is re-totalled and ordered on every pass, and its first entry is expanded.
	/// Reaching the destination returns the chain from source to destination; an empty open list
	/// returns null.
	/// </summary>
	List<AIWayPoint> AstarWaypointRouteBetween(AIWayPoint sourcePoint, AIWayPoint destinationPoint, float maxPreferredDistance)
	{
		List<AstarWayPoint> openPoints = new List<AstarWayPoint>();
		List<AstarWayPoint> closedPoints = new List<AstarWayPoint>();

		AstarWayPoint start = new AstarWayPoint(sourcePoint,destinationPoint);
		start.distanceTo = 0;
		openPoints.Add(start);

		while(openPoints.Count > 0)
		{
			openPoints.ForEach(delegate(AstarWayPoint obj) { obj.total = obj.distanceTo + obj.heuristic; });
			openPoints.SortAscending( m => m.total );

			AstarWayPoint current = openPoints.PopFront();
			closedPoints.Add(current);

			if (current.point == destinationPoint)
			{
				List<AIWayPoint> ret = new List<AIWayPoint>();
				AstarWayPoint p = current;
				while(p.prev != null) {
					ret.Insert(0,p.point);
					p = p.prev;
				}
				ret.Insert(0,p.point);
				return ret;
			}

			foreach (AIWayPointLink link in current.point.m_links)
			{
				if (closedPoints.Find(a => a.point == link.m_end) != null)
				{
					// skip if this was already processed
					continue;
				}

				// A link of 12 with maxPreferredDistance 10 costs 24, while a link of 9 costs 9.
				float distToNext = (link.m_end.transform.position - current.point.transform.position).magnitude;
				if (distToNext > maxPreferredDistance) distToNext *= 2; // penalise distant links

				AstarWayPoint open = openPoints.Find(a => a.point == link.m_end);
				if (open == null)
				{
					open = new AstarWayPoint(link.m_end,destinationPoint);
					openPoints.Add(open);
				}

				distToNext += current.distanceTo;
				if (open.distanceTo > distToNext)
				{
					open.distanceTo = distToNext;
					open.prev = current;
				} 
			}
		}
		return null;
	}

	List<Vector3> AstarRouteBetween(AIWayPoint from,AIWayPoint to,float maxPreferredDistance)
	{
		List<AIWayPoint> points = AstarWaypointRouteBetween(from,to,maxPreferredDistance);
		if (points != null)
		{
			List<Vector3> ret = new List<Vector3>();
			foreach(AIWayPoint p in points)
			{
				ret.Add(p.transform.position);
			}
			return ret;
		}
		return null;
	}

	public List<Vector3> AstarRouteBetween(Vector3 from, Vector3 to,float maxPreferredDistance)
	{
		AIWayPoint f = GetClosestWayPoint(from);
		AIWayPoint t = GetClosestWayPoint(to);
		return AstarRouteBetween(f,t,maxPreferredDistance);
	}

	/// <summary>
	/// The start waypoint must be visible from the start position; null when none is.
	/// </summary>
	public List<Vector3> AstarRouteBetweenLOS(Vector3 from, Vector3 to,float maxPreferredDistance)
	{
		AIWayPoint f = GetClosestVisibleWayPoint(from);
		if (f == null) return null;
		AIWayPoint t = GetClosestWayPoint(to);
		return AstarRouteBetween(f,t,maxPreferredDistance);
	}
}
