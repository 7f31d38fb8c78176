/*
 * Turns raw gamepad input into orders for the squad leader, who is managed soldier 0. Each frame
 * it sets the leader's move target relative to the camera, sets the aim and shoot flags, and sets
 * an auto-aimed shooting target. Then it either copies the leader's target to the whole squad or
 * lets SecondarySoldiersAutoTargetEnemies choose targets for the others. Start adds that component
 * and MaintainSoldierFormation to this object.
 */
using UnityEngine;

class GamePadControlScheme : MonoBehaviour
{
    RawGamePadSoldierInput m_input = null;
    LocalSoldierController m_soldierController = null;
    PlayerCamera m_camera = null;
    SecondarySoldiersAutoTargetEnemies m_autoTarget = null;


    /// <summary>
    /// A single shared Ray is reused across all instances to avoid allocating one on every AutoAim
    /// call.
    /// </summary>
    static Ray g_ray = new Ray();

    void Start()
    {
        m_input = gameObject.GetComponent<RawGamePadSoldierInput>();
        m_camera = PlayerCamera.Instance();

        gameObject.AddComponent<MaintainSoldierFormation>();
        m_autoTarget = gameObject.AddComponent<SecondarySoldiersAutoTargetEnemies>();
    }

    void OnEnable()
    {
        m_soldierController = LocalSoldierController.Instance();
        m_soldierController.ClearAllShooting();
    }

    void Update()
    {
        LocalSoldierController.ManagedSoldier leader = m_soldierController.GetManagedSoldier(0);
        // While the leader is dead or inactive, nothing is updated, so the squad keeps its
        // previous orders.
        if (leader.IsDead() || ! leader.IsActive())
            return;

        m_soldierController.ClearAllShooting();
        PlayerState state = leader.soldierState;

        Vector3 moveDir = m_camera.TransformDirectionXZ(m_input.GetMoveDirection());
        // The stick offset is added to the leader's current position, so the move target is at
        // most one stick length away.
        state.m_targetMovePosition = leader.transform.position + moveDir;

        // A squared magnitude of 0.5 means the stick must be pushed past about 0.71 before any aim
        // or shoot state is set.
        if (m_input.GetShootDirection().sqrMagnitude > 0.5f)
        {
            Vector3 shootDir = Vector3.zero;
            if (m_input.IsAiming() || m_input.IsShooting())
            {
                shootDir = m_camera.TransformDirectionXZ(m_input.GetShootDirection());
                state.m_desiredShootingTarget = AutoAim(leader.transform.position, shootDir);

                state.SetAim(m_input.IsAiming());
                state.SetShoot(m_input.IsShooting());

                if (m_input.IsAllShooting())
                {
                    m_soldierController.CopyLeaderShootingTarget();
                }
                else
                {
                    m_autoTarget.UpdateTargets();
                }
            }
            else
            {
                state.SetAim(false);
                state.SetShoot(false);
                state.m_desiredShootingTarget = Vector3.up * 10000.0f; // far cry away in the sky

                m_autoTarget.UpdateTargets();
            }
        }
        else
        {
            state.SetAim(false);
            state.SetShoot(false);
            state.m_desiredShootingTarget = Vector3.up * 10000.0f; // far cry away in the sky

            m_autoTarget.UpdateTargets();
        }
    }

    /// <summary>
    /// Sphere-casts with radius 1.5 up to 100 units. If the cast hits something that can be shot by
    /// the player, the direction bends mostly toward that object's centre. For example, with pos at
    /// the origin, the ray point at (0,0,20) and the target at (2,0,20), the lerp gives (1.5,0,20).
    /// The method returns a point 10 units from pos along the final direction.
    /// </summary>
    public Vector3 AutoAim(Vector3 pos, Vector3 direction)
    {
        g_ray.origin = pos;
        g_ray.direction = direction;

        RaycastHit hitInfo;
        if (Physics.SphereCast(g_ray, 1.5f, out hitInfo, 100.0f, LayerManager.m_playerBulletCollisionLayers))
        {
            if (hitInfo.collider.GetComponent<CanBeShotByPlayer>() != null)
            {
                direction = Vector3.Lerp(hitInfo.transform.position, g_ray.GetPoint(hitInfo.distance), 0.25f) - pos;
                direction.Normalize();
            }
        }

        return pos + direction * 10.0f;
    }
}
