/*
 * On enable, selects this object's collider if nothing is selected and the interface is not being
 * driven by the mouse.
 */
using UnityEngine;

public class SelectControlIfNoActiveSelection : MonoBehaviour
{
    void OnEnable()
    {
        if (ButtonConfig.Instance().IsControllingInterfaceWithMouse())
        { return; }

        if (DirectionalFrontendControl.Instance().GetSelection() != null)
        { return; }

        DirectionalFrontendControl.Instance().SetSelection(collider);
    }
}
