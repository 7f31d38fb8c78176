/*
 * Each frame, shows this object's children only when m_operation is mapped to a gamepad, and then
 * fills the child label with the description of that mapping, passing showController as false.
 */
using UnityEngine;

public class GamepadControlOperationHint : MonoBehaviour
{
    public ButtonConfig.ControlOperation m_operation;
    UILabel m_label;

    static bool showController = false;

    void Awake()
    {
        m_label = GetComponentInChildren<UILabel>();
    }

    void OnEnable()
    {
        Update();
    }

    void Update()
    {
        ButtonConfig c = ButtonConfig.Instance();
        bool isGamepad = c.IsGamepadOperation(m_operation);
        foreach (Transform child in transform)
        { child.gameObject.SetActive(isGamepad); }
        if (isGamepad)
        { m_label.text = ButtonConfig.Instance().GetMappingDescriptionForControlOperation(m_operation, showController); }
    }
}
