/*
 * Lists the locations that have active side missions. On enable it asks the side-mission
 * controller for its active missions and resolves each mission's location ID through
 * GlobeDataController. The mission-created signal adds more, and Update drops locations whose side
 * mission is no longer active. The count label and the optional root follow the list size.
 * Clicking cycles through the list, spins the globe, selects the node and shows a contract ticker
 * line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

internal class SideMissionQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	private GlobeSideMissionDataController m_sideMissionController;
	
	private int m_currentIndex;
	
	public Transform m_root;
	private SRUIGrid m_grid;

	private List<GlobeLocationData> m_missions = new List<GlobeLocationData>();

	void Awake()
	{
		if (m_root == null)
		{
			m_root = transform;
		}
		
		m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(m_root, "MessageCounterLabel", true);
		m_sideMissionController = GlobeSideMissionDataController.Instance();
	
		m_grid = GetComponentInChildren<SRUIGrid>();
	}
	
	void OnEnable()
	{
		SigslotController.RegisterSlot(this, "OnMissionCreated");
		
		
			
		// Rebuilt on every enable, because the signal is unregistered while the widget is
		// disabled.
		m_missions.Clear();
		List<GlobeSideMissionData> activeMissions = m_sideMissionController.GetActiveMissions();



				foreach (var activeMission in activeMissions)
		{
			// A mission holds only a location ID; the globe data controller maps it to the
			// location object.
			GlobeLocationData location = GlobeDataController.Instance().GetLocationData(activeMission.GetLocationID());
			m_missions.Add(location);
		}
	
		
		UpdateUi();
	}
	
	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnMissionCreated");
	}
	
	void OnMissionCreated(GlobeLocationData location)
	{
		m_missions.Add(location);
		Notify(location, false);
		
		UpdateUi();
	}
	
	void Update()
	{
		bool removed = false;
		// Polled each frame; the UI refreshes only when an entry was removed.
		int numRemoved = m_missions.RemoveAll(a => !a.IsSideMissionActive());
		if (numRemoved > 0)
		{
			removed = true;
		}
		
		if (removed)
		{
			UpdateUi();
		}
	}
	
	void UpdateUi()
	{
		m_numMessagesLabel.text = "" + m_missions.Count;
		
		// A separate root is hidden when the list is empty; this object itself stays active so its
		// signal stays registered.
		if (m_root != transform)
		{
			m_root.gameObject.SetActive(m_missions.Count != 0);
			m_grid.repositionNow = true;
		}
	}
	
	public void OnClick()
	{
		if (m_missions.Count == 0)
		{
			return;
		}
		
		// With a single mission the index goes to 1 and wraps to 0, so every click shows the same
		// location.
		m_currentIndex++;
		if (m_currentIndex >= m_missions.Count)
		{
			m_currentIndex = 0;
		}
		
		GlobeLocationData location = m_missions[m_currentIndex];
		
		GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
		FrontEndStateController.Instance().OnSideMissionNodeSelected(location);
		
		Notify(location, true);
	}
	
	void Notify(GlobeLocationData location, bool instant)
	{
		string notificationText = string.Empty;
		
		if (BuildSettings.UseLocalisedStrings())
		{
			notificationText = System.String.Format(Localization.Get("TEXT_Contract_Available"), location.GetLocationName());
		}
		else
		{
			notificationText = "Contract in " + location.GetLocationName() + ".";
		}
		
		if (instant)
		{
			BattleLogWidget.Instance().ShowTickerText(notificationText, location);
		}
		else
		{
			BattleLogWidget.Instance().QueueTickerText(notificationText, location);
		}
	}
}
