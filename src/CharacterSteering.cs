using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steers a character (civilian, escortee, reinforcement, monster) along its way points by setting
/// its rigidbody velocity, at the walk speed, the run speed or a set speed, and turns it toward
/// its velocity or a point. The owner calls UpdateCharacter each frame.
/// </summary>
public class CharacterSteering : MonoBehaviour
{
	enum eSpeed
	{
		WALK,
		RUN,
		SET
	}

	/// <summary>
	/// A way point closer than this on the ground plane counts as reached.
	/// </summary>
	const float REACHED_DISTANCE = 0.5f;
	/// <summary>
	/// The radius swept when checking that the next way point is in clear sight.
	/// </summary>
	const float SIGHT_RADIUS = 0.45f;
	const float TURN_SPEED = 10.0f;

	public float m_walkSpeed = 1.5f;
	public float m_runSpeed = 4.0f;

	List<Vector3> m_wayPoints = new List<Vector3>(32);
	/// <summary>
	/// The last target given; kept once reached so callers can compare a new goal with it.
	/// </summary>
	Vector3 m_targetPosition;
	eSpeed m_speedType = eSpeed.WALK;
	float m_setSpeed = 0.0f;
	float m_pausedUntil = -1.0f;
	bool m_lookAtPoint = false;
	Vector3 m_lookPoint;

	void Awake()
	{
		m_targetPosition = transform.position;
	}

	public void SetSpeed(float speed)
	{
		m_setSpeed = speed;
		m_speedType = eSpeed.SET;
	}

	/// <summary>
	/// Run and Walk read m_runSpeed and m_walkSpeed at each update, so later changes to them apply.
	/// </summary>
	public void Run()
	{
		m_speedType = eSpeed.RUN;
	}

	public void Walk()
	{
		m_speedType = eSpeed.WALK;
	}

	float GetSpeed()
	{
		switch (m_speedType)
		{
			case eSpeed.RUN:
				return m_runSpeed;
			case eSpeed.WALK:
				return m_walkSpeed;
			default:
				return m_setSpeed;
		}
	}

	/// <summary>
	/// Drops the current path and heads straight for the position.
	/// </summary>
	public void SetTargetPosition(Vector3 position)
	{
		m_wayPoints.Clear();
		AddWayPoint(position);
	}

	/// <summary>
	/// Moves the final target but keeps the way points before it (a detour around a wall).
	/// </summary>
	public void ChangeTargetPosition(Vector3 position)
	{
		if (m_wayPoints.Count == 0)
		{
			m_wayPoints.Add(position);
		}
		else
		{
			m_wayPoints[m_wayPoints.Count - 1] = position;
		}
		m_targetPosition = position;
	}

	public Vector3 GetTargetPosition()
	{
		return m_targetPosition;
	}

	public bool HasTarget()
	{
		return m_wayPoints.Count > 0;
	}

	/// <summary>
	/// With no path the character stays where it is.
	/// </summary>
	public void ClearPath()
	{
		m_wayPoints.Clear();
		m_targetPosition = transform.position;
	}

	public void AddWayPoint(Vector3 position)
	{
		m_wayPoints.Add(position);
		m_targetPosition = position;
	}

	public void AddWayPoints(List<Vector3> positions)
	{
		foreach (Vector3 position in positions)
		{
			AddWayPoint(position);
		}
	}

	/// <summary>
	/// Puts a detour ahead of the current way points.
	/// </summary>
	public void AddWayPointsToStart(Vector3[] positions)
	{
		m_wayPoints.InsertRange(0, positions);
		m_targetPosition = m_wayPoints[m_wayPoints.Count - 1];
	}

	/// <summary>
	/// The live list, first way point first.
	/// </summary>
	public List<Vector3> GetWayPointList()
	{
		return m_wayPoints;
	}

	public Vector3 GetNextWayPointPosition()
	{
		return m_wayPoints.Count > 0 ? m_wayPoints[0] : m_targetPosition;
	}

	public bool CanSeeNextWayPoint()
	{
		return m_wayPoints.Count == 0 || IsClear(transform.position, m_wayPoints[0], LayerManager.m_solidWorldLayers, SIGHT_RADIUS);
	}

	/// <summary>
	/// Skips every way point that can be cut: from each point kept, the next kept is the furthest
	/// one in clear sight (a sweep of the radius against the mask).
	/// </summary>
	public void OptimisePath(LayerMask mask, float radius)
	{
		List<Vector3> path = new List<Vector3>(m_wayPoints.Count);
		Vector3 from = transform.position;
		int i = 0;
		while (i < m_wayPoints.Count)
		{
			int furthest = i;
			for (int j = m_wayPoints.Count - 1; j > i; j--)
			{
				if (IsClear(from, m_wayPoints[j], mask, radius))
				{
					furthest = j;
					break;
				}
			}
			from = m_wayPoints[furthest];
			path.Add(from);
			i = furthest + 1;
		}
		m_wayPoints.Clear();
		m_wayPoints.AddRange(path);
	}

	static bool IsClear(Vector3 from, Vector3 to, int mask, float radius)
	{
		Vector3 toTarget = to - from;
		float distance = toTarget.magnitude;
		if (distance < 0.001f)
		{
			return true;
		}
		RaycastHit hit;
		Ray ray = new Ray(from, toTarget);
		if (radius > 0.0f)
		{
			return !Physics.SphereCast(ray, radius, out hit, distance, mask);
		}
		return !Physics.Raycast(ray, out hit, distance, mask);
	}

	/// <summary>
	/// Holds the character still for the time; a longer pause already running is kept.
	/// </summary>
	public void PauseMovement(float time)
	{
		m_pausedUntil = Mathf.Max(m_pausedUntil, Time.time + time);
	}

	public void LookAtPoint(Vector3 point)
	{
		m_lookAtPoint = true;
		m_lookPoint = point;
	}

	public void LookInVelocityDirection()
	{
		m_lookAtPoint = false;
	}

	public void UpdateCharacter(float deltaTime)
	{
		Vector3 position = transform.position;
		while (m_wayPoints.Count > 0 && FlatDistanceSqr(m_wayPoints[0], position) < REACHED_DISTANCE * REACHED_DISTANCE)
		{
			m_wayPoints.RemoveAt(0);
		}

		Vector3 velocity = Vector3.zero;
		if (m_wayPoints.Count > 0 && Time.time >= m_pausedUntil)
		{
			Vector3 toTarget = m_wayPoints[0] - position;
			toTarget.y = 0.0f;
			velocity = toTarget.normalized * GetSpeed();
		}

		Rigidbody body = rigidbody;
		if (body != null)
		{
			velocity.y = body.velocity.y;
			// Halfway blending each frame smooths out changes in direction.
			body.velocity = Vector3.Lerp(body.velocity, velocity, 0.5f);
		}
		else
		{
			transform.position = position + velocity * deltaTime;
		}

		Vector3 lookDirection = m_lookAtPoint ? m_lookPoint - position : velocity;
		lookDirection.y = 0.0f;
		if (lookDirection.sqrMagnitude > 0.01f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookDirection), Mathf.Clamp01(TURN_SPEED * deltaTime));
		}
	}

	static float FlatDistanceSqr(Vector3 a, Vector3 b)
	{
		a.y = 0.0f;
		b.y = 0.0f;
		return (a - b).sqrMagnitude;
	}
}
