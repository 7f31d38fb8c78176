/*
 * Draws a laser sight each frame with a two-point LineRenderer. The line runs from the muzzle
 * toward the gun's target when the sight is enabled and the target is usable. Otherwise the line
 * is reset to a short idle pointer along the muzzle's forward axis. The range limit comes from the
 * gun spec.
 */
using UnityEngine;

public class GunScopeSight : MonoBehaviour
{
	public float m_laserPointerIdleLength = 1.0f;
	public float m_laserPointerIdleWidth = 0.05f;
	public float m_laserPointerNormalWidth = 0.05f;
	
	SoldierGunState m_gunState;
	GunAmmo m_ammo;
	LineRenderer m_sightLineRenderer;
	Transform m_muzzle;
	float m_range;
	bool m_sightEnabled;
	
	void Start()
	{
		m_gunState = gameObject.GetComponent<SoldierGunState>();
		m_ammo = gameObject.GetComponent<GunAmmo>();
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>().transform;
		m_sightLineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		m_sightLineRenderer.useWorldSpace = true;
	}
	
	void OnApplySpec(GunStats.UpdateGunSpecData specData)
	{
		AutomaticGunSpec spec = specData.m_gunGO.GetComponent<AutomaticGunSpec>();
		m_range = spec.m_range;
	}
	
	public void SetSightEnabled(bool toggle)
	{
		m_sightEnabled = toggle;
	}
	
	/// <summary>
	/// Returns false to fall back to the idle pointer when the sight is off, the gun is reloading,
	/// or the target fails the checks below.
	/// </summary>
	bool SetupSight()
	{
		if (m_sightEnabled == false || m_ammo.IsReloading())
			return false;
		
		Vector3 gunDirection = transform.forward;
		
		Vector3 targetLocationXZ = m_gunState.m_targetPosition;
		targetLocationXZ.y = 0;
		
		Vector3 muzzlePosXZ = m_muzzle.position;
		muzzlePosXZ.y = 0;
		
		Vector3 muzzleDirToTarget = targetLocationXZ - muzzlePosXZ;
		
		// Checks run on the ground plane; forward is unit length, so this rejects targets less
		// than 1 unit ahead of the gun.
		if (Vector3.Dot(gunDirection, muzzleDirToTarget) < 1)
			return false;

		Vector3 muzzleDirectionToTarget = muzzleDirToTarget.normalized;		
		// Rejects targets more than about 45 degrees off the gun's forward axis (cos 0.7).
		if (Vector3.Dot(muzzleDirectionToTarget, gunDirection) < 0.7f)
			return false;

		
		RaycastHit hitInfo;
		// The ray starts at the flattened muzzle and reaches one unit past the target; a hit ends
		// the line at the blocking point.
		bool hitSomething = Physics.Raycast(muzzlePosXZ, muzzleDirectionToTarget, out hitInfo, Vector3.Dot(muzzleDirectionToTarget, muzzleDirToTarget) + 1.0f, LayerManager.m_playerBulletCollisionLayers);
		if (hitSomething)
		{
			targetLocationXZ = hitInfo.point;
		}
		
		targetLocationXZ.y = 1.5f;
		
		// The line ends at height 1.5 and no farther than the spec range from the muzzle.
		Vector3 endPoint = Vector3.ClampMagnitude(targetLocationXZ - m_muzzle.position, m_range);
		
		m_sightLineRenderer.SetVertexCount(2);
		m_sightLineRenderer.SetPosition(0, m_muzzle.position);
		m_sightLineRenderer.SetPosition(1, m_muzzle.position + endPoint);
		m_sightLineRenderer.SetWidth(m_laserPointerNormalWidth, m_laserPointerNormalWidth);
		
		return true;
	}
	
	void Update()
	{
		if (!SetupSight())
		{
			TurnOffSight();
		}
	}
	
	void TurnOffSight()
	{
		m_sightLineRenderer.SetVertexCount(2);
		m_sightLineRenderer.SetPosition(0, m_muzzle.transform.position);
		m_sightLineRenderer.SetPosition(1, m_muzzle.transform.position + m_muzzle.transform.forward * m_laserPointerIdleLength);
		m_sightLineRenderer.SetWidth(m_laserPointerIdleWidth, m_laserPointerIdleWidth);
	}
}
