/*
 * Maps mouse input to PlayerControls: both buttons are forwarded as touches, then a left tap sets
 * a move target, a left drag shoots at the ground point under the pointer, a quick second tap
 * cancels shooting, and a held right button zooms the camera.
 */
using UnityEngine;

class PCCannonFodderPlayerInput : MonoBehaviour
{
    public PCCannonFodderPlayerInput()
    {
    }

	PlayerControls m_controls;
	PlayerCamera m_camera;
	float m_mouseDownTime = 0.0f;
	Vector3 m_mouseScreenStartPosition = Vector3.zero;
	Vector3 m_rightMouseLastZoomPosition = Vector3.zero;
	float m_rightButtonDownTime = -100.0f;
	float m_lastTapTime = -100.0f;

	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_camera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
	}

	void HandleMouseButton(int i)
	{
		Vector2 touchPosition = new Vector2();
		touchPosition.x = Input.mousePosition.x;
		touchPosition.y = Input.mousePosition.y;

		if (Input.GetMouseButton(i))
		{
			if (Input.GetMouseButtonDown(i))
			{
				m_controls.BeginTouch(i, touchPosition);
			}
			else
			{
				m_controls.UpdateTouch(i, touchPosition);
			}
		}
		else if (Input.GetMouseButtonUp(i))
		{
			m_controls.EndTouch(i, touchPosition);
		}
	}

	void Update()
	{
		if (m_controls.m_ignorePlayerInput)
		{
			return;
		}

		// Read before this frame's touches are forwarded, so a touch already reported as used
		// blocks the gestures below.
		bool ignorePlayerInput = (m_controls.IsTouchUsed(0));

		HandleMouseButton(0);
		HandleMouseButton(1);

		m_controls.m_action = false;
		m_controls.m_cancelShooting = false;

		if (ignorePlayerInput || Time.timeScale < 0.01f)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_mouseScreenStartPosition = Input.mousePosition;
			// Two presses under 0.2 seconds apart set m_cancelShooting for that one frame.
			m_controls.m_cancelShooting = ((Time.time - m_lastTapTime) < 0.2f);
			m_lastTapTime = Time.time;
		}
		// Dragging means moving more than about 12.2 pixels from the press point, since 150 is a
		// squared distance.
		bool dragged = (m_mouseScreenStartPosition - Input.mousePosition).sqrMagnitude > 150.0f;
		if (Input.GetMouseButton(0))
		{
			m_mouseDownTime += Time.deltaTime;
			if(dragged)
			{
				m_controls.m_wantsToShoot = true;
				m_controls.m_shootTargetPosition = InputUtils.GetMousePositionOnXZPlane();
			}
		}
		else
		{
			m_controls.m_wantsToShoot = false;
		}
		if(Input.GetMouseButtonUp(0))
		{
			// A release moves the player unless it was a drag lasting at least 0.15 seconds.
			if(!dragged || m_mouseDownTime < 0.15f)
			{
				m_controls.m_moveTarget = InputUtils.GetMousePositionOnXZPlane();
			}
			m_mouseDownTime = 0.0f;
		}

		if (Input.GetMouseButtonDown(1))
		{
			m_rightButtonDownTime = Time.time;
			m_rightMouseLastZoomPosition = Input.mousePosition;
		}
		
		if (Input.GetMouseButton(1) && ((Time.time - m_rightButtonDownTime) > 0.15f))
		{
			// Zoom uses per-frame horizontal movement because the last position is updated every
			// frame below; 50 pixels right gives Zoom(0.5) about the pointer's ground point.
			float zoomDelta = Input.mousePosition.x - m_rightMouseLastZoomPosition.x;
			m_camera.Zoom(zoomDelta * 0.01f, InputUtils.GetMousePositionOnXZPlane());
		}
		m_rightMouseLastZoomPosition = Input.mousePosition;
	}

}
