/*
 * Keeps a collider enabled only while its widget and that widget's panel are both at or above an
 * alpha threshold. Faded or panel-less widgets therefore cannot be clicked, and directional
 * navigation skips them because their colliders are disabled. When the collider switches on, it
 * sends OnColliderEnabled, which NamedDirectionalControl handles.
 */
using UnityEngine;

public class EnableColliderIfWidgetVisible : MonoBehaviour
{
    public UIWidget m_widget;
    public Collider m_collider;
    public bool log = false;
    public float m_minAlphaThreshold = 0.1f;

    void Awake()
    {
        if (m_widget == null)
        {
            m_widget = GetComponentInChildren<UIWidget>();
        }

        if (m_collider == null)
        {
            m_collider = GetComponentInChildren<Collider>();
        }
    }

    void OnEnable()
    {
        // Runs the check at once so the collider is in the right state before the first Update.
        Update();
    }

    void Update()
    {
        bool wasEnabled = m_collider.enabled;
        m_collider.enabled = m_widget.alpha >= m_minAlphaThreshold
            && m_widget.panel != null
            && m_widget.panel.alpha >= m_minAlphaThreshold;

        if (!wasEnabled && m_collider.enabled)
        {
            m_collider.SendMessage("OnColliderEnabled", SendMessageOptions.DontRequireReceiver);
        }
        if (log && wasEnabled != m_collider.enabled)
        {
            Debug.Log(m_widget.alpha + " " + ((m_widget.panel != null) ? m_widget.panel.alpha.ToString() : "-"), this);
            Debug.LogWarning(m_collider + " " + m_collider.enabled, m_collider);
        }
    }
}
