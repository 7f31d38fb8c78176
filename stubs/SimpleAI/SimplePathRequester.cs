// Stand-in for the SimpleAI plug-in (SimplePathRequester and its callbacks): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
	public interface IPathTerrain
	{
	}

	public interface IPathRequestQuery
	{
		Vector3[] GetSolutionPath(IPathTerrain terrain);

		void GetSolutionPath(IPathTerrain terrain, ref List<Vector3> path, bool includeStart);
	}

	public delegate void PathRequestSucceeded(IPathTerrain terrain, IPathRequestQuery request);

	public delegate void PathRequestFailed();

	/// <summary>
	/// Holds one path request at a time and answers it on its next Update through the callbacks:
	/// a straight line when nothing blocks, else an A* path around the static colliders.
	/// </summary>
	public class SimplePathRequester : MonoBehaviour
	{
		private PathRequest m_request;
		private PhysicsPathTerrain m_terrain = new PhysicsPathTerrain();

		public bool RequestPath(Vector3 start, Vector3 goal, PathRequestSucceeded onSucceeded, PathRequestFailed onFailed)
		{
			m_request = new PathRequest(start, goal, onSucceeded, onFailed);
			return true;
		}

		public bool IsRequestActive()
		{
			return m_request != null;
		}

		public void CancelActiveRequest()
		{
			m_request = null;
		}

		void Update()
		{
			PathRequest request = m_request;
			if (request == null)
			{
				return;
			}
			m_request = null;
			if (request.Solve(m_terrain))
			{
				if (request.m_onSucceeded != null)
				{
					request.m_onSucceeded(m_terrain, request);
				}
			}
			else if (request.m_onFailed != null)
			{
				request.m_onFailed();
			}
		}
	}

	internal class PathRequest : IPathRequestQuery
	{
		public readonly PathRequestSucceeded m_onSucceeded;
		public readonly PathRequestFailed m_onFailed;
		private Vector3 m_start;
		private Vector3 m_goal;
		private List<Vector3> m_path;

		public PathRequest(Vector3 start, Vector3 goal, PathRequestSucceeded onSucceeded, PathRequestFailed onFailed)
		{
			m_start = start;
			m_goal = goal;
			m_onSucceeded = onSucceeded;
			m_onFailed = onFailed;
		}

		public bool Solve(PhysicsPathTerrain terrain)
		{
			m_path = terrain.FindPath(m_start, m_goal);
			return m_path != null;
		}

		/// <summary>
		/// The waypoints after the start, ending at the goal.
		/// </summary>
		public Vector3[] GetSolutionPath(IPathTerrain terrain)
		{
			return m_path.ToArray();
		}

		public void GetSolutionPath(IPathTerrain terrain, ref List<Vector3> path, bool includeStart)
		{
			path.Clear();
			if (includeStart)
			{
				path.Add(m_start);
			}
			path.AddRange(m_path);
		}
	}
}
