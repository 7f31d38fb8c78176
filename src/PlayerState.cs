using UnityEngine;

class PlayerState : MonoBehaviour
{
	// fields
	public Vector3 m_actualMeleeDirection = Vector3.zero;
	public bool m_isActuallyPerformingMelee = false;
	public Vector3 m_lookDirection = Vector3.forward;
	
	public Vector3 m_desiredShootingTarget = Vector3.zero;
	public Vector3  m_targetMovePosition = Vector3.zero; // used for pathfinding updates

	// this just means our gun is down instead of up - units with machine guns still walk around the level with gun down
	public bool m_isGunUp;

	//new input
	private bool m_aim;
	private bool m_shoot;
	private bool m_isLaunchingGrenade;

	/// <summary>
	/// One shared ray for every instance to avoid allocating one per call; it is only used on the
	/// main thread inside these methods.
	/// </summary>
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_lookDirection = Vector3.forward;
	}

    void OnEnable()
    {
        m_targetMovePosition = transform.position;
    }

	void OnDisable()
	{
		ClearInput();
	}
	
	public void ClearInput()
	{
		m_aim = false;
		m_shoot = false;
		m_isLaunchingGrenade = false;
	}

	public void SetShoot(bool shoot)
	{
		m_shoot = shoot;
	}
	
	public void SetAim(bool aim)
	{
		m_aim = aim;
	}
	
	public bool IsShooting()
	{
		// Input only counts once the animator has raised the gun; the Wanting versions ignore
		// whether the gun is up.
		return m_shoot && m_isGunUp;
	}
	
	public bool IsAiming()
	{
		return m_aim && m_isGunUp;
	}

	public bool IsWantingToShoot()
	{
		return m_shoot;
	}

	public bool IsWantingToAim()
	{
		return m_aim;
	}
	
	public Vector3 GetTargetPosition()
	{
		return m_desiredShootingTarget;
	}
	
	public void ToggleGrenadeLauncher()
	{
		m_isLaunchingGrenade = !m_isLaunchingGrenade;
	}
	
	public bool IsLaunchingGrenade()
	{
		return m_isLaunchingGrenade;
	}

	public void CancelGrenadeLauncher()
	{
		m_isLaunchingGrenade = false;
	}
	
	public bool IsAccurateShotForced()
	{
		return false;
	}
	
    //raytraces the path to the target to ensure a shot can be taken.
    //doesn't take into account threats outside of player controlled characters... is that what we want?
	public bool CanSeeTarget()
	{
		Vector3 direction = GetTargetPosition() - transform.position;

		g_ray.origin = transform.position;
		g_ray.direction = direction;

		RaycastHit hit;
		// The ray direction is normalized, so the distance equals the target distance plus 1,
		// which lets the ray reach a collider at the target.
		if (Physics.Raycast(g_ray, out hit, Vector3.Dot(g_ray.direction, direction) + 1.0f, LayerManager.m_playerBulletCollisionLayers))
		{
			// we only want to check the player controlled characters for a clear shot
			if (hit.collider.GetComponent<CanBeShotByPlayer>() != null)
			{
				return true;
			}
		}

		return false;
	}
	
	// this calc is generic so it can be used for determining if other npcs can see the player character
	public bool CanSeeSoldier(Vector3 soldierPos, out Vector3 nearestFreePos)
	{
		Vector3 direction = soldierPos - transform.position;
		// Flattened to the ground plane so height differences don't block the check.
		direction.y = 0;

		g_ray.origin = transform.position;
		g_ray.direction = direction;

		RaycastHit hit;
		if (Physics.Raycast(g_ray, out hit, Vector3.Dot(g_ray.direction, direction) + 1.0f, LayerManager.m_playerMovementLayers))
		{
			// When blocked, suggests a point a quarter of the way toward the blocker, on the
			// ground at height zero.
			nearestFreePos = Vector3.Lerp(transform.position, hit.transform.position, 0.25f);
			nearestFreePos.y = 0;

			return false;
		}

		nearestFreePos = Vector3.zero;

		return true;

	}
}
