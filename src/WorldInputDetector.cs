using UnityEngine;

/// <summary>
/// This is to trigger an PlayerControls.Instance().m_ignorePlayerInput = true
/// a few frames after release to ensure pressed states get set to false
/// </summary>
class WorldInputDetector : MonoBehaviour {
    int m_countDown = 0;
    private bool m_isPressed = true;

    /// <summary>
    /// Any press or release turns player input back on and restarts a five-frame countdown.
    /// </summary>
    void OnPress( bool isPressed ) {
        PlayerControls.Instance().m_ignorePlayerInput = false;
        m_isPressed = isPressed;
        m_countDown = 5;
    }

    /// <summary>
    /// Input is ignored again only five frames after release, so pressed states have time to read
    /// false first.
    /// </summary>
    void Update() {
        if ( m_isPressed == false && m_countDown > 0 ) {
            m_countDown--;
            if ( m_countDown == 0 ) {
                PlayerControls.Instance().m_ignorePlayerInput = true;
            }
        }
    }
}
