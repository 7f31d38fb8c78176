/*
 * Lists the locations with active protection missions. The list is filled from the mission
 * controller on enable, grows on the signed-up signal and is pruned every frame of locations that
 * are no longer protection missions. A counter label shows the count, and a separate root, if set,
 * is hidden when none remain. Clicking cycles through the missions, spins the globe there, selects
 * the location in the front end and shows a ticker line; new sign-ups queue theirs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

internal class ProtectMissionQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	private GlobeProtectionMissionDataController m_missionController;
	
	private int m_currentIndex;
	
	/// <summary>
	/// Defaults to this object; only a different root is shown or hidden.
	/// </summary>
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
		m_missionController = GlobeProtectionMissionDataController.Instance();
		
		m_grid = GetComponentInChildren<SRUIGrid>();
	}
	
	void OnEnable()
	{
		SigslotController.RegisterSlot(this, "OnLocationSignedUp");
		
		m_missions.Clear();
		m_missions.AddRange(m_missionController.GetActiveMissions());
		
		UpdateUi();
	}
	
	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnLocationSignedUp");
	}
	
	void OnLocationSignedUp(GlobeLocationData location)
	{
		m_missions.Add(location);
		Notify(location, false);
		
		UpdateUi();
	}
	
	void Update()
	{
		bool removed = false;
		// Polling keeps the list current without a removal signal; UpdateUi runs only when
		// something was removed.
		int numRemoved = m_missions.RemoveAll(a => !a.IsProtectionMission());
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
		
		// The index moves on, then wraps, so with 3 missions clicks visit 1, 2, 0.
		m_currentIndex++;
		if (m_currentIndex >= m_missions.Count)
		{
			m_currentIndex = 0;
		}
		
		GlobeLocationData location = m_missions[m_currentIndex];
		
		GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
		FrontEndStateController.Instance().OnProtectedNodeSelected(location);
		
		Notify(location, true);
	}
	
	void Notify(GlobeLocationData location, bool instant)
	{
		string notificationText = string.Empty;
		// The text depends on the location's current infection: infected locations ask for the
		// infection to be cleared, the others to be kept uninfected.
		if (location.IsInfected())
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				notificationText = System.String.Format(Localization.Get("TEXT_Strategic_Infected"), location.GetLocationName());
			}
			else
			{
				notificationText = "Strategic Location " + location.GetLocationName() + ". Clear the infection.";
			}
		}
		else if (BuildSettings.UseLocalisedStrings())
		{
			notificationText = System.String.Format(Localization.Get("TEXT_Strategic_Uninfected"), location.GetLocationName());
		}
		else
		{
			notificationText = "Strategic Location " + location.GetLocationName() + ". Keep uninfected.";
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
