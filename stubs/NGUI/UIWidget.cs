// Stand-in for the NGUI plug-in (widgets, panel, font): written from the project's callers.
using UnityEngine;

/// Base of the drawn elements: colour, alpha, size and the panel that draws it.
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// The nearest UIPanel in the parents (the widget's own object included).
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null)
				{
					return p;
				}
			}
			return null;
		}
	}
}

public class UILabel : UIWidget
{
	string m_text = "";

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? ""; }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}

/// Draws the widgets below it; alpha multiplies theirs. A clip region (centre xy, size zw, in
/// local units) bounds the visible area; without one the whole screen is visible.
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 baseClipRegion = Vector4.zero;
	public Vector2 clipOffset = Vector2.zero;

	/// Bottom-left, top-left, top-right, bottom-right of the visible area in world space.
	public Vector3[] worldCorners
	{
		get
		{
			if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
			{
				float cx = baseClipRegion.x + clipOffset.x;
				float cy = baseClipRegion.y + clipOffset.y;
				float x = baseClipRegion.z * 0.5f;
				float y = baseClipRegion.w * 0.5f;
				return new Vector3[]
				{
					transform.TransformPoint(new Vector3(cx - x, cy - y, 0f)),
					transform.TransformPoint(new Vector3(cx - x, cy + y, 0f)),
					transform.TransformPoint(new Vector3(cx + x, cy + y, 0f)),
					transform.TransformPoint(new Vector3(cx + x, cy - y, 0f)),
				};
			}
			Camera cam = UICamera.FindCameraFor(gameObject);
			if (cam != null)
			{
				return new Vector3[]
				{
					cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)),
					cam.ViewportToWorldPoint(new Vector3(0f, 1f, 0f)),
					cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)),
					cam.ViewportToWorldPoint(new Vector3(1f, 0f, 0f)),
				};
			}
			float big = 1e6f;
			return new Vector3[]
			{
				new Vector3(-big, -big, 0f), new Vector3(-big, big, 0f),
				new Vector3(big, big, 0f), new Vector3(big, -big, 0f),
			};
		}
	}

	/// Rebuilds the draw calls: nothing is drawn by the stand-in.
	public void Refresh()
	{
	}
}
