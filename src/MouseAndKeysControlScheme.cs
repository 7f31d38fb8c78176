/*
 * Turns keyboard and mouse input into squad-leader orders. Each frame it sets a move target
 * rotated by the in-game camera, sets aim, shoot and a mouse-picked shooting target, and either
 * copies the leader's target to all soldiers or auto-targets for the secondaries. It also handles
 * weapon selection, the grenade launcher, cycling the leader, reloading and the map toggle. Start
 * adds the formation and auto-target components that the rest of the update relies on.
 */
using UnityEngine;

class MouseAndKeysControlScheme : MonoBehaviour
{
    RawKeySoldierInput m_keyInput = null;
    RawMouseSoldierInput m_mouseInput = null;
    LocalSoldierController m_soldierController = null;
    SecondarySoldiersAutoTargetEnemies m_autoTarget = null;

    /// <summary>
    /// Scales the move target's distance ahead of the leader. A unit input places the target 1.6
    /// units away.
    /// </summary>
    public float m_moveScale = 1.6f;

    void Start()
    {
        m_keyInput = gameObject.GetComponent<RawKeySoldierInput>();
        m_mouseInput = gameObject.GetComponent<RawMouseSoldierInput>();

        m_soldierController = LocalSoldierController.Instance();

        gameObject.AddComponent<MaintainSoldierFormation>();
        m_autoTarget = gameObject.AddComponent<SecondarySoldiersAutoTargetEnemies>();
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start on the first enable, so the controller can still be
        // null here.
        if (m_soldierController != null)
        {
            m_soldierController.ClearAllShooting();
        }
    }

    void Update()
    {
        LocalSoldierController.ManagedSoldier leader = m_soldierController.GetManagedSoldier(0);
        PlayerState state = leader.soldierState;

        if (leader.IsDead() || ! leader.IsActive())
            return;


        Vector3 moveDir = m_keyInput.GetMoveDirection();
        Quaternion rotate = InGameCamera.Instance().GetMovementRotation();
        moveDir = rotate * moveDir ;
		state.m_targetMovePosition =  leader.transform.position + moveDir * m_moveScale;


        // shooting
        if (m_soldierController.IsTargetingEnabled())
        {
            state.SetShoot(m_keyInput.IsShooting());
            state.SetAim(m_keyInput.IsAiming());
            // While the game is paused the mouse point is not re-projected, so the previous
            // shooting target is kept.
            if (Time.timeScale != 0.0f)
            {
                state.m_desiredShootingTarget = m_mouseInput.GetWorldShootPosition();
            }
        }
        else
        {
            state.SetShoot(false);
            state.SetAim(false);
        }

        // This runs even while targeting is disabled, so the secondaries still get targets.
        if (m_keyInput.IsAllShooting())
        {
            m_soldierController.CopyLeaderShootingTarget();
        }
        else
        {
            m_autoTarget.UpdateTargets();
        }


        // gun selection
        int weaponIndex = m_keyInput.GetNewWeaponIndex();
        // A negative index means no weapon key was pressed this frame. Choosing any weapon, even
        // the one already armed, cancels the grenade launcher.
        if (weaponIndex >= 0)
        {
            if (weaponIndex != leader.gunManager.GetArmedIndex())
            {
                leader.gunManager.ArmGun(weaponIndex, true);
            }
            state.CancelGrenadeLauncher();
        }
        else if (m_keyInput.ToggleGrenadeLauncher())
        {
            state.ToggleGrenadeLauncher();
        }

        if (m_keyInput.SelectNextSoldier())
        {
            m_soldierController.CycleLeader();
        }

        if (m_keyInput.Reload())
        {
            leader.gunManager.Reload();
        }

        // The map key toggles the map: it sends the enter event when the map is hidden and the
        // resume event when it is showing.
        if (m_keyInput.ShowMap())
        {
            if ( ! InGameMap.Instance().IsShowing() )
            {
                FEFlowController.Instance().SendFlowEvent("ON_MAP_ENTER");
            }
            else
            {
                FEFlowController.Instance().SendFlowEvent("ON_RESUMED");
            }
        }
    }
}
