/*
 * Shooting target marker that mirrors the shoot target position and fire intent from the parent
 * PlayerControls every frame. It also tests whether a point falls inside its scaled radius and
 * finds the first bullet-blocking surface between the camera and the marker.
 */
using UnityEngine;

class TargetArea : MonoBehaviour
{	
	
	public float m_notShootingSpeed = 25.0f;
	public float m_shootingSpeed = 5.0f;

	public float m_range = 15.0f;
	public float m_maxStray = 2.0f;
	public float m_straySpeed = 0.5f;

	bool m_isInRange = true;
	bool m_isShooting;
	
	Vector3 m_worldPosition;

	PlayerControls m_controls;
	
	void Start()
	{
		// The controls are looked up in the parents once. Update reads them every frame from then
		// on.
		m_controls = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerControls)) as PlayerControls;
		m_worldPosition = transform.position;

		SetInRange();

	}

	void OnDisable()
	{}
		

	public Vector3 GetPosition()
	{
		return m_worldPosition;
	}

	public bool IsInRange()
	{
		return m_isInRange;
	}

	public bool IsShooting()
	{
		return m_isShooting;
		
	}

	public void SetShooting(bool toggle)
	{
	}


	void Update()
	{
		// The transform and the cached world position move together, so GetPosition and the
		// transform always agree after Update.
		transform.position = m_controls.m_shootTargetPosition;
		m_worldPosition = m_controls.m_shootTargetPosition;
		m_isShooting = m_controls.m_wantsToShoot;
	}

	public bool IsInSelectionArea( Vector3 position)
	{
		float distanceSqr = (transform.position-position).sqrMagnitude;
		// The radius is the world-space X scale. A scale of 2 accepts a point 1.5 away, since 2.25
		// < 4, and the test is strict.
		float radius = transform.lossyScale.x;
		return distanceSqr < radius*radius;
	}

    static Ray g_ray = new Ray();
    
	public Vector3 GetSelectedTargetPoint()
	{
		// With no current camera the marker's own position is returned unchanged.
		if (Camera.current == null)
		{
			return transform.position;
		}

	    g_ray.origin = Camera.current.transform.position;
		Vector3 direction = transform.position - g_ray.origin;
        g_ray.direction = direction;

		RaycastHit hitInfo;
		// The cast runs from the camera only as far as the marker, so it returns the first
		// bullet-blocking point in front of the marker, or the marker itself when the path is
		// clear.
		bool hit = Physics.Raycast(g_ray, out hitInfo, direction.magnitude, (int)LayerManager.m_playerBulletCollisionLayers);
        if (hit)
		{
            return hitInfo.point;
        }
        
        return transform.position;
	}

	void SetInRange()
	{
	}

	void SetOutOfRange()
	{
	}


}
