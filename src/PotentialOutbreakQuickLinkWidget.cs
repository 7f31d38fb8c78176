/*
 * Keeps its own list of potential-outbreak locations, filled from the outbreak controller on
 * enable and kept current by the created and started signals. A label shows the count, and a
 * separate root, if one is set, is hidden while the list is empty. Clicking cycles through the
 * list, spins the globe to the location, selects it in the front end and shows a ticker line at
 * once; newly created outbreaks queue their line instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

internal class PotentialOutbreakQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	private OutbreakDataController m_outbreakController;
	
	private int m_currentIndex;
	
	/// <summary>
	/// Optional object to show and hide; defaults to this object's own transform.
	/// </summary>
	public Transform m_root;
	private SRUIGrid m_grid;

	private List<GlobeLocationData> m_potentialOutbreaks = new List<GlobeLocationData>();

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
		SigslotController.RegisterSlot(this, "OnOutbreakCreated");
		SigslotController.RegisterSlot(this, "OnOutbreakStarted");
		
		// Signals arrive only while the widget is enabled, so the list is rebuilt here to catch
		// changes missed while disabled.
		m_potentialOutbreaks.Clear();
		m_potentialOutbreaks.AddRange(m_outbreakController.GetPotentialOutbreakLocations());
		
		UpdateUi();
	}
	
	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnOutbreakCreated");
		SigslotController.UnRegisterSlot(this, "OnOutbreakStarted");
	}
	
	void OnOutbreakCreated(GlobeLocationData location)
	{
		m_potentialOutbreaks.Add(location);
		Notify(location, false);
		
		UpdateUi();
	}
	
	void OnOutbreakStarted(GlobeLocationData location)
	{
		m_potentialOutbreaks.Remove(location);
		
		UpdateUi();
	}
	
	void Update()
	{
	}
	
	void UpdateUi()
	{
		m_numMessagesLabel.text = "" + m_potentialOutbreaks.Count;
		
		// Only a separate root is switched; deactivating this object itself would disable this
		// component and stop its signals.
		if (m_root != transform)
		{
			m_root.gameObject.SetActive(m_potentialOutbreaks.Count != 0);
			m_grid.repositionNow = true;
		}
	}
	
	public void OnClick()
	{
		if (m_potentialOutbreaks.Count == 0)
		{
			return;
		}
		
		// Same wrap as the other quick links: with 2 entries, clicks visit 1, 0, 1.
		m_currentIndex++;
		if (m_currentIndex >= m_potentialOutbreaks.Count)
		{
			m_currentIndex = 0;
		}
		
		GlobeLocationData location = m_potentialOutbreaks[m_currentIndex];
		
		GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
		FrontEndStateController.Instance().OnInfectedNodeSelected(location);
		
		Notify(location, true);
	}
	
	void Notify(GlobeLocationData location, bool instant)
	{
		string notificationText = string.Empty;
		if (BuildSettings.UseLocalisedStrings())
		{
			notificationText = System.String.Format(Localization.Get("TEXT_Virus_Sighted"), location.GetLocationName());
		}
		else
		{
			notificationText = "Virus sighted in " + location.GetLocationName() + ".";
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
