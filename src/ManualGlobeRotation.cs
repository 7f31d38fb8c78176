/*
 * Each frame, reads globe zoom and rotate input from ButtonConfig and passes any non-zero values
 * to GlobeController after scaling. A zoom input of 1 becomes Zoom(0.1), and a rotate input of (1,
 * 0) becomes Rotate((0.5, 0)).
 */
using UnityEngine;

public class ManualGlobeRotation : MonoBehaviour
{
    ButtonConfig m_buttonConfig;

    float rotateScale = 0.5f;
    float zoomScale = 0.1f;

    void Start()
    {
        m_buttonConfig = ButtonConfig.Instance();
    }

    void Update()
    {
        float zoom = m_buttonConfig.GetGlobeZoom();
        Vector2 rotate = m_buttonConfig.GetGlobeRotate();

        if (zoom != 0f)
        {
            GlobeController.Instance().Zoom(zoom * zoomScale);
        }
        if (rotate != Vector2.zero)
        {
            GlobeController.Instance().Rotate(rotate * rotateScale);
        }
    }
}
