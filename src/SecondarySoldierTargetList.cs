/*
 * Holds up to m_maxTargets enemies chosen for the squad, mirrors each one as a reticle in
 * TargetReticles, and can hand them out to secondary soldiers. Targets are added with AddTarget,
 * with AddTargetsInRadius through an overlap sphere, or with AddTargetsInSweptSphere through a
 * sphere cast. Each Update removes targets that are destroyed or disabled and targets no living
 * soldier has seen for 2 seconds within 150 units, then trims from the front to the limit. Indices
 * into the list are only valid until the next removal.
 */
using UnityEngine;
using System.Collections.Generic;

class SecondarySoldierTargetList : MonoBehaviour
{
    public int m_maxTargets = 5;
    PreAllocList<TargetData> m_targets = new PreAllocList<TargetData>(32);
    /// <summary>
    /// enemiesTargeted and viewPoints are reused each call so no new list is allocated per frame.
    /// </summary>
    List<int> enemiesTargeted = new List<int>(LocalSoldierController.NUM_SOLDIERS - 1);
    List<Vector3> viewPoints = new List<Vector3>(LocalSoldierController.NUM_SOLDIERS - 1);

    class TargetData
    {
        public CanBeShotByPlayer m_target = null;

        /// <summary>
        /// The -100 defaults mean an unused entry looks long out of date.
        /// </summary>
        public float m_lastSeenTime = -100.0f;
        public float m_lastSelectedTime = -100.0f;
        public float m_firstSelectedTime = -100.0f;

        public Vector3 m_startDirection = Vector3.zero;

        public TargetData()
        {
        }
    }

    static Ray g_ray = new Ray();

	void Update()
	{
        // remove any destroyed / disabled targets
        for (int i = m_targets.Count - 1; i >= 0; --i)
        {
            if (m_targets[i].m_target == null ||
                ! m_targets[i].m_target.gameObject.activeInHierarchy ||
                ! m_targets[i].m_target.enabled)
            {
                RemoveTarget(i);
            }
        }

        RemoveHiddenTargets(150.0f, 2.0f);

        // Entries are dropped from index 0 until at most m_maxTargets remain. For example, with 7
        // targets and a limit of 5, the two front entries go.
        while (m_targets.Count > m_maxTargets)
        {
            RemoveTarget(0);
        }
	}

    public void AddTargetsInRadius(Vector3 playerPosition, Vector3 point, float radius)
    {
        // Colliders on the player-attackable layers within radius of point are added. Each new
        // target's start direction is measured from playerPosition.
        Collider[] potentialEnemies = Physics.OverlapSphere(point, radius, LayerManager.m_playerAttackableLayers);
        AddPotentialEnemies(playerPosition, potentialEnemies);
    }

    public void AddTargetsInSweptSphere(Vector3 playerPosition, Vector3 direction, float radius)
    {
        RaycastHit hitInfo;
        // The sphere cast reaches 50 units, and only the first hit is added.
        if (Physics.SphereCast(playerPosition, radius, direction, out hitInfo, 50.0f, LayerManager.m_playerAttackableLayers))
        {
            AddTarget(hitInfo.collider.gameObject, playerPosition);
        }
    }

    /// <summary>
    /// For each living, active secondary soldier (index 1 and up), shooting is switched off first.
    /// The soldier then aims at the first listed target it can see within 1000 units and shoots
    /// only if one was found. With no targets it is left not shooting.
    /// </summary>
    public void SetSoldierTargets()
    {
        LocalSoldierController soldierController = LocalSoldierController.Instance();

        // tell all other soldiers to shoot enemies directly
        enemiesTargeted.Clear();
        for (int i = soldierController.GetNumSoldiers(), j = 1; j < i; ++j)
        {
            LocalSoldierController.ManagedSoldier secondarySoldier = soldierController.GetManagedSoldier(j);
            if (secondarySoldier.IsDead() || ! secondarySoldier.IsActive())
                continue;

            secondarySoldier.soldierState.SetShoot(false);

            enemiesTargeted.Clear();

            Vector3 secondaryPosition = secondarySoldier.transform.position;
            int numTargets = GetNumTargets();
            if (numTargets > 0)
            {
                const float DIST = 1000.0f;
                bool shoot = false;

                for (int front = 0; front < numTargets; front++)
                {
                    if (!enemiesTargeted.Contains(front) && CanSeeTarget(front, secondaryPosition, DIST))
                    {
                        shoot = true;
                        secondarySoldier.soldierState.m_desiredShootingTarget = GetTargetPosition(front);
                        enemiesTargeted.Add(front);
                        break;
                    }
                }

                if (!shoot)
                {
                    foreach (int enemy in enemiesTargeted)
                    {
                        if (CanSeeTarget(enemy, secondaryPosition, DIST))
                        {
                            shoot = true;
                            secondarySoldier.soldierState.m_desiredShootingTarget = GetTargetPosition(enemy);
                            break;
                        }
                    }
                }

                secondarySoldier.soldierState.SetShoot(shoot);
            }
        }
    }

    void RemoveHiddenTargets(float maxDist, float timeUnseenToRemove)
    {
        LocalSoldierController soldierController = LocalSoldierController.Instance();

        viewPoints.Clear();
        // Viewpoints include the leader at index 0 as well as the secondaries. Any one of them
        // seeing a target refreshes its last-seen time.
        for (int i = soldierController.GetNumSoldiers(), j = 0; j < i; ++j)
        {
            LocalSoldierController.ManagedSoldier secondarySoldier = soldierController.GetManagedSoldier(j);
            if (secondarySoldier.IsDead() || ! secondarySoldier.IsActive())
                continue;

            viewPoints.Add(secondarySoldier.transform.position);
        }

        for (int idx = m_targets.Count - 1; idx >= 0; --idx)
        {
            bool canBeSeen = false;
            
            foreach (Vector3 pos in viewPoints)
            {
                if (CanSeeTarget(idx, pos, maxDist))
                {
                    canBeSeen = true;
                    m_targets[idx].m_lastSeenTime = Time.time;
                    break;
                }
            }

            // A target stays listed while unseen until more than timeUnseenToRemove seconds pass
            // since the last sighting. For example, one last seen at 10.0 goes at Time.time 12.01.
            if (! canBeSeen && Time.time - m_targets[idx].m_lastSeenTime > timeUnseenToRemove)
            {
                RemoveTarget(idx);
            }
        }
    }

    /// <summary>
    /// Unity normalises Ray.direction, so the dot product is the distance to the target. The ray
    /// then reaches 1 unit past it, capped at maxDist. For example, a target 10 away is checked up
    /// to 11. The first hit only has to carry CanBeShotByPlayer, not be this exact target.
    /// </summary>
    public bool CanSeeTarget(int index, Vector3 pos, float maxDist)
    {
        Vector3 diff = GetTargetPosition(index) - pos;

        g_ray.origin = pos;
        g_ray.direction = diff;
        maxDist = Mathf.Min(maxDist, Vector3.Dot(g_ray.direction, diff) + 1.0f);

        RaycastHit hitInfo;
        if (Physics.Raycast(g_ray, out hitInfo, maxDist, LayerManager.m_playerBulletCollisionLayers) && hitInfo.collider.GetComponent<CanBeShotByPlayer>() != null)
        {
            return true;
        }

        return false;
    }

    void AddPotentialEnemies(Vector3 playerPosition, Collider[] potentialEnemies)
    {
        foreach (Collider col in potentialEnemies)
        {
            // Null colliders are skipped before adding.
            if (col == null)
                continue;

            GameObject target = col.gameObject;
            AddTarget(target, playerPosition);
        }
    }

    /// <summary>
    /// Duplicates are ignored by matching the GameObject. The first-selected, last-selected and
    /// last-seen times all start at now, so a new target survives at least 2 seconds before it can
    /// be hidden-pruned.
    /// </summary>
    public void AddTarget(GameObject target, Vector3 shootingPoint)
    {
        if (IsTarget(target))
        {
            return;
        }

        TargetData data = m_targets.CreateNew();
        // If target has no CanBeShotByPlayer, m_target stays null, and the next Update removes the
        // entry.
        data.m_target = target.GetComponent<CanBeShotByPlayer>();
        data.m_lastSelectedTime = Time.time;
        data.m_firstSelectedTime = Time.time;
        data.m_lastSeenTime = Time.time;
        data.m_startDirection = (target.transform.position - shootingPoint).normalized;

        if (TargetReticles.Instance() != null)
        {
            TargetReticles.Instance().AddTarget(target.transform);
        }
    }

	public void Clear()
    {
		for (int i = (m_targets.Count - 1); i >= 0; --i) 
        {
			if (TargetReticles.Instance() != null) 
            {
				TargetReticles.Instance().RemoveTarget(m_targets[i].m_target.transform);
			}
		}
		m_targets.Clear();
	}

    /// <summary>
    /// Removes the reticle first, while the target's transform is still reachable, then drops the
    /// entry.
    /// </summary>
    void RemoveTarget(int index)
    {
        if (TargetReticles.Instance() != null && m_targets[index].m_target != null)
        {
            TargetReticles.Instance().RemoveTarget(m_targets[index].m_target.transform);
        }
        m_targets.RemoveAt(index);
    }

    /// <summary>
    /// Returns -1 when obj is not listed.
    /// </summary>
    public int GetTargetIndex(GameObject obj)
    {
        for (int index = 0, size = m_targets.Count; index < size; ++index)
        {
            if (m_targets[index].m_target.gameObject == obj)
            {
                return index;
            }
        }

        return -1;
    }

    public bool IsTarget(GameObject hitObject)
    {
        for (int i = 0; i < m_targets.Count; ++i)
        {
            TargetData data = m_targets[i];
            if (data.m_target.gameObject == hitObject)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasTarget()
    {
        return m_targets.Count > 0;
    }

    public CanBeShotByPlayer GetTarget(int i)
    {
        return m_targets[i].m_target;
    }

    public Vector3 GetTargetPosition(int i)
    {
        return m_targets[i].m_target.transform.position;
    }

    public int GetNumTargets()
    {
        return m_targets.Count;
    }

    /// <summary>
    /// Returns seconds elapsed since selection, not a timestamp.
    /// </summary>
    public float GetTimeTargetLastSelected(int i)
    {
        return Time.time - m_targets[i].m_lastSelectedTime;
    }
}
