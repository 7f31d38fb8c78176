/*
 * Steps a UISlider by 0.1 for each SelectionLeft or SelectionRight press, but only while this
 * object's collider is the directional selection. A Left press on another control returns before
 * the Right press is checked.
 */
using UnityEngine;

public class DirectionalControlSlider : MonoBehaviour
{
    UISlider m_slider;

    void Awake()
    {
        m_slider = GetComponent<UISlider>();
    }

    void Update()
    {
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionLeft, 0))
        {
            if (DirectionalFrontendControl.Instance().GetSelection() != collider)
            { return; }
            m_slider.value -= 0.1f;
        }
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionRight, 0))
        {
            if (DirectionalFrontendControl.Instance().GetSelection() != collider)
            { return; }
            m_slider.value += 0.1f;
        }
    }
}
