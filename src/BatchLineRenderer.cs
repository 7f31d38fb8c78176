using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects lines, as pairs of points in its panel's space, to be drawn together in one batch.
/// </summary>
public class BatchLineRenderer : MonoBehaviour
{
	private List<Vector3> m_points = new List<Vector3>();

	public void AddLine(Vector3 start, Vector3 end)
	{
		m_points.Add(start);
		m_points.Add(end);
	}

	public void Clear()
	{
		m_points.Clear();
	}
}
