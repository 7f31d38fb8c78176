/*
 * Keeps the non-leader soldiers in a loose group behind the leader's move target. Each frame it
 * collects every living, active secondary soldier. Soldiers the leader cannot see are sent a path
 * toward the target. Visible soldiers are spread apart, kept behind the direction the leader last
 * moved, and pulled to between 2 and 5 units of the target. It then writes each soldier's move
 * target and teleports any soldier that has fallen too far away. The leader is always managed
 * soldier 0.
 */
using UnityEngine;
using System.Collections.Generic;

class MaintainSoldierFormation : MonoBehaviour
{
    public const float IDEAL_DISTANCE_APART = 3.0f;

    LocalSoldierController m_soldierController = null;
    Vector3 m_lastDirection = Vector3.zero;

    void Start()
    {
        m_soldierController = LocalSoldierController.Instance();
    }

    void Update()
    {
        LocalSoldierController.ManagedSoldier leader = m_soldierController.GetManagedSoldier(0);
        if (leader.IsDead() || ! leader.IsActive())
            return;

        PlayerState leaderState = leader.soldierState;

        Vector3 moveVel = leaderState.rigidbody.velocity;
        if (moveVel.sqrMagnitude > float.Epsilon)
        {
            // The last non-zero velocity is remembered, so "behind" still has a meaning while the
            // leader stands still. Until the leader first moves it is zero, and the behind step
            // does nothing.
            m_lastDirection = moveVel.normalized;
        }

        Vector3 targetDirection = -m_lastDirection;
        Vector3 targetPos = leaderState.m_targetMovePosition;

        // goto positions
        List<LocalSoldierController.ManagedSoldier> managedSoldiers = new List<LocalSoldierController.ManagedSoldier>(LocalSoldierController.NUM_SOLDIERS - 1);
        // managedSoldiers and soldierPositions are parallel lists, and index i refers to the same
        // soldier in both.
        List<Vector3> soldierPositions = new List<Vector3>(LocalSoldierController.NUM_SOLDIERS - 1);

        for (int i = 1; i < m_soldierController.GetNumSoldiers(); i++)
        {
            LocalSoldierController.ManagedSoldier soldier = m_soldierController.GetManagedSoldier(i);
            if (soldier.IsDead() || ! soldier.IsActive())
                continue;

            managedSoldiers.Add(soldier);
            soldierPositions.Add(soldier.transform.position);
        }

        // A squared distance of 500 is about 22.4 units from the leader's target, the distance
        // beyond which a soldier is teleported.
        const float MAX_DIST_SQR = 500.0f;

        // first pass to stay in sight of leader
        for (int i = 0; i < soldierPositions.Count; ++i)
        {
            Vector3 seenPos;

            bool canSee = leaderState.CanSeeSoldier(soldierPositions[i], out seenPos);
            if ( ! canSee ) 
            {                
                // An unseen soldier's formation slot becomes the position returned by
                // CanSeeSoldier. A path is requested only if it has none and is more than
                // IDEAL_DISTANCE_APART from the target.
                soldierPositions[i] = seenPos;
                if (!managedSoldiers[i].playerMovement.HasPath())
                {
                    Vector3 diff = (targetPos - managedSoldiers[i].soldier.transform.position);
                    if (diff.magnitude > IDEAL_DISTANCE_APART)
                    {
                        managedSoldiers[i].playerMovement.RequestPath(targetPos);
                    }
                }
            }
            else
            {                
                // spread out a little
                for (int j = 0; j < soldierPositions.Count; ++j)
                {
                    if (j == i) continue;
                    // The separation correction is split between both soldiers, one plus and one
                    // minus. For example, at 1 unit apart the full push is 2, each soldier moves
                    // 0.4, and the gap grows to 1.8.
                    Vector3 outRes = ResolveDistance(soldierPositions[i], soldierPositions[j], IDEAL_DISTANCE_APART, float.MaxValue) * 0.2f;
                    soldierPositions[i] += outRes;
                    soldierPositions[j] -= outRes;
                }

                // keep behind
                if (Vector3.Dot(soldierPositions[i] - targetPos, targetDirection) > 0.0f)
                {
                    // This applies only when the soldier is already on the trailing side. Its
                    // distance behind is then nudged toward the 2 to 3 unit band by one fifth of
                    // the error. For example, 5 behind moves it 0.4 closer.
                    soldierPositions[i] += ResolveDirection(soldierPositions[i], targetPos, targetDirection, 2.0f, IDEAL_DISTANCE_APART) * 0.2f;
                }

                // keep near
                soldierPositions[i] += ResolveDistance(soldierPositions[i], targetPos, 2.0f, 5.00f) * 0.5f;
            }
        }

        // move in
        for (int i = 0; i < soldierPositions.Count; ++i)
        {
            managedSoldiers[i].soldierState.m_targetMovePosition = soldierPositions[i];

            Vector3 diffPos = (managedSoldiers[i].transform.position - targetPos);
            if (diffPos.sqrMagnitude > MAX_DIST_SQR)
            {
                // Teleporting to the computed slot keeps a stranded soldier from trailing far
                // behind the group.
                managedSoldiers[i].soldier.transform.position = managedSoldiers[i].soldierState.m_targetMovePosition;
            }
        }
    }

    /// <summary>
    /// Because dir is normalised, proj equals the length of dist. The result pushes pos out to
    /// minDist or pulls it in to maxDist along the line between the points. Coincident points give
    /// a zero dir, so they get no push.
    /// </summary>
    Vector3 ResolveDistance(Vector3 pos, Vector3 other, float minDist, float maxDist)
    {
        Vector3 dist = pos - other;
        Vector3 dir = dist.normalized;
        float proj = Vector3.Dot(dist, dir);

        if (proj < minDist)
        {
            return dir * (minDist - proj);
        }
        else if (proj > maxDist)
        {
            return dir * (maxDist - proj);
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Like ResolveDistance, but it measures and corrects only along the given dir, so proj is
    /// signed. dir should be unit length for the distances to hold.
    /// </summary>
    Vector3 ResolveDirection(Vector3 pos, Vector3 other, Vector3 dir, float minDist, float maxDist)
    {
        Vector3 dist = pos - other;
        float proj = Vector3.Dot(dist, dir);

        if (proj < minDist)
        {
            return dir * (minDist - proj);
        }
        else if (proj > maxDist)
        {
            return dir * (maxDist - proj);
        }
        else
        {
            return Vector3.zero;
        }
    }
}
