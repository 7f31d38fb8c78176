/*
 * Forwards waypoint display to a shared marker on non-PC devices: the first marker created without
 * a shared one adds it, AddMarker stores the target and starts it moving, and enabling or
 * disabling stops it; on PC these calls do nothing.
 */
using UnityEngine;

class WaypointMarker : MonoBehaviour
{
	public GameObject m_model;
	public Vector3 m_size = Vector3.one;
	public Vector3 m_rotationSpeed = Vector3.zero;
	
	Vector3 m_targetPos = Vector3.zero;

	void Awake()
	{
		if(!SharedWaypointMarker.Instance() && !Device.IsPC())
		{
			SharedWaypointMarker marker = gameObject.AddComponent<SharedWaypointMarker>();
			marker.Initialise(m_model, m_size, m_rotationSpeed);
		}
	}
	
	void OnEnable()
	{
		SetMoving(false);
	}
	void OnDisable()
	{
		SetMoving(false);
	}
	
	public void AddMarker(Vector3 targetPos)
	{
		m_targetPos = targetPos;
		SetMoving(true);
	}
	
	public void SetMoving(bool state)
	{
		if(Device.IsPC())
		{
			return;
		}
		if(SharedWaypointMarker.Instance())
		{
			SharedWaypointMarker.Instance().SetMoving(this, state, m_targetPos);
		}	
	}
}
