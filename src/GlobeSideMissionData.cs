/*
 * A side mission spec that, once started, is tied to a location and counts down an expiry time;
 * unlock missions never expire. When the time runs out, the location's side mission is cancelled
 * unless a helicopter is on its way. Only the location, the remaining time and the rewards are
 * saved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobeSideMissionData : MonoBehaviour 
{	
	[Serializable]
	public enum ePrimaryRewardType
	{
		RESEARCH,
		CREDITS,
		UNLOCK
	}
	
	private int m_specIndex = -1;
	
	private int m_locationID = -1;
	
	//	how long until the mission expires.  Or -1 if not active
	private float m_remainingTime = -1.0f;
	
	public eMode m_mode;
	public eLocale m_locale;
	public ePrimaryRewardType m_primaryReward;				//	main reward, hints at which mode this happens in.  May be modified by player abilities.
	public eTimeOfDay m_timeOfDay = eTimeOfDay.DAY;			//	as the game will be locked to this time of day
	public float m_expireHours = 0.5f;
	
	//	All the possible rewards
	public MissionRewards	m_rewards = new MissionRewards();

	//	Simple text description
	public string m_description = string.Empty;
	public string	m_descriptionLocalizeTextID = string.Empty;
	
	public void Init( int specIndex )
	{
		m_specIndex = specIndex;
	}
	
	public void MissionStarted( int locationID, int credits, int researchPoints, List<MissionRewards.InventoryUnlock> inventoryUnlocks )
	{
		m_locationID = locationID;
		m_remainingTime = MathUtils.HoursToSeconds( m_expireHours );
		m_rewards.SetRewards( credits, researchPoints, inventoryUnlocks );
	}
	
	public void MissionFinished()
	{
		m_locationID = -1;
		m_remainingTime = -1.0f;
	}
	
	public void ResetCampaign()
	{
		m_locationID = -1;
		m_remainingTime = -1.0f;
	}
	
	public bool IsUnlockMission()
	{
		return m_rewards.IsUnlockMission();
	}
	
	public bool IsMissionActive()
	{
		// A location id other than -1 marks the mission as active.
		return m_locationID != -1;
	}
	
	public float GetRemainingTime()
	{
		return m_remainingTime;
	}
	
	public int GetSpecIndex()
	{
		return m_specIndex;
	}
	
	public int GetLocationID()
	{
		return m_locationID;
	}	
	
	public bool CanNeverExpire()
	{
		return IsUnlockMission();
	}
	
	public void ApplyTimeLapse( float dt )
	{
		if( CanNeverExpire() )
			return;
		
		m_remainingTime -= dt;
		// While a helicopter is on route, the time stays below zero and the check repeats on each
		// later step until it can cancel.
		if( m_remainingTime < 0.0f )
		{
			// Looks the location up by the stored id, so the mission must still be active here.
			GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_locationID );
			if( !location.IsHelicopterOnRoute() )
			{
				location.CancelSideMission();
			}
		}
	}
	
	public void Serialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_locationID", ref m_locationID );
		profile.Serialise( "m_remainingTime", ref m_remainingTime );
		
		m_rewards.Serialise( profile );
	}		
	
	public string GetDescription()
	{
		// The localized text is used only when an id is set and Localization is loaded; otherwise
		// the plain description is returned.
		if( !string.IsNullOrEmpty( m_descriptionLocalizeTextID ) && Localization.instance != null )
		{
			return Localization.Get( m_descriptionLocalizeTextID );
		}
		
		return m_description;
	}
}
