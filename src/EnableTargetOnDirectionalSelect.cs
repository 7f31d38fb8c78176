/*
 * Shows m_target only while this object's collider is the directional selection. It is driven by
 * the OnDirectionalSelect messages that DirectionalFrontendControl.SetSelection sends, and it
 * hides the target when this component is disabled.
 */
using UnityEngine;

public class EnableTargetOnDirectionalSelect : MonoBehaviour
{
    public GameObject m_target;

    void OnDisable()
    {
        m_target.SetActive(false);
    }

    void OnEnable()
    {
        if (DirectionalFrontendControl.Instance() == null || m_target == null)
        { return; }

        m_target.SetActive(DirectionalFrontendControl.Instance().GetSelection() == collider);
    }

    void OnDirectionalSelect(bool select)
    {
        m_target.SetActive(select);
    }
}
