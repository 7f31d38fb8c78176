/*
 * Tracks zompod locations. The list is filled from the outbreak controller on enable, grows on the
 * outbreak-started signal and is pruned every frame of locations that no longer report being
 * zompods. The count label and the optional root follow the list size. Clicking cycles through the
 * list, spins the globe, selects the infected node and shows a zompod ticker line at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class ZompodQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	private OutbreakDataController m_outbreakController;
	
	private int m_currentIndex;
	
	public Transform m_root;
	private SRUIGrid m_grid;

	private List<GlobeLocationData> m_zompods = new List<GlobeLocationData>();

	void Awake()
	{
		if (m_root == null)
		{
			m_root = transform;
		}
		
		m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(m_root, "MessageCounterLabel", true);
		m_outbreakController = OutbreakDataController.Instance();
		
		m_grid = GetComponentInChildren<SRUIGrid>();
	}
	
	void OnEnable()
	{

		SigslotController.RegisterSlot(this, "OnOutbreakStarted");
		
		m_zompods.Clear();
		m_zompods.AddRange(m_outbreakController.GetZompodLocations());
		
		UpdateUi();
	}
	
	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnOutbreakStarted");
	}
	
	void OnOutbreakStarted(GlobeLocationData location)
	{
		// The location may already be in the list from the initial fill, so it is not added twice;
		// the new-outbreak notice is queued either way.
		if (!m_zompods.Contains(location))
		{
			m_zompods.Add(location);
			UpdateUi();
		}

		Notify(location, true, false);
	}
	
	void Update()
	{
		bool removed = false;
		// Polled prune; the UI is refreshed only when something was removed.
		int numRemoved = m_zompods.RemoveAll(a => !a.IsZompod());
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
		m_numMessagesLabel.text = "" + m_zompods.Count;
		
		if (m_root != transform)
		{
			m_root.gameObject.SetActive(m_zompods.Count != 0);
			m_grid.repositionNow = true;
		}
	}
	
	public void OnClick()
	{
		if (m_zompods.Count == 0)
		{
			return;
		}
		
		// Wraps like the other quick links: with 2 entries, clicks visit 1, 0, 1.
		m_currentIndex++;
		if (m_currentIndex >= m_zompods.Count)
		{
			m_currentIndex = 0;
		}
		
		GlobeLocationData location = m_zompods[m_currentIndex];
		
		GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
		FrontEndStateController.Instance().OnInfectedNodeSelected(location);
		
		Notify(location, false, true);
	}
	
	void Notify(GlobeLocationData location, bool isNew, bool instant)
	{
		string notificationText = string.Empty;
		// isNew picks the new-outbreak wording and instant picks an immediate line over a queued
		// one; the started signal passes (true, false) and a click passes (false, true).
		if (isNew)
		{
			notificationText = Localization.Get("TEXT_NewOutbreakAtX", location.GetLocationName());
		}

		else
		{
			notificationText = Localization.Get("TEXT_ZompodAtX", location.GetLocationName());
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
