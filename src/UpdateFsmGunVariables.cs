/*
 * Mirrors PlayerState into the PlayMaker FSM's isGunUp, shoot and aim bools every frame, and sends
 * ON_FIRED_SHOT when the gun fired this frame.
 */
using UnityEngine;

public class UpdateFsmGunVariables : MonoBehaviour
{
    public PlayMakerFSM m_fsm;
    PlayerState m_playerState;
    SoldierGunState m_gunState;
    HutongGames.PlayMaker.FsmBool m_isGunUp;
    HutongGames.PlayMaker.FsmBool m_shoot;
    HutongGames.PlayMaker.FsmBool m_aim;

    void Start()
    {
        m_playerState = GameObjectUtils.FindComponentInParents<PlayerState>(transform);
        m_gunState = gameObject.GetComponent<SoldierGunState>();
        // Looked up once by name, so the FSM must define these bool variables.
        m_isGunUp = m_fsm.FsmVariables.FindFsmBool("isGunUp");
        m_shoot = m_fsm.FsmVariables.FindFsmBool("shoot");
        m_aim = m_fsm.FsmVariables.FindFsmBool("aim");
    }

    void Update()
    {
        m_isGunUp.Value = m_playerState.m_isGunUp;
        m_shoot.Value = m_playerState.IsWantingToShoot();
        // Aim is also true while the player wants to shoot.
        m_aim.Value = m_playerState.IsWantingToAim() || m_playerState.IsWantingToShoot();

        if (m_gunState.m_firedShotThisFrame)
        {
            m_fsm.SendEvent("ON_FIRED_SHOT");
        }
    }
}
