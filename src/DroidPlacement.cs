using UnityEngine;

/// <summary>
/// A droid the player places by dragging it: it bids for screen touches that land near it, then
/// follows the touch over the ground until the touch ends. DroidCamera watches the drag.
/// </summary>
public class DroidPlacement : MonoBehaviour
{
	/// <summary>
	/// How near the droid (in world units on the ground) a touch must land to pick it up.
	/// </summary>
	public float m_selectRadius = 2.0f;

	bool m_isDragging = false;
	Vector3 m_currentTouchPosition;

	void OnEnable()
	{
		if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().AddActor(
				new BidForScreenTouchCallback(this.BidForScreenTouchCallback),
				new BeginScreenTouchCallback(this.BeginScreenTouchCallback),
				new UpdateScreenTouchCallback(this.UpdateScreenTouchCallback),
				new EndScreenTouchCallback(this.EndScreenTouchCallback));
		}
	}

	void OnDisable()
	{
		m_isDragging = false;
		if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().RemoveActor(
				new BidForScreenTouchCallback(this.BidForScreenTouchCallback),
				new BeginScreenTouchCallback(this.BeginScreenTouchCallback),
				new UpdateScreenTouchCallback(this.UpdateScreenTouchCallback),
				new EndScreenTouchCallback(this.EndScreenTouchCallback));
		}
	}

	public bool IsDragging()
	{
		return m_isDragging;
	}

	/// <summary>
	/// The point on the ground under the touch, while dragging.
	/// </summary>
	public Vector3 GetCurrentTouchPosition()
	{
		return m_currentTouchPosition;
	}

	/// <summary>
	/// Nearer touches bid higher; -1 declines.
	/// </summary>
	float BidForScreenTouchCallback(Vector2 screenPosition)
	{
		Vector3 worldPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition, transform.position.y);
		float distance = (worldPosition - transform.position).magnitude;
		if (distance < m_selectRadius)
		{
			return 1.0f + (m_selectRadius - distance);
		}
		return -1.0f;
	}

	void BeginScreenTouchCallback(Vector2 screenPosition)
	{
		m_isDragging = true;
		UpdateScreenTouchCallback(screenPosition);
	}

	void UpdateScreenTouchCallback(Vector2 screenPosition)
	{
		m_currentTouchPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition, transform.position.y);
		transform.position = m_currentTouchPosition;
	}

	void EndScreenTouchCallback(Vector2 screenPosition)
	{
		m_isDragging = false;
	}
}
