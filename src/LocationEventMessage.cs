/*
 * Serializable record of a location event type and location ID that, when shown, puts a battle-log
 * prompt on screen whose button moves the globe camera to the location. Each Show path looks up
 * the location data again and re-checks its condition, so nothing is shown if that state no longer
 * holds. Text comes from Localization or from fixed English strings, depending on BuildSettings.
 */
using System;
using UnityEngine;

[Serializable]
public class LocationEventMessage
{
	public enum eEventType 
	{
		OUTBREAK_WARNING = 0,
		SIDE_MISSION,
		PROTECTION_MISSION,
		HELICOPTER_ARRIVED,
		INVALID,
	}

	/// <summary>
	/// INVALID and -1 are what the parameterless constructor leaves, and Show does nothing for
	/// INVALID.
	/// </summary>
	private LocationEventMessage.eEventType m_type = LocationEventMessage.eEventType.INVALID;
	private int m_locationID = -1;

	public LocationEventMessage(LocationEventMessage.eEventType type, GlobeLocationData location) 
	{
		m_type = type;
		m_locationID = location.GetID();
	}

	public LocationEventMessage() 
	{ 
	}

	/// <summary>
	/// Any type not listed here shows nothing.
	/// </summary>
	public void Show() 
	{
		if (m_type == LocationEventMessage.eEventType.OUTBREAK_WARNING) 
		{
			ShowOutbreakWarning();
		}
		else if (m_type == LocationEventMessage.eEventType.SIDE_MISSION) 
		{
			ShowSideMission();
		}
		else if (m_type == LocationEventMessage.eEventType.PROTECTION_MISSION) 
		{
			ShowProtectionMission();
		}
		else if (m_type == LocationEventMessage.eEventType.HELICOPTER_ARRIVED) 
		{
			ShowHelicopterArrived();
		}
	}

	private void ShowOutbreakWarning()
	{
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_locationID);
		// Shown only while the outbreak is still waiting.
		if (data.IsOutbreakWaiting())
		{
			if (BuildSettings.UseLocalisedStrings())
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.Get("TEXT_Potential_Outbreak"),data.GetLocationName()), Localization.Get("TEXT_Action_View"), new ContinueCallback(GotoLocation), true, 20.0f);
			}
			else
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto("Sir, our sources have alerted us to a potential Outbreak in " + data.GetLocationName() + ".", "View", new ContinueCallback(GotoLocation), true, 20.0f);
			}
		}
	}

	private string GetMissionTimeString(float seconds)
	{
		float minutes = MathUtils.SecondsToMinutes(seconds);
		// Rounds up to the next multiple of 5 minutes: 11 minutes becomes 15, and exactly 15 stays
		// 15.
		minutes = Mathf.Ceil(minutes / 5) * 5;

		seconds = MathUtils.MinutesToSeconds(minutes);
		return NGUIUtils.GetNiceTimeHoursMinutes(seconds);
	}

	private void ShowSideMission()
	{
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_locationID);
		
		// Skipped if the location is no longer a side mission location.
		if (data.IsSideMissionLocation())
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.Get("TEXT_Contract_In_Location"), data.GetLocationName()), Localization.Get("TEXT_Action_View_Brief"), new ContinueCallback(GotoLocation), true, 20.0f);
			}
			else
			{
				BattleLogWidget.Instance().ShowSmallCharacterGoto("There's a contract available in " + data.GetLocationName() + ".", "View Brief", new ContinueCallback(GotoLocation), true, 20.0f);
			}
		}
	}

	private void ShowProtectionMission()
	{
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_locationID);
		
		if (data.IsProtectionMission())
		{
			string message;
			
			// Infected locations are told to clear the infection first; uninfected ones to keep it
			// out for the same length of time.
			if (data.IsInfected())
			{	
				if (BuildSettings.UseLocalisedStrings())
				{
				message = string.Format(Localization.Get("TEXT_Designated_Strategy_Infected"),data.GetLocationName(),GetMissionTimeString(data.GetProtectionMissionTime()));
				}
				else
				{
				message = data.GetLocationName() + " has been designated as a strategic location.\nWe need to exterminate the infection and then keep it clean for " + GetMissionTimeString(data.GetProtectionMissionTime()) + " hours to receive the rewards.";
				}
			}
			else
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					message = string.Format(Localization.Get("TEXT_Designated_Strategy_Uninfected"),data.GetLocationName(),GetMissionTimeString(data.GetProtectionMissionTime()));
				}
				else
				{
					message = data.GetLocationName() + " has been designated as a strategic location.\nWe need to stop the infection from reaching the city for " + GetMissionTimeString(data.GetProtectionMissionTime()) + " hours.";
				}
			}
			
			if (BuildSettings.UseLocalisedStrings())
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto(message, Localization.Get("TEXT_Action_View_Details"), new ContinueCallback(GotoLocation), true, 20.0f);
			}
			else
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto(message, "View Details", new ContinueCallback(GotoLocation), true, 20.0f);
			}
		}
	}

	private void ShowHelicopterArrived()
	{
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_locationID);
		
		// -1 means no helicopter is assigned to the location, so there is no squad to name.
		if (data.GetHelicopterID() != -1)
		{
			HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(data.GetHelicopterID());
			if (BuildSettings.UseLocalisedStrings())
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.Get("TEXT_Squad_Arrived_At_Location"), helicopter.GetSquadName(), data.GetLocationName()), Localization.Get("TEXT_Action_View"), new ContinueCallback(GotoLocation), true, 10.0f);
			}
			else
			{
			BattleLogWidget.Instance().ShowSmallCharacterGoto(helicopter.GetSquadName() + " have arrived at " + data.GetLocationName() + ".", "View", new ContinueCallback(GotoLocation), true, 10.0f);
			}
		}
	}

	private void GotoLocation()
	{
		// Looks up the location again when the button is pressed, so it uses the current
		// coordinates.
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_locationID);
		GlobeController.Instance().SetTarget(data.GetCoords(), 0.8f, 0.1f);
	}
}
