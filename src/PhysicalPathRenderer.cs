using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws a dragged path on the ground as a line.
/// </summary>
public class PhysicalPathRenderer : MonoBehaviour
{
	/// <summary>
	/// Lifts the line off the ground so it is not hidden by it.
	/// </summary>
	const float HEIGHT = 0.1f;

	LineRenderer m_line;

	void Awake()
	{
		m_line = gameObject.GetComponent<LineRenderer>();
		if (m_line == null)
		{
			m_line = gameObject.AddComponent<LineRenderer>();
		}
		m_line.SetVertexCount(0);
	}

	public void SetPath(List<Vector3> path)
	{
		m_line.SetVertexCount(path.Count);
		for (int i = 0; i < path.Count; i++)
		{
			m_line.SetPosition(i, path[i] + Vector3.up * HEIGHT);
		}
	}
}
