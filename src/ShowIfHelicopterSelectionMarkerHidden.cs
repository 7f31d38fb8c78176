/*
 * Each frame shows m_target while the helicopter selection marker is outside the viewable area and
 * hides it otherwise. It works either through the target's ShowHideWidget or by toggling the
 * target GameObject.
 */
using UnityEngine;

public class ShowIfHelicopterSelectionMarkerHidden : MonoBehaviour
{
	public Transform m_target;
	public bool m_useShowHide;
	ShowHideWidget m_showHide;

	void Awake()
	{
		m_showHide = m_target.GetComponent<ShowHideWidget>();
	}
	
	void Update()
	{
		bool show = HelicopterSelectionMarker.Instance().IsOutsideOfViewableArea();

		if (m_useShowHide)
		{
			// Nothing changes while a show or hide is running; the new visibility is applied on a
			// later frame.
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
