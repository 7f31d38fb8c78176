/*
 * Shows the number of helicopters and, on each click, moves to the next one: it sets the globe
 * target, selects the helicopter and shows its squad name on the ticker. The label and the
 * visibility of a separate root are refreshed only when the helicopter count changes.
 */
using UnityEngine;

internal class HelicopterQuickLinkWidget : MonoBehaviour
{	
	private UILabel m_numMessagesLabel;
	private HelicopterDataController m_helicopterController;
	private int m_currentIndex;
	private int m_lastCount = -1;
	public Transform m_root;
	private SRUIGrid m_grid;

	private void Awake() 
	{
		if (m_root == null)
		{
			m_root = transform;
		}
		m_numMessagesLabel = m_root.GetChildComponent<UILabel>("MessageCounterLabel", true);
		m_helicopterController = HelicopterDataController.Instance();
		m_grid = GetComponentInChildren<SRUIGrid>();
	}

	private void OnEnable()
	{
		m_currentIndex = 0;
		// -1 never equals a count, so the first Update after enabling always refreshes the label.
		m_lastCount = -1;
	}

	private void Update () 
	{
		if (m_lastCount != m_helicopterController.GetNumHelicopters())
		{
			m_lastCount = m_helicopterController.GetNumHelicopters();
			m_numMessagesLabel.text =string.Empty + m_lastCount;
			
			if (m_root != transform)
			{
				m_root.gameObject.SetActive(m_lastCount != 0);
				m_grid.repositionNow = true;
			}
		}
	}

	public void OnClick()
	{
		if (m_helicopterController.GetNumHelicopters() == 0)
		{
			return;
		}

		// Incrementing from 0 makes the first click go to index 1 when there are two or more
		// helicopters; with only one it wraps to 0.
		++m_currentIndex;
		if (m_currentIndex >= m_helicopterController.GetNumHelicopters())
		{
			m_currentIndex = 0;
		}

		HelicopterData helicopterData = m_helicopterController.GetHelicopterByIndex(m_currentIndex);
		
		GlobeController.Instance().SetTarget(helicopterData.GetCurrentCoords(), 0.1f);
		FrontEndStateController.Instance().OnHelicopterSelected(helicopterData);
		BattleLogWidget.Instance().ShowTickerText(helicopterData.GetSquadName() + ".", helicopterData);
	}
}
