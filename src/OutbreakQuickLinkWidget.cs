/*
 * Quick link that shows its children only while some location is outbreaking. Each click steps to
 * the next outbreaking location, posts a ticker line about it, spins the globe there and opens its
 * status widget.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;

internal class OutbreakQuickLinkWidget : MonoBehaviour
{
	private LocationStatusWidget m_locationStatusWidget;
	private OutbreakDataController m_outbreakController;
	
	private int m_currentIndex;
	private bool m_active;

	/// <summary>
	/// Caches the singletons that Update and OnClick use; both dereference them, so this must run
	/// first.
	/// </summary>
	private void OnTransitionInStarted()
	{
		m_locationStatusWidget = LocationStatusWidget.Instance();
		m_outbreakController = OutbreakDataController.Instance();
		Hide();
	}
	
	void Update()
	{

		bool outbreaks = m_outbreakController.GetNumOutbreakingLocations() > 0;
		// Children are switched only when the outbreak state changes, not every frame.
		if (outbreaks != m_active)
		{
			if (!outbreaks)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
	}
	
	void Hide()
	{
		m_active = false;
		GameObjectUtils.SetChildrenActive(transform, false);
	}
	
	void Show()
	{
		m_active = true;
		GameObjectUtils.SetChildrenActive(transform, true);
	}
	
	public void OnClick()
	{
		int myNumMessages = m_outbreakController.GetNumOutbreakingLocations();
		if (myNumMessages == 0)
		{
			return;
		}
		
		// The index moves on before use and wraps: with 3 locations, clicks visit 1, 2, 0.
		m_currentIndex++;
		if (m_currentIndex >= myNumMessages)
		{
			m_currentIndex = 0;
		}
		
		GlobeLocationData location = m_outbreakController.GetOutbreakingLocation(m_currentIndex);
		
		if (BuildSettings.UseLocalisedStrings())
		{
			BattleLogWidget.Instance().ShowTickerText(System.String.Format(Localization.Get("TEXT_Virus_Sighted"), location.GetLocationName()), location);
		}
		else
		{
			BattleLogWidget.Instance().ShowTickerText("Virus sighted in " + location.GetLocationName() + ".", location);
		}
		
		GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
		
		m_locationStatusWidget.Init(location);
	}
}
