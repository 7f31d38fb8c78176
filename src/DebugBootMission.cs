using UnityEngine;

/// <summary>
/// This script is to the main bootstrap script when the bootstrap script wont work due to
/// monodevelop/unity limitations
/// Add this script into a scene to boot the code off of any mission scene.
/// </summary>
class DebugBootMission : MonoBehaviour {
    private bool m_debugLoading = false;

	void Start () {
		// This only loads DebugLoadLevel in the Windows editor when no FlowController exists;
		// otherwise the helper removes itself.
		if ( FlowController.Instance() == null && Application.platform == RuntimePlatform.WindowsEditor ) {
            m_debugLoading = true;
            Application.LoadLevel("DebugLoadLevel");
		} else {
			Destroy( gameObject );
		}
	}
	
    void OnDestroy() {
        if ( m_debugLoading ) {
            Debug.LogWarning("IGNORE ALL ERROR MESSAGES BEFORE THIS" );
        }
    }
}
