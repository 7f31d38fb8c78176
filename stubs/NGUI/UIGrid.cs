// Stand-in for the NGUI plug-in (grid, scroll view, maths): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// Lays the children out in cells, row by row (Horizontal) or column by column (Vertical),
/// maxPerLine to a line (0: one line). Inactive children are skipped when hideInactive; sorted
/// orders them by name, onCustomSort by the given comparison. Runs at Start and whenever
/// repositionNow is set.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public Comparison<Transform> onCustomSort;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public virtual void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
			{
				list.Add(t);
			}
		}
		if (onCustomSort != null)
		{
			list.Sort(onCustomSort);
		}
		else if (sorted)
		{
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		}
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// Moves its panel's content: the transform moves and the panel's clip offset follows the
/// other way, so the visible area stays put on screen.
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	/// Moves by a world-space offset.
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 relative = transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero);
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(relative.x, relative.y);
		}
	}
}

public static class NGUIMath
{
	/// World bounds of the widgets on trans (and below it when considerChildren), of the active
	/// ones only unless considerInactive; a point at trans when there are none.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive, bool considerChildren)
	{
		UIWidget[] widgets = considerChildren
			? trans.GetComponentsInChildren<UIWidget>(considerInactive)
			: trans.GetComponents<UIWidget>();
		bool any = false;
		Bounds b = new Bounds(trans.position, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && !w.gameObject.activeInHierarchy)
			{
				continue;
			}
			float hx = w.width * 0.5f;
			float hy = w.height * 0.5f;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = w.transform.TransformPoint(new Vector3((i & 1) == 0 ? -hx : hx, (i & 2) == 0 ? -hy : hy, 0f));
				if (!any)
				{
					b = new Bounds(p, Vector3.zero);
					any = true;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		return b;
	}
}
