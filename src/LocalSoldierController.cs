using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide squad manager. Index 0 of m_soldiers is always the leader, and SetLeader swaps
/// entries to keep that true.
/// </summary>
class LocalSoldierController : MonoBehaviour
{
    static LocalSoldierController g_instance = null;
    public const int NUM_SOLDIERS = 4; // the most in a squad: a helicopter carries four

    public static LocalSoldierController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public class ManagedSoldier
    {
        public Transform transform;
        public LocalPlayer soldier;
        public PlayerState soldierState;
        public Health health;
        public LocalGrenadeLauncher grenadeLauncher;
        public PlayerGunManager gunManager;
        public LocalPlayerMovement playerMovement;

        public float timeToTargetSameEnemy;

        // For showing medic revives
        public bool shownRevive;

        public int m_uid = -1;

        public ManagedSoldier(LocalPlayer player)
        {
            soldier = player;
            transform = player.transform;
            soldierState = player.GetComponent<PlayerState>();
            health = player.GetComponent<Health>();
            grenadeLauncher = player.GetComponentInChildren<LocalGrenadeLauncher>();
            gunManager = player.GetComponentInChildren<PlayerGunManager>();
            playerMovement = player.GetComponent<LocalPlayerMovement>();
        }

        public bool IsActive()
        {
            return soldier.gameObject.activeInHierarchy;
        }

        public bool IsDead()
        {
            return health.IsDead();
        }

        float m_shootBurstTime = 0;
        float m_shootPauseTime = 0;

        /// <summary>
        /// Makes non-leader shooting bursty. A burst of 0.5 to 1.2 seconds alternates with a pause
        /// of 0.05 to 0.2 seconds, and shooting is cleared on every pause frame. Both timers start
        /// at 0, so the first shooting frame begins with a pause that ends right away.
        /// </summary>
        public void UpdateAI(float dt)
        {
            if (soldierState.IsShooting())
            {
                if (m_shootBurstTime > 0)
                {
                    m_shootBurstTime -= dt;
                    if (m_shootBurstTime <= 0)
                    {
                        m_shootBurstTime = -1;
                        m_shootPauseTime = Random.Range(0.05f, 0.2f);
                    }
                }
                else
                {
                    m_shootPauseTime -= dt;
                    if (m_shootPauseTime > 0)
                    {
                        soldierState.SetShoot(false);
                    }
                    else
                    {
                        m_shootPauseTime = -1;
                        m_shootBurstTime = Random.Range(0.5f, 1.2f);                        
                    }
                }
            }
        }
    }

    List<ManagedSoldier> m_soldiers = new List<ManagedSoldier>(4);
    LocalGrenadeLauncher m_currentLauncher;
    /// <summary>
    /// The slot the previous leader was swapped into. CycleLeader skips it in squads larger than
    /// two.
    /// </summary>
    int m_lastLeaderIndex = 0;

    bool m_isTargetingEnabled = true;

    public bool IsTargetingEnabled()
    {
        return m_isTargetingEnabled;
    }

    public void EnableTargeting(bool toggle)
    {
        m_isTargetingEnabled = toggle;
    }

    // This is a manual operation since sometimes during
    // a check there is not interface. Check it yourself.
    public bool IsASoldierActive()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (m_soldiers[i].IsActive())
                return true;
        }
        return false;
    }

    public bool IsASoldier(GameObject go)
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (m_soldiers[i].soldier.gameObject == go)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A dead soldier still counts until his revive is abandoned on the revive panel.
    /// </summary>
    public bool AreAllDeadAndNotRevivable()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (!m_soldiers[i].IsDead() || !m_soldiers[i].shownRevive)
                return false;
        }
        return true;
    }

    public bool IsSoldierDead(int i)
    {
        return m_soldiers[i].IsDead();
    }

    public int GetNumSoldiers()
    {
        return m_soldiers.Count;
    }

    public LocalPlayer GetSoldier(int i)
    {
        return m_soldiers[i].soldier;
    }

    public ManagedSoldier GetManagedSoldier(int i)
    {
        return m_soldiers[i];
    }

    public Health GetSoldierHealth(int i)
    {
        return m_soldiers[i].health;
    }

    public int GetNumAliveSoldiers()
    {
        int alive = 0;
        foreach (ManagedSoldier ms in m_soldiers)
        {
            if (!ms.IsDead())
            {
                alive++;
            }
        }

        return alive;
    }

    public float GetTotalSoldierHealth()
    {
        float health = 0.0f;
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            health += Mathf.Max(0.0f, m_soldiers[i].health.GetHealth());
        }
        return health;
    }

    public LocalGrenadeLauncher GetSoldierGrenades(int i)
    {
        return m_soldiers[i].grenadeLauncher;
    }

    public void AddSoldier(LocalPlayer soldier)
    {
        ManagedSoldier ms = new ManagedSoldier(soldier);
        // The uid is the insertion order and is not changed when leaders swap. The soldier index
        // is reassigned by SetLeader.
        ms.m_uid = m_soldiers.Count;
        soldier.SetSoldierIndex(m_soldiers.Count);
        m_soldiers.Add(ms);
    }

    /// <summary>
    /// Swaps soldier i into slot 0, so the old leader takes slot i. Every soldier index is then
    /// renumbered to match its new list position.
    /// </summary>
    public void SetLeader(int i)
    {
        ManagedSoldier temp = m_soldiers[0];
        m_soldiers[0] = m_soldiers[i];
        m_soldiers[i] = temp;

        m_soldiers[0].soldier.MakeLeader();   
        m_lastLeaderIndex = i;

        // Just make sure everyone knows what soldier index they are.
        // This is a hack.
        for (int j = 0; j < m_soldiers.Count; j++)
        {
            m_soldiers[j].soldier.SetSoldierIndex(j);
        }

        if (InGameCamera.Instance() != null &&
            PlayerCamera.Instance() != null)
        {
            // If we are switching to a new leader when the player is
            // interpolating to some unkown object, allow the interp
            // to work itself out. Otherwise if we are busy interping to
            // the soldier or the gun then interp to the new soldier.
            if (InGameCamera.Instance().IsInterpolating())
            {
                if (InGameCamera.Instance().GetInterpTarget() == PlayerCamera.Instance().gameObject)
                {
                    InGameCamera.Instance().InterpToNewTarget(PlayerCamera.Instance().gameObject, 1);
                }
            }
            else
            {
                if (InGameCamera.Instance().m_target == null)
                {
                    InGameCamera.Instance().InterpToNewTarget(PlayerCamera.Instance().gameObject, 1);
                }
                else
                {
                    InGameCamera.Instance().InterpToNewTarget(InGameCamera.Instance().m_target, 1);
                }
            }
        }

        // Drops any grenade aim held by the old leader. The launcher display is hidden so
        // UpdateGrenadeLauncher picks a launcher again.
        temp.soldierState.CancelGrenadeLauncher();

        // Hide my current display
        if (m_currentLauncher != null)
        {
            m_currentLauncher.SetVisible(false);
            m_currentLauncher = null;
        }
    }

    public void CycleLeader()
    {
        // If we hit a non-leader soldier that isn't dead and is
        // active then make him the leader.
        // Only attempt to cycle to the last leader if you are doing
        // a 3 troop mission.
        for (int i = 1; i < m_soldiers.Count; i++)
        {
            if ((i == m_lastLeaderIndex) && m_soldiers.Count > 2)
            {
                continue;
            }

            ManagedSoldier soldier = m_soldiers[i];
            if (soldier != null && 
                !soldier.IsDead() &&
                soldier.IsActive())
            {
                SetLeader(i);
                return;
            }
        }
    }

    public int GetNumGrenades()
    {
        int ammo = 0;
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (!m_soldiers[i].IsDead() &&
                m_soldiers[i].grenadeLauncher.GetAmmo() > 0)
            {
                ammo += m_soldiers[i].grenadeLauncher.GetAmmo();
            }
        }
        return ammo;
    }

    public LocalGrenadeLauncher GetAvailableLauncher()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (!m_soldiers[i].IsDead() &&
                m_soldiers[i].grenadeLauncher.GetAmmo() > 0)
            {
                return m_soldiers[i].grenadeLauncher;
            }
        }
        return null;
    }

    public void PickupAmmo()
    {
        // Each soldier picks up at most 3 magazines, fewer the more
        // players there are on your team.
        int toPickup = Mathf.Min((2 * 3) / m_soldiers.Count, 3);

        for (int i = 0; i < m_soldiers.Count; i++)
        {
            PlayerGunManager gunManager = m_soldiers[i].soldier.GetComponent<PlayerGunManager>();
            gunManager.PickupAmmo(toPickup);
        }
    }

    public void RefillGrenades()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            ManagedSoldier mySoldier = m_soldiers[i];
            if (!mySoldier.IsDead())
            {
                mySoldier.grenadeLauncher.SetAmmo(mySoldier.soldier.GetSoldierData().GetNumGrenades());
            }
        }
    }

    public void Reload()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            PlayerGunManager gunManager = m_soldiers[i].soldier.GetComponent<PlayerGunManager>();

            // Reload is smart and doesn't reload if a reload is in progress or
            // the gun was already full, so just trigger the reload.
            gunManager.Reload();
        }
    }

    public void ForceAllSoldierPositions(Vector3 target)
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            ManagedSoldier mySoldier = m_soldiers[i];
            mySoldier.soldierState.m_targetMovePosition = target;
        }
    }

    /// <summary>
    /// Returns true if one of the alive soldiers has at least one health tick less than the max.
    /// </summary>
    public bool CanApplyHealthPack()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            Health soldierHealth = m_soldiers[i].health;
            // The 0.75 threshold is compared against raw health, not against a per-soldier
            // maximum.
            if (!soldierHealth.IsDead() && soldierHealth.GetHealth() < 0.75f)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies health to all living soldiers.
    /// </summary>
    public void ApplyHealthPack()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            ManagedSoldier mySoldier = m_soldiers[i];
            if (!mySoldier.IsDead())
            {
                mySoldier.health.AwardHealth(1.0f);
            }
        }
    }

    public float GetClosestSoldierDistanceSq(Vector3 position)
    {
        // float.MaxValue is returned when every soldier is dead.
        float closest = float.MaxValue;
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            if (!m_soldiers[i].health.IsDead())
            {
                float toSoldierDist = (m_soldiers[i].soldier.transform.position - position).sqrMagnitude;
                if (toSoldierDist < closest)
                {
                    closest = toSoldierDist;
                }
            }
        }

        return closest;
    }

    void Update()
    {
        // The leader is fixed first so slot 0 is valid for the AI and grenade updates in the same
        // frame.
        UpdateLeader();

        // Update all our minions
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            UpdateSoldierState(i, m_soldiers[i].soldierState);
        }

        UpdateGrenadeLauncher();
    }

    void UpdateLeader()
    {
        // Assumes at least one soldier has been added. With an empty list this indexes out of
        // range.
        ManagedSoldier leader = m_soldiers[0];

        // If the current leader is inactive or dead, then cycle through the soldiers
        // select the first alive one.  It is assumed we aren't losing the
        // last soldiers since the game should already be over at that point.
        if (leader.IsDead() || !leader.IsActive())
        {
            for (int i = 1; i < m_soldiers.Count; i++)
            {
                if (m_soldiers[i] != null && 
                    !m_soldiers[i].IsDead() &&
                    m_soldiers[i].IsActive())
                {
                    SetLeader(i);
                    return;
                }
            }
        }
    }

    public void ClearAllShooting()
    {
        for (int i = 0; i < m_soldiers.Count; i++)
        {
            PlayerState leaderState = m_soldiers[i].soldierState;

            leaderState.SetAim(false);
            leaderState.SetShoot(false);
        }
    }

    public void CopyLeaderShootingTarget()
    {
        ManagedSoldier leader = m_soldiers[0];
        if (leader.IsDead() || !leader.IsActive())
            return;

        PlayerState leaderState = leader.soldierState;
        for (int i = 1, count = GetNumSoldiers(); i < count; i++)
        {
            ManagedSoldier minion = m_soldiers[i];
            if (minion.IsDead())
                continue;

            if (!minion.IsActive())
                continue;

            minion.soldierState.SetShoot(leaderState.IsWantingToShoot());
            minion.soldierState.m_desiredShootingTarget = leaderState.m_desiredShootingTarget;
        }
    }

    public void SoldierRevived(int soldierIndex)
    {
        m_soldiers[soldierIndex].shownRevive = false;
    }

    public void SoldierNotRevived(int soldierIndex)
    {
        m_soldiers[soldierIndex].shownRevive = true;
    }

    void UpdateSoldierState(int soldierIndex, PlayerState soldierState)
    {
        // A dead soldier is offered for revival until revived or abandoned, one panel at a time.
        if (m_soldiers[soldierIndex].IsDead() && !m_soldiers[soldierIndex].shownRevive && HUDPanelController.Instance() != null && !HUDPanelController.Instance().IsRevivalPanelShowing())
            HUDPanelController.Instance().ShowRevivePanel(soldierIndex, m_soldiers[soldierIndex].soldier, m_soldiers[soldierIndex].health);

        if (m_soldiers[soldierIndex].IsDead() || !m_soldiers[soldierIndex].IsActive())
            return;

        // When we get to the point of running this AI manually, then
        // we should have the AI driving the Local Player to move.
        if (soldierIndex != 0)
        {
            // Target seeking AI
            m_soldiers[soldierIndex].UpdateAI(Time.deltaTime);
        }
    }

    void UpdateGrenadeLauncher()
    {
        // If I'm the leader.
        ManagedSoldier leader = m_soldiers[0];
        PlayerState soldierState = leader.soldierState;

        if (soldierState.IsLaunchingGrenade())
        {
            if (m_currentLauncher == null)
            {
                m_currentLauncher = GetAvailableLauncher();
            }

            // Make me update the computation every frame
            if (m_currentLauncher == null)
            {
                soldierState.CancelGrenadeLauncher();
                return;
            }

            if (soldierState.IsWantingToShoot())
            {
                m_currentLauncher.ShootGrenade(soldierState.GetTargetPosition());

                m_currentLauncher.SetVisible(false);
                m_currentLauncher = null;

                soldierState.CancelGrenadeLauncher();
            }
            else
            {
                m_currentLauncher.SetVisible(true);
                m_currentLauncher.UpdateTrajectory(soldierState.GetTargetPosition());
            }
        }
        else if (m_currentLauncher != null)
        {
            m_currentLauncher.SetVisible(false);
            m_currentLauncher = null;
        }
    }
}
