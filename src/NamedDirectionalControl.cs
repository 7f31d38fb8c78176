/*
 * Registers this object's collider under m_controlName, so that DirectionalFrontendControl treats
 * every collider sharing that name as one control. Whenever this object is enabled, or its
 * collider turns on, the selection moves here if it was on another member of the group.
 */
using UnityEngine;

public class NamedDirectionalControl : MonoBehaviour
{
    public string m_controlName;

    void Start()
    {
        DirectionalFrontendControl.Instance().RegisterDuplicateControl(m_controlName, collider);
    }

    void OnDestroy()
    {
        DirectionalFrontendControl.Instance().UnregisterDuplicateControl(m_controlName, collider);
    }

    void OnEnable()
    {
        if (collider.enabled)
        {
            if (DirectionalFrontendControl.Instance() == null)
            { return; }

            DirectionalFrontendControl.Instance().DuplicateControlEnabled(m_controlName, collider);
        }
    }

    void OnColliderEnabled()
    {
        DirectionalFrontendControl.Instance().DuplicateControlEnabled(m_controlName, collider);
    }
}
