/*
 * Per-gun state shared between the shooting components that write it and the FSM bridges that read
 * it.
 */
using UnityEngine;

public class SoldierGunState : MonoBehaviour
{
    public bool m_isHandGun;
    [HideInInspector] public bool m_firedShotThisFrame;
    [HideInInspector] public bool m_shooting;
    [HideInInspector] public bool m_wantsGunUp;
    [HideInInspector] public float m_accuracy;
    [HideInInspector] public Vector3 m_targetPosition = Vector3.zero;
    [HideInInspector] public float m_bestAccuracy = 1.0f;

    /// <summary>
    /// Clears the fired flag after all Updates, so the flag is true for one frame only.
    /// </summary>
    void LateUpdate()
    {
        m_firedShotThisFrame = false;
    }
}
