/*
 * Keeps a list of helicopters whose team is ready for a ground mission at a location that accepts
 * a ground team, and shows how many there are. OnEnable rebuilds the list without messages; Update
 * then rescans every helicopter each frame, announcing newly ready teams on the queued ticker, and
 * refreshes the UI only when the list changed. Each click cycles to the next ready team, spins the
 * globe to it, selects it and its location, and shows its message at once.
 */
using System.Collections.Generic;
using UnityEngine;

internal class DeployGroundTeamQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	private List<HelicopterData> m_teamsReadyForDeploy = new List<HelicopterData>();

	private HelicopterDataController m_helicopterController;
	/// <summary>
	/// Index of the team last shown by OnClick. It is reset to 0 on enable, so the first click goes
	/// to index 1 when two or more teams are ready, and to 0 when only one is.
	/// </summary>
	private int m_currentIndex;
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
		m_teamsReadyForDeploy.Clear();
		for (int i = 0; i < m_helicopterController.GetNumHelicopters(); ++i)	
		{
			HelicopterData helicopter = m_helicopterController.GetHelicopterByIndex(i);
			if (helicopter.IsReadyForGroundMission())
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());
				if (location.CanAGroundTeamGoIn()){
					m_teamsReadyForDeploy.Add(helicopter);
				}
			}
		}
		UpdateUi();
	}

	private void Update () 
	{
		bool refreshUi = false;
		// Null entries are dropped first so that Contains and Count below only see real
		// helicopters.
		int removed = m_teamsReadyForDeploy.RemoveAll(a=> (a == null));
		if (removed > 0)
		{
			refreshUi = true;
		}

		for (int i = 0; i < m_helicopterController.GetNumHelicopters(); ++i)	
		{
			HelicopterData helicopter = m_helicopterController.GetHelicopterByIndex(i);

			bool readyForDeploy = false;
			if (helicopter.IsReadyForGroundMission()) 
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());
				if (location.CanAGroundTeamGoIn())
				{
					readyForDeploy = true;
				}
			}

			// Only a change in readiness acts: a newly ready team is added and announced, and a
			// team that is no longer ready is removed without a message.
			if (m_teamsReadyForDeploy.Contains(helicopter) != readyForDeploy)
			{
				refreshUi = true;
				if (readyForDeploy)
				{
					m_teamsReadyForDeploy.Add(helicopter);
					Notify(helicopter, false);
				}
				else
				{
					m_teamsReadyForDeploy.Remove(helicopter);
				}
			}
		}

		if (refreshUi)
		{
			UpdateUi();
		}
	}

	private void UpdateUi()
	{
		m_numMessagesLabel.text =string.Empty + m_teamsReadyForDeploy.Count;

		// When m_root is this object it is never deactivated, since that would also stop this
		// component's own Update. A separate root is hidden when no team is ready, and the grid is
		// told to lay out again.
		if (m_root != transform)
		{
			m_root.gameObject.SetActive(m_teamsReadyForDeploy.Count != 0);
			m_grid.repositionNow = true;
		}
	}

	public void OnClick()
	{
		if (m_teamsReadyForDeploy.Count == 0)
		{
			return;
		}

		// The index is incremented before it is read, so with 3 ready teams and index 2 the next
		// click wraps to index 0.
		++m_currentIndex;
		if (m_currentIndex >= m_teamsReadyForDeploy.Count)
		{
			m_currentIndex = 0;
		}

		HelicopterData helicopterData = m_teamsReadyForDeploy[m_currentIndex];		
		GlobeController.Instance().AutoSpinToLocation(helicopterData.GetCurrentCoords());
		FrontEndStateController.Instance().OnHelicopterSelected(helicopterData);

		int locationId = helicopterData.GetLocationID();
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(locationId);
		FrontEndStateController.Instance().OnInfectedNodeSelected(locationData);

		Notify(helicopterData, true);
	}

	private void Notify(HelicopterData helicopter, bool instant)
	{
		string message = string.Empty;

		if(BuildSettings.UseLocalisedStrings())
		{
			message = string.Format(Localization.Get( "TEXT_Squad_Ready_For_Mission" ), helicopter.GetSquadName());
		}
		else
		{
			message = helicopter.GetSquadName() + " ready for ground mission.";
		}

		// A click shows the text immediately, while teams found ready in Update join the ticker
		// queue.
		if (instant)
		{
			BattleLogWidget.Instance().ShowTickerText(message, helicopter);
		}
		else
		{
			BattleLogWidget.Instance().QueueTickerText(message, helicopter);
		}
	}
}
