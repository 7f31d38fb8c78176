/*
 * Pause button that sends the "ON_PAUSED" flow event when clicked while active. It can be shown or
 * hidden through its static instance.
 */
using UnityEngine;

class OverlayPauseButton : MonoBehaviour
{
    static OverlayPauseButton g_instance = null;
    public static OverlayPauseButton Instance() { return g_instance; }

    void Awake() 
    {
        g_instance = this;

        SetButtonEnabled(true);
    }

    void OnClick()
    {
        if(gameObject.activeInHierarchy)
            FEFlowController.Instance().SendFlowEvent("ON_PAUSED");
    }

    public void SetButtonEnabled(bool state)
    {
        // Toggles only on a change, so the recursive pass over children is skipped when the state
        // already matches.
        if(gameObject.activeInHierarchy != state)
            GameObjectUtils.SetActiveRecursively(gameObject, state);
    }
}
