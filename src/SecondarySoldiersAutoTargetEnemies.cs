/*
 * Chooses shooting targets for every secondary soldier each time UpdateTargets is called by a
 * control scheme. A dead or inactive soldier stops shooting. Otherwise the soldier keeps its
 * locked target for 1.5 seconds, shooting while that target is alive and visible. After the lock
 * expires, it picks the nearest visible auto-targetable enemy within 15 units and locks it again.
 * Per-soldier state lives in arrays indexed by the soldier's m_uid, which must be below
 * NUM_SOLDIERS.
 */
using UnityEngine;

class SecondarySoldiersAutoTargetEnemies : MonoBehaviour
{
    LocalSoldierController m_soldierController = null;
    /// <summary>
    /// m_soldierTargets and m_targetLockedTime are parallel: the entry at m_uid holds that
    /// soldier's locked target and the time until which it is kept.
    /// </summary>
    CanBeShotByPlayer[] m_soldierTargets = new CanBeShotByPlayer[LocalSoldierController.NUM_SOLDIERS];
    float[] m_targetLockedTime = new float[LocalSoldierController.NUM_SOLDIERS];

    static Ray g_ray = new Ray();

    void Start()
    {
        m_soldierController = LocalSoldierController.Instance();
    }

    public void UpdateTargets()
    {
        // The controller is set in Start, so calls that come before it are ignored.
        if (m_soldierController == null)
            return;

        // tell all other soldiers to shoot enemies directly
        for (int i = m_soldierController.GetNumSoldiers(), j = 1; j < i; ++j)
        {
            LocalSoldierController.ManagedSoldier secondarySoldier = m_soldierController.GetManagedSoldier(j);
            if (secondarySoldier.IsDead() || ! secondarySoldier.IsActive())
            {
                secondarySoldier.soldierState.SetShoot(false);
                continue;
            }

            FindBestTarget(secondarySoldier);
        }
    }

    void FindBestTarget(LocalSoldierController.ManagedSoldier soldier)
    {
        const float MAX_VIEW_RANGE = 15.0f;
        const float TARGET_HOLD_TIME = 1.5f;

        Vector3 soldierPosition = soldier.transform.position;
        int soldierUid = soldier.m_uid;

        // Secondaries never aim, they only shoot.
        soldier.soldierState.SetAim(false);

        // During the lock no new target is searched, even if the locked one is dead or hidden, so
        // the soldier simply stops shooting until the lock ends.
        if (Time.time <= m_targetLockedTime[soldierUid])
        {
            if (m_soldierTargets[soldierUid] != null && !m_soldierTargets[soldierUid].IsDead() && CanSeeTarget(soldierPosition, m_soldierTargets[soldierUid].gameObject))
            {
                soldier.soldierState.SetShoot(true);
                soldier.soldierState.m_desiredShootingTarget = m_soldierTargets[soldierUid].transform.position;
            }
            else
            {
                soldier.soldierState.SetShoot(false);
            }
        }
        else
        {
            Collider[] potentialEnemies = Physics.OverlapSphere(soldierPosition, MAX_VIEW_RANGE, LayerManager.m_playerAttackableLayers);

            // find the closest visible target
            CanBeShotByPlayer bestTarget = null;
            // minDist holds a squared distance. Comparing squares avoids square roots and keeps
            // the same order of nearness.
            float minDist = float.MaxValue;

            foreach (Collider c in potentialEnemies)
            {
                GameObject target = c.gameObject;
                CanBeShotByPlayer targetShot = target.GetComponent<CanBeShotByPlayer>();

                if (targetShot == null || ! targetShot.m_allowAutoTargeting)
                    continue;

                float sqrMag = (soldierPosition - targetShot.transform.position).sqrMagnitude;
                // The cheap distance test runs before the raycast, so farther candidates skip the
                // visibility check.
                if (sqrMag < minDist && CanSeeTarget(soldierPosition, targetShot.gameObject))
                {
                    bestTarget = targetShot;
                    minDist = sqrMag;
                }
            }

            soldier.soldierState.SetShoot(bestTarget != null);

            // When nothing is found no lock is set, so the search runs again on the next call.
            if (bestTarget != null)
            {
                soldier.soldierState.m_desiredShootingTarget = bestTarget.transform.position;
                m_soldierTargets[soldierUid] = bestTarget;
                m_targetLockedTime[soldierUid] = Time.time + TARGET_HOLD_TIME;
            }
        }
    }

    /// <summary>
    /// The ray reaches 1 unit past the target's position, since Unity normalises Ray.direction. The
    /// first hit must be the target's own collider object, so a child collider or anything in
    /// between counts as not visible.
    /// </summary>
    public bool CanSeeTarget(Vector3 pos, GameObject target)
    {
        Vector3 diff = target.transform.position - pos;

        g_ray.origin = pos;
        g_ray.direction = diff;
        float dist = Vector3.Dot(g_ray.direction, diff) + 1.0f;

        RaycastHit hitInfo;
        if (Physics.Raycast(g_ray, out hitInfo, dist, LayerManager.m_playerBulletCollisionLayers) && hitInfo.collider.gameObject == target)
        {
            return true;
        }

        return false;
    }

}
