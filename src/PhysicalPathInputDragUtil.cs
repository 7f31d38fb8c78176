using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns a drag that starts on the player into a path on the ground: a node is laid each time the
/// drag has moved m_nodeSpacing from the last one. The player is sent toward the drag's point
/// (PlayerControls.m_moveTarget) and the path is shown by the PhysicalPathRenderer on the same
/// object.
/// </summary>
public class PhysicalPathInputDragUtil
{
	/// <summary>
	/// How near the object (world units on the ground) a press must land to select it.
	/// </summary>
	public float m_selectRadius = 1.5f;
	public float m_nodeSpacing = 1.0f;

	GameObject m_owner;
	PlayerControls m_controls;
	List<Vector3> m_path = new List<Vector3>(128);

	public void Init(GameObject owner)
	{
		m_owner = owner;
		m_controls = owner.GetComponent<PlayerControls>();
	}

	public bool IsSelectingObject(Vector3 screenPosition, Vector3 objectPosition)
	{
		Vector3 worldPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition, objectPosition.y);
		return (worldPosition - objectPosition).sqrMagnitude < m_selectRadius * m_selectRadius;
	}

	public void ClearPath()
	{
		m_path.Clear();
		UpdateRenderer();
	}

	public void AddNodeFromScreenInput(Vector3 screenPosition, Vector3 objectPosition)
	{
		Vector3 worldPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition, objectPosition.y);
		Vector3 last = m_path.Count > 0 ? m_path[m_path.Count - 1] : objectPosition;
		if ((worldPosition - last).sqrMagnitude < m_nodeSpacing * m_nodeSpacing)
		{
			return;
		}
		m_path.Add(worldPosition);
		if (m_controls != null)
		{
			m_controls.m_moveTarget = worldPosition;
		}
		UpdateRenderer();
	}

	void UpdateRenderer()
	{
		PhysicalPathRenderer pathRenderer = m_owner != null ? m_owner.GetComponent<PhysicalPathRenderer>() : null;
		if (pathRenderer != null)
		{
			pathRenderer.SetPath(m_path);
		}
	}
}
