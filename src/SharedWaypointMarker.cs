using UnityEngine;

/// <summary>
/// One marker model for the whole squad (off PC): it spins at the leader's move target while the
/// leader walks there, and hides when he stops.
/// </summary>
class SharedWaypointMarker : MonoBehaviour
{
	static SharedWaypointMarker g_instance = null;

	GameObject m_model;
	Vector3 m_rotationSpeed;

	public static SharedWaypointMarker Instance()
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
	/// The model is copied, scaled by size, and spun by rotationSpeed (degrees a second per axis).
	/// </summary>
	public void Initialise(GameObject model, Vector3 size, Vector3 rotationSpeed)
	{
		if (model != null)
		{
			m_model = Instantiate(model) as GameObject;
			m_model.transform.localScale = size;
			m_model.SetActive(false);
		}
		m_rotationSpeed = rotationSpeed;
	}

	/// <summary>
	/// Only the leader's marker shows.
	/// </summary>
	public void SetMoving(WaypointMarker marker, bool moving, Vector3 targetPosition)
	{
		if (m_model == null || LocalPlayer.Instance() == null || marker.gameObject != LocalPlayer.Instance().gameObject)
		{
			return;
		}
		m_model.transform.position = targetPosition;
		m_model.SetActive(moving);
	}

	void Update()
	{
		if (m_model != null && m_model.activeSelf)
		{
			m_model.transform.rotation = m_model.transform.rotation * Quaternion.Euler(m_rotationSpeed * Time.deltaTime);
		}
	}
}
