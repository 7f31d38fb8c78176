/*
 * Each click handler creates one tutorial prefab and registers a pause request, with time scale 0,
 * keyed by the new instance. CloseTutorial removes the request with that same key and destroys the
 * instance. IsShowingTutorial only checks whether an instance is currently held.
 */
using UnityEngine;

/// <summary>
/// Script to manage tutorial window. Displays tutorial pages.
/// </summary>
class TutorialWidget : MonoBehaviour {
    public GameObject m_grenadesPrefab;
    public GameObject m_meleePrefab;
    public GameObject m_movementPrefab;
    public GameObject m_targetingPrefab;
    public GameObject m_movingTargetingPrefab;

    GameObject m_currentTutorial;

    public bool IsShowingTutorial() {
        return m_currentTutorial != null;
    }

    public void CloseTutorial() {
        if ( m_currentTutorial != null ) {
            // The pause is removed before Destroy, while the instance still works as the key it
            // was added with.
            TimeScaleController.Instance().RemovePauseRequest( m_currentTutorial );
            Destroy( m_currentTutorial );
            m_currentTutorial = null;
        }
    }
    public void OnGrenadesClicked() {
        m_currentTutorial = Instantiate( m_grenadesPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0.0f );
    }

    public void OnMeleeClicked() {
        m_currentTutorial = Instantiate( m_meleePrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0.0f );
    }

    public void OnMovementClicked() {
        m_currentTutorial = Instantiate( m_movementPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0.0f );
    }

    public void OnTargetingClicked() {
        m_currentTutorial = Instantiate( m_targetingPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0.0f );
    }
    public void OnMovingTargetingClicked() {
        m_currentTutorial = Instantiate( m_movingTargetingPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0.0f );
    }
    
    
}
