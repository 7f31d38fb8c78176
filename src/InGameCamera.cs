using UnityEngine;

/// <summary>
/// The one rendering camera of a mission. It takes the pose of a target object (a camera rig such
/// as the PlayerCamera, a drop-off camera or a droid camera) and blends from its current pose to a
/// new target over a given time.
/// </summary>
public class InGameCamera : MonoBehaviour
{
	static InGameCamera g_instance = null;

	/// <summary>
	/// The target reached; it changes only when an interpolation finishes.
	/// </summary>
	public GameObject m_target = null;

	Camera m_camera;
	GameObject m_interpTarget = null;
	Vector3 m_fromPosition;
	Quaternion m_fromRotation;
	float m_interpTime = 0.0f;
	float m_interpDuration = 0.0f;

	public static InGameCamera Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Called once the camera sits under the camera manager. The camera is the main one, which the
	/// map camera untags while the map shows.
	/// </summary>
	public void Init()
	{
		m_camera = GetCamera();
		m_camera.tag = "MainCamera";
	}

	public Camera GetCamera()
	{
		if (m_camera == null)
		{
			m_camera = camera;
			if (m_camera == null)
			{
				m_camera = gameObject.AddComponent<Camera>();
			}
		}
		return m_camera;
	}

	public void SetFov(float fov)
	{
		GetCamera().fieldOfView = fov;
	}

	/// <summary>
	/// Cuts to the target at once, ending any interpolation.
	/// </summary>
	public void SetTarget(GameObject target)
	{
		m_target = target;
		m_interpTarget = null;
		ApplyPose();
	}

	public GameObject GetTarget()
	{
		return m_target;
	}

	public GameObject GetInterpTarget()
	{
		return m_interpTarget;
	}

	public bool IsInterpolating()
	{
		return m_interpTarget != null;
	}

	/// <summary>
	/// Blends from the current pose to the target's live pose over the time (scaled seconds). Asking
	/// again for the target already being blended to lets that blend go on.
	/// </summary>
	public void InterpToNewTarget(GameObject target, float time)
	{
		if (target == null || (IsInterpolating() && target == m_interpTarget))
		{
			return;
		}
		m_interpTarget = target;
		m_fromPosition = transform.position;
		m_fromRotation = transform.rotation;
		m_interpTime = 0.0f;
		m_interpDuration = time;
		// A zero time cuts at once.
		AdvanceInterpolation(0.0f);
		ApplyPose();
	}

	/// <summary>
	/// Drives the blend while time is paused (the caller passes real seconds).
	/// </summary>
	public void ManuallyUpdateInterpolation(float deltaTime)
	{
		AdvanceInterpolation(deltaTime);
		ApplyPose();
	}

	/// <summary>
	/// The turn applied to stick and key input so that "up" moves away from the viewer: the
	/// target's MovementRotation when it has one, else the camera's heading.
	/// </summary>
	public Quaternion GetMovementRotation()
	{
		GameObject target = IsInterpolating() ? m_interpTarget : m_target;
		if (target != null)
		{
			MovementRotation rotation = target.GetComponent<MovementRotation>();
			if (rotation != null)
			{
				return rotation.m_rotation;
			}
		}
		return Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f);
	}

	/// <summary>
	/// After the rigs have moved in their Update.
	/// </summary>
	void LateUpdate()
	{
		AdvanceInterpolation(Time.deltaTime);
		ApplyPose();
	}

	void AdvanceInterpolation(float deltaTime)
	{
		if (!IsInterpolating())
		{
			return;
		}
		m_interpTime += deltaTime;
		if (m_interpTime >= m_interpDuration)
		{
			m_target = m_interpTarget;
			m_interpTarget = null;
		}
	}

	void ApplyPose()
	{
		if (IsInterpolating())
		{
			Transform target = m_interpTarget.transform;
			// Eases in and out.
			float t = Mathf.Clamp01(m_interpTime / m_interpDuration);
			t = t * t * (3.0f - 2.0f * t);
			transform.position = Vector3.Lerp(m_fromPosition, target.position, t);
			transform.rotation = Quaternion.Slerp(m_fromRotation, target.rotation, t);
		}
		else if (m_target != null)
		{
			transform.position = m_target.transform.position;
			transform.rotation = m_target.transform.rotation;
		}
	}
}
