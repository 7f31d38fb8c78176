/*
 * Runs a gun tower on the globe in fixed time-lapse steps, registered only while the component is
 * enabled. Each step drops a target that is inactive or outside the angle range, counts down
 * recoil, and once recoil is over picks the in-range infection node with the highest T across the
 * tower's target links. A shot damages the node, uses one round and starts a randomised recoil; a
 * tower that has a target but no ammo asks the controller to remove it. The remaining-ammo
 * fraction is exposed as a 0 to 1 scale.
 */
using UnityEngine;
using System.Collections.Generic;

// Gun style tower
public class GlobeGunTurretTowerData : MonoBehaviour
{
	public float m_damage = 0.15f;
	public float m_recoilTime = 0.1f;
	public int m_ammoClipSize = 10;
	public float m_angleRange = 3.0f;
	private float m_invAmmoClipSize = 1.0f;

	private GlobeTowerData m_tower;
	private InfectionNodeData m_targetNode;
	private bool m_isAttacking;
	private float m_stateTimer;
	private float m_recoilTimer;
	private int m_ammo;

	/// <summary>
	/// Shared by every turret and cleared before each target search, so searches reuse one list
	/// instead of allocating.
	/// </summary>
	private static List<InfectionNodeData> g_nodesToAttack = new List<InfectionNodeData>(32);

	private void Awake()
	{
		m_tower = gameObject.GetComponent<GlobeTowerData>();
		m_invAmmoClipSize = 1.0f / m_ammoClipSize;
		m_ammo = m_ammoClipSize;
		// 1.0 matches the full clip set on the line before.
		m_stateTimer = 1.0f;
		m_recoilTimer = 0.0f;
	}

	private void OnEnable()
	{
		TowerLocationDataController.Instance().RegisterFixedTimeLapse(OnApplyTimeLapse);
	}

	private void OnDisable()
	{
		TowerLocationDataController.Instance().UnregisterFixedTimeLapse(OnApplyTimeLapse);
	}

	private void OnSerialiseTower(HashTableSerialiser profile)
	{
		profile.Serialise("m_ammo", ref m_ammo);
	}

	public InfectionNodeData GetAttackNode()
	{
		return m_targetNode;
	}

	public void SetAmmo(int ammo)
	{
		m_ammo = ammo;
		// The scale is the fraction of the clip left, e.g. 5 of 10 rounds gives 0.5.
		m_stateTimer = m_ammo * m_invAmmoClipSize;
	}

	public bool IsAttacking()
	{
		return m_isAttacking;
	}

	public bool IsDamaged()
	{
		return false;
	}

	public float GetAmmoStateScale()
	{
		return m_stateTimer;
	}

	private void OnApplyTimeLapse(float dt)
	{
		if (IsDamaged())
		{
			return;
		}

		// Only want the target node if it's still valid, otherwise find a new one.
		if (m_targetNode != null)
		{
			if (!m_targetNode.IsActive() || Vector3.Angle(m_targetNode.GetCurrentPosition(), m_tower.transform.position) > m_angleRange)
			{
				m_targetNode = null;
			}
		}

		m_recoilTimer -= dt;
		// A shot sets the timer to between recoilTime and 1.2 times that, so this is true for
		// about the first 0.1 of each recoil; with the default 0.1 recoil time it holds while the
		// timer is at or above 0.
		m_isAttacking = m_recoilTimer >= m_recoilTime - 0.1f;

		// Recoiling now - don't aquire another target
		if (m_recoilTimer > 0.0f)
		{
			return;
		}

		// If don't have a target, find one now
		if (m_targetNode == null)
		{
			g_nodesToAttack.Clear();
			foreach (GlobeLocationLinkData tower in m_tower.GetTargetLinks())
			{	
				tower.GetInfectionNodesInRange(m_tower.transform.position, m_angleRange, ref g_nodesToAttack);
			}

			if (g_nodesToAttack.Count > 0)
			{
				m_targetNode = g_nodesToAttack[0];
				// Keeps the node with the greatest T; on a tie the earlier node stays.
				for (int i = 1; i < g_nodesToAttack.Count; ++i)
				{
					if ( g_nodesToAttack[i].GetT() > m_targetNode.GetT())
					{
						m_targetNode = g_nodesToAttack[i];
					}
				}
			}

		}
		
		// See if can attack
		if (m_targetNode != null)
		{

			if (m_ammo > 0)
			{
				// The early return leaves the timer at or below 0 here, but firing needs it
				// strictly below, so a timer landing exactly on 0 waits one more step.
				if (m_recoilTimer < 0.0f)
				{
					m_targetNode.Damage(m_damage);
					m_recoilTimer = Random.Range(m_recoilTime, m_recoilTime * 1.2f);
					m_ammo--;
					m_stateTimer = m_ammo * m_invAmmoClipSize;
				}
			}
			else
			{
				// Out of ammo - remove the tower
				TowerLocationDataController.Instance().RemoveTower(m_tower.GetLocationID());
			}
		}
	}
}
