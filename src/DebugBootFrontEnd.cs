using UnityEngine;

/// <summary>
/// This script is to the main bootstrap script when the bootstrap script wont work due to
/// monodevelop/unity limitations.
/// Add this script into a scene to boot the code off of any scene.
/// </summary>
class DebugBootFrontEnd : MonoBehaviour {
    private bool m_debugLoading = false;
    
    void Awake() {
		// This runs only in the Windows editor, with no FlowController, from a scene that is not
		// BootFrontEnd or ResultsScreen15.
		if ( FlowController.Instance() == null && 
			 Application.loadedLevelName != "BootFrontEnd" && 
			 Application.loadedLevelName != "ResultsScreen15" &&
             Application.platform == RuntimePlatform.WindowsEditor ) {
			Debug.LogWarning("DEBUG BOOT FRONTEND" );
			Application.LoadLevel("BootFrontEnd");
            m_debugLoading = true;
		} else {
			Destroy(gameObject);
		}
        
    }
    
    /// <summary>
    /// Errors logged before the reload can be ignored.
    /// </summary>
    void OnDestroy() {
        if ( m_debugLoading ) {
            Debug.LogWarning("IGNORE ALL ERROR MESSAGES BEFORE THIS" );
        }
    }
}
