/*
 * Shows m_target while the location selection marker is outside the viewable area and hides it
 * otherwise, checking every frame. With m_useShowHide it animates through ShowHideWidget, changing
 * state only when the widget is idle and its state differs; otherwise it sets the target's active
 * flag directly.
 */
using UnityEngine;

public class ShowIfLocationSelectionMarkerHidden : MonoBehaviour
{
    public Transform m_target;
    public bool m_useShowHide;

    private ShowHideWidget m_showHide;

    void Awake()
    {
        m_showHide = m_target.GetComponent<ShowHideWidget>();
    }

    void Update()
    {
        bool show = LocationSelectionMarker.Instance().IsOutsideOfViewableArea();

        if (m_useShowHide)
        {
            if (!m_showHide.IsBusy())
            {
                if (show && m_showHide.IsHidden())
                {
                    m_showHide.Show();
                }

                if (!show && !m_showHide.IsHidden())
                {
                    m_showHide.Hide();
                }
            }
        }
        else
        {
            m_target.gameObject.SetActive(show);
        }
    }
}
