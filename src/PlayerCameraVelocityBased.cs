/*
 * Places a camera at a fixed offset from the local player, shifted toward where the player is
 * moving, and aims it at the same shifted point. Its height never exceeds m_maxY.
 */
using UnityEngine;

class PlayerCameraVelocityBased : MonoBehaviour
{
    private Transform m_player;
    public Vector3 m_lookAtOffset = Vector3.zero;
    public Vector3 m_positionOffset = Vector3.zero;
    public float m_maxY = 70.0f;
    private Vector3 m_velocityOffset = Vector3.zero;

    private Vector3 m_targetPosition = Vector3.zero;

    void Awake()
    {
        LocalPlayer player = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
        m_player = player.transform;

        Update();
    }

    void Update()
    {
        Vector3 velocity = Vector3.zero;
        if (m_player.rigidbody.velocity.sqrMagnitude > 0)
        {
            velocity = m_player.rigidbody.velocity;
        }

        // The offset closes 5% of the gap to the current velocity each frame. Starting from zero
        // at velocity 10, it reaches 0.5, then 0.975.
        m_velocityOffset = Vector3.Lerp(m_velocityOffset, velocity, .05f);

        m_targetPosition = m_player.position + m_positionOffset + m_velocityOffset;
        m_targetPosition.y = Mathf.Min(m_maxY, m_targetPosition.y);

        transform.position = m_targetPosition;
        transform.LookAt(m_player.position + m_lookAtOffset + m_velocityOffset);
    }
}
