using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its active children out in cells, in child order or by the sort function, on Start, on
/// Reposition and on the frame after repositionNow is set.
/// </summary>
public class SRUIGrid : MonoBehaviour
{
	public enum eArrangement
	{
		HORIZONTAL,
		VERTICAL
	}

	public eArrangement m_arrangement = eArrangement.HORIZONTAL;
	public float m_cellWidth = 200.0f;
	public float m_cellHeight = 200.0f;
	/// <summary>
	/// Cells per row (per column when vertical); 0 puts them all on one line.
	/// </summary>
	public int m_maxPerLine = 0;
	public bool repositionNow = false;

	private Comparison<Transform> m_sortFunction;

	public void SetSortFunction(Comparison<Transform> sortFunction)
	{
		m_sortFunction = sortFunction;
	}

	/// <summary>
	/// Parents the item to the grid and lays the grid out again.
	/// </summary>
	public void AddItem(Transform item)
	{
		item.parent = transform;
		item.localRotation = Quaternion.identity;
		item.localScale = Vector3.one;
		Reposition();
	}

	/// <summary>
	/// Children are detached before being destroyed, so items added in the same frame are laid out
	/// alone.
	/// </summary>
	public void DestroyItems()
	{
		List<Transform> items = new List<Transform>();
		foreach (Transform child in transform)
		{
			items.Add(child);
		}
		foreach (Transform item in items)
		{
			item.parent = null;
			Destroy(item.gameObject);
		}
	}

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> items = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				items.Add(child);
			}
		}
		if (m_sortFunction != null)
		{
			// Stable, so items that compare equal keep their child order.
			List<Transform> order = new List<Transform>(items);
			items.Sort((a, b) =>
			{
				int result = m_sortFunction(a, b);
				return result != 0 ? result : order.IndexOf(a) - order.IndexOf(b);
			});
		}

		for (int i = 0; i < items.Count; ++i)
		{
			int line = m_maxPerLine > 0 ? i / m_maxPerLine : 0;
			int cell = m_maxPerLine > 0 ? i % m_maxPerLine : i;
			Vector3 position = items[i].localPosition;
			if (m_arrangement == eArrangement.HORIZONTAL)
			{
				position.x = cell * m_cellWidth;
				position.y = -line * m_cellHeight;
			}
			else
			{
				position.x = line * m_cellWidth;
				position.y = -cell * m_cellHeight;
			}
			items[i].localPosition = position;
		}
	}

	private void Start()
	{
		Reposition();
	}

	private void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}
