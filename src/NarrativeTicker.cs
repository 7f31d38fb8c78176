/*
 * Narrative text ticker reached through a static instance. It starts with itself disabled and its
 * input-blocking collider off, and AddText queues text and enables the component.
 */
using UnityEngine;

class NarrativeTicker : MonoBehaviour
{
    static NarrativeTicker g_instance = null;
    public static NarrativeTicker Instance() { return g_instance; }

    UILabelTicker m_ticker;
    Collider m_diableInputCollider;

    void Awake()
    {
        g_instance = this;

        m_ticker = gameObject.GetComponentInChildren<UILabelTicker>();

        // The attached collider acts as an input blocker; it is switched off at start.
        m_diableInputCollider = collider;
        m_diableInputCollider.enabled = false;
        enabled = false;
    }

    public bool IsShowingText()
    {
        // Reports the ticker's enabled state, not the state of this component.
        return m_ticker.enabled;
    }

    public void AddText(string text)
    {
        m_ticker.AddText(text);
        enabled = true;
    }

    public void EnableInput(bool toggle)
    {
        // Inverted: allowing input turns the blocking collider off, and blocking input turns it
        // on.
        m_diableInputCollider.enabled = !toggle;
    }
}
