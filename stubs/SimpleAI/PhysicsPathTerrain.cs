// Stand-in for the SimpleAI plug-in (the terrain a path is planned on): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Navigation
{
	/// <summary>
	/// A grid laid on the start's height and sampled from the physics scene: a cell is blocked when
	/// a solid collider without a rigidbody (a wall, not a character) lies within the agent's
	/// radius of its centre, at waist height.
	/// </summary>
	internal class PhysicsPathTerrain : IPathTerrain
	{
		private const float CELL_SIZE = 1.0f;
		private const float AGENT_RADIUS = 0.45f;
		private const float PROBE_HEIGHT = 1.0f;
		private const float SEGMENT_STEP = 0.25f;
		private const int MAX_EXPANDED = 10000;

		private static readonly int[] g_dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
		private static readonly int[] g_dz = { 0, 0, 1, -1, 1, -1, 1, -1 };

		private Vector3 m_origin;
		private Dictionary<long, bool> m_clearCells = new Dictionary<long, bool>();

		/// <summary>
		/// The waypoints from start to goal (the start left out), or null when the goal cannot be
		/// reached.
		/// </summary>
		public List<Vector3> FindPath(Vector3 start, Vector3 goal)
		{
			if (IsSegmentClear(start, goal))
			{
				return new List<Vector3> { goal };
			}
			m_origin = start;
			m_clearCells.Clear();
			int goalX = Mathf.RoundToInt((goal.x - start.x) / CELL_SIZE);
			int goalZ = Mathf.RoundToInt((goal.z - start.z) / CELL_SIZE);
			if (!IsCellClear(goalX, goalZ))
			{
				return null;
			}
			List<Vector3> cells = AStar(goalX, goalZ);
			if (cells == null)
			{
				return null;
			}
			cells[cells.Count - 1] = goal;
			return StringPull(start, cells);
		}

		private List<Vector3> AStar(int goalX, int goalZ)
		{
			Dictionary<long, float> costs = new Dictionary<long, float>();
			Dictionary<long, long> cameFrom = new Dictionary<long, long>();
			SortedSet<(float, long)> open = new SortedSet<(float, long)>();
			long startKey = Key(0, 0);
			long goalKey = Key(goalX, goalZ);
			costs[startKey] = 0.0f;
			open.Add((Heuristic(0, 0, goalX, goalZ), startKey));
			int expanded = 0;
			while (open.Count > 0 && expanded++ < MAX_EXPANDED)
			{
				(float, long) best = open.Min;
				open.Remove(best);
				long key = best.Item2;
				if (key == goalKey)
				{
					return BuildPath(cameFrom, key);
				}
				int x = KeyX(key);
				int z = KeyZ(key);
				for (int i = 0; i < 8; i++)
				{
					int nx = x + g_dx[i];
					int nz = z + g_dz[i];
					if (!IsCellClear(nx, nz) || (i >= 4 && (!IsCellClear(nx, z) || !IsCellClear(x, nz))))
					{
						continue;
					}
					long next = Key(nx, nz);
					float cost = costs[key] + (i >= 4 ? 1.4142135f : 1.0f);
					float oldCost;
					if (costs.TryGetValue(next, out oldCost))
					{
						if (oldCost <= cost)
						{
							continue;
						}
						open.Remove((oldCost + Heuristic(nx, nz, goalX, goalZ), next));
					}
					costs[next] = cost;
					cameFrom[next] = key;
					open.Add((cost + Heuristic(nx, nz, goalX, goalZ), next));
				}
			}
			return null;
		}

		private List<Vector3> BuildPath(Dictionary<long, long> cameFrom, long key)
		{
			List<Vector3> cells = new List<Vector3>();
			long previous;
			while (cameFrom.TryGetValue(key, out previous))
			{
				cells.Add(CellCentre(KeyX(key), KeyZ(key)));
				key = previous;
			}
			cells.Reverse();
			return cells;
		}

		/// <summary>
		/// Keeps only the corners: each waypoint is the furthest one still in clear sight of the last.
		/// </summary>
		private List<Vector3> StringPull(Vector3 start, List<Vector3> cells)
		{
			List<Vector3> path = new List<Vector3>();
			Vector3 from = start;
			int i = 0;
			while (i < cells.Count)
			{
				int furthest = i;
				for (int j = cells.Count - 1; j > i; j--)
				{
					if (IsSegmentClear(from, cells[j]))
					{
						furthest = j;
						break;
					}
				}
				from = cells[furthest];
				path.Add(from);
				i = furthest + 1;
			}
			return path;
		}

		/// <summary>
		/// The agent already stands at the first point, so only the points after it are probed.
		/// </summary>
		private bool IsSegmentClear(Vector3 from, Vector3 to)
		{
			Vector3 delta = to - from;
			delta.y = 0.0f;
			int steps = Mathf.Max(1, Mathf.CeilToInt(delta.magnitude / SEGMENT_STEP));
			for (int i = 1; i <= steps; i++)
			{
				Vector3 point = from + delta * ((float)i / steps);
				point.y = from.y;
				if (!IsPointClear(point))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsCellClear(int x, int z)
		{
			if (x == 0 && z == 0)
			{
				return true;
			}
			long key = Key(x, z);
			bool clear;
			if (!m_clearCells.TryGetValue(key, out clear))
			{
				clear = IsPointClear(CellCentre(x, z));
				m_clearCells[key] = clear;
			}
			return clear;
		}

		private static bool IsPointClear(Vector3 point)
		{
			point.y += PROBE_HEIGHT;
			foreach (Collider collider in Physics.OverlapSphere(point, AGENT_RADIUS, Physics.DefaultRaycastLayers))
			{
				if (!collider.isTrigger && collider.attachedRigidbody == null)
				{
					return false;
				}
			}
			return true;
		}

		private Vector3 CellCentre(int x, int z)
		{
			return new Vector3(m_origin.x + x * CELL_SIZE, m_origin.y, m_origin.z + z * CELL_SIZE);
		}

		private static float Heuristic(int x, int z, int goalX, int goalZ)
		{
			int dx = Mathf.Abs(goalX - x);
			int dz = Mathf.Abs(goalZ - z);
			return Mathf.Max(dx, dz) + 0.4142135f * Mathf.Min(dx, dz);
		}

		private static long Key(int x, int z)
		{
			return ((long)x << 32) | (uint)z;
		}

		private static int KeyX(long key)
		{
			return (int)(key >> 32);
		}

		private static int KeyZ(long key)
		{
			return (int)(key & 0xffffffffL);
		}
	}
}
