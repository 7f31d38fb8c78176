/*
 * Sends m_message to m_target, which defaults to this object, when m_operation is pressed. It does
 * so only if this object sits under an active frontend layer and, when m_mustBeSelection is set,
 * only if its collider is the current selection.
 */
using UnityEngine;

public class SendMessageOnControlOperation : MonoBehaviour
{
    public GameObject m_target;
    public ButtonConfig.ControlOperation m_operation = ButtonConfig.ControlOperation.Cancel;
    public bool m_mustBeSelection = false;
    public string m_message = "OnClick";

    void Awake()
    {
        if (m_target == null)
        { m_target = gameObject; }
    }

    void Update()
    {
        if (ButtonConfig.Instance().IsPressed(m_operation, 0))
        {
            if (m_mustBeSelection && DirectionalFrontendControl.Instance().GetSelection() != collider)
            { return; }

            // Controls outside every active layer ignore the press.
            System.Collections.Generic.List<FELayer> layers = FEScreenManager.Instance().GetActiveLayers();
            foreach (FELayer layer in layers)
            {
                if (layer.transform.IsSameOrParentOf(transform))
                {
                    m_target.SendMessage(m_message);
                    return;
                }
            }
        }

    }
}
