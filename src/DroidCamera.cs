using UnityEngine;

class DroidCamera : MonoBehaviour
{
    /// <summary>
    /// Camera that follows a dragged droid. It takes over from the player camera while dragging and
    /// hands control back on release.
    /// </summary>
    DroidPlacement m_droid;
    InGameCamera m_inGameCamera;
    PlayerCamera m_playerCamera;
    Vector3 m_currentTargetPosition = Vector3.zero;
    bool m_isDragging = false;

    void Start()
    {
        // Bind to our actual droid
        m_droid = transform.parent.GetComponentInChildren<DroidPlacement>();
        // Unparenting keeps the camera from moving with the droid. It is re-parented only when it
        // shuts down.
        transform.parent = null;

        m_inGameCamera = GameObject.FindObjectOfType(typeof(InGameCamera)) as InGameCamera;
        m_playerCamera = GameObject.FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
    }

    void Update()
    {
        // Deactivate camera if droid is deactivated, since OnEnable does not cause a scene view refresh. Thanks Unity!!
        if (!m_droid.gameObject.activeInHierarchy)
        {
            // If a droid camera was/is active
            if (m_inGameCamera.GetTarget() == gameObject)
            {
                // Return to player camera
                m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
            }
            else if (!m_inGameCamera.IsInterpolating())
            {
                transform.parent = m_droid.transform;
                gameObject.SetActive(false);
            }
            return;
        }


        // If the droid solver has picked up a dragging touch
        if (!m_isDragging)
        {
            // but this camera is not in control
            if (m_droid.IsDragging() && m_inGameCamera.GetTarget() == m_playerCamera.gameObject)
            {
                // Then pick control, and as far as we're concerned, we're being dragged at the player position + offset
                m_currentTargetPosition = m_playerCamera.GetPlayerPosition();
                transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
                transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);
                m_inGameCamera.InterpToNewTarget(gameObject, 1.0f);
                m_isDragging = true;
            }
        }
        else
        {
            // We're marked as being dragged, but the droid has released (others may legally take over, though)
            if (!m_droid.IsDragging())
            {
                // Move control back to the player camera
                m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
                m_isDragging = false;
            }
        }

        if (m_isDragging)
        {
            Vector3 targetTouchPos = m_droid.GetCurrentTouchPosition();
            // Eases towards the touch point at a rate of 0.75 times the frame time, so the camera
            // trails the drag. At 60 fps each frame closes about 1.25% of the gap.
            m_currentTargetPosition = Vector3.Lerp(m_currentTargetPosition, targetTouchPos, 0.75f * Time.deltaTime);
            transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
            transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);
        }
    }
}
