using UnityEngine;

/// <summary>
/// Keeps the widgets under it inside the view of the camera above it: Reset puts the panel back
/// where it started and then moves it just enough to bring its widgets on screen.
/// </summary>
public class UIPanelKeepOnScreen : MonoBehaviour
{
	private Vector3 m_startPosition;

	private void Awake()
	{
		m_startPosition = transform.localPosition;
	}

	private void Start()
	{
		Reset();
	}

	public void Reset()
	{
		transform.localPosition = m_startPosition;

		Camera uiCamera = GameObjectUtils.FindComponentInParents<Camera>(transform);
		if (uiCamera == null)
		{
			return;
		}
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false, true);
		if (bounds.size == Vector3.zero)
		{
			return;
		}

		Vector3 min = uiCamera.WorldToViewportPoint(bounds.min);
		Vector3 max = uiCamera.WorldToViewportPoint(bounds.max);
		Vector3 shift = Vector3.zero;
		shift.x = min.x < 0.0f ? -min.x : (max.x > 1.0f ? Mathf.Max(1.0f - max.x, -min.x) : 0.0f);
		shift.y = min.y < 0.0f ? -min.y : (max.y > 1.0f ? Mathf.Max(1.0f - max.y, -min.y) : 0.0f);
		if (shift == Vector3.zero)
		{
			return;
		}
		transform.position += uiCamera.ViewportToWorldPoint(min + shift) - uiCamera.ViewportToWorldPoint(min);
	}
}
