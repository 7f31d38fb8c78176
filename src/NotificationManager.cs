/*
 * Schedules local Android notifications for time-bar refills, XP boosts about to expire and
 * research results. Gameplay code records absolute target times through the public setters. The
 * schedule is built only when the app pauses or quits, and only if the player has notifications
 * enabled. Awake and resume cancel all pending ones. Each rebuild cancels IDs 0 to 19 and restarts
 * the counter, then hands out IDs from 1, turning each stored time into a delay relative to a
 * single "now".
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour 
{
	/// <summary>
	/// Upper bound of the IDs cancelled by ResetNotifications; the IDs handed out by GetNextID
	/// begin at 1.
	/// </summary>
	const int MAX_NOTIFICATIONS	= 20;

	//-----------------------------------------------------------------------
	private class BoostNotification
	{
		public PlayerData15.eBoostType boostType;
		/// <summary>
		/// Absolute time in seconds, already moved one hour before the boost's actual expiry by
		/// SetBoostExpireTime.
		/// </summary>
		public double expiryWarningTime;
	}

	//-----------------------------------------------------------------------
	private double m_barCompletelyFullTime		= 0;
	/// <summary>
	/// Both bar times are absolute seconds. A value of zero, or any time already past at refresh,
	/// schedules nothing for that bar.
	/// </summary>
	private double m_barSegmentRefilled			= 0;
	/// <summary>
	/// Last ID handed out; ResetNotifications puts it back to 0.
	/// </summary>
	private int m_nextNotificationID			= 0;
	
	/// <summary>
	/// Entries are removed once their warning time has passed; the rest are rescheduled on each
	/// pause.
	/// </summary>
	private List<BoostNotification> m_boostNotifications = new List<BoostNotification>();

	/////////////////////////////////////////////////////////////////////////
	// Public interface

	//---------------------------------------------------------------------------------
	static private NotificationManager g_instance = null;

	//---------------------------------------------------------------------------------
	private void Awake()
	{
		// The most recent Awake wins, so Instance returns the last manager created.
		g_instance					= this;

		// The app is in the foreground now, so any notifications left from an earlier pause are
		// cancelled.
		ResetNotifications();
	}

	//-----------------------------------------------------------------------
	private void OnApplicationQuit()
	{
		RefreshNotifications();
	}

	//-----------------------------------------------------------------------
	void OnApplicationPause(bool pause)
	{
		// Notifications are only scheduled on the way to the background. On resume they are
		// cancelled so none fires while the player is in the game.
		if (pause)
		{
			RefreshNotifications();
		}
		else
		{
			ResetNotifications();
		}
	}

	//-----------------------------------------------------------------------
	public void SetBarCompletelyFullTime( double delayInSeconds )
	{
		// Stores an absolute time. With now at 1000 and a delay of 300, the value is 1300, and a
		// pause at 1100 schedules the notification 200 seconds ahead.
		m_barCompletelyFullTime		= CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;	
	}

	//-----------------------------------------------------------------------
	public void SetBarSegmentRefillTime( double delayInSeconds )
	{
		m_barSegmentRefilled		= CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;	
	}

	//-----------------------------------------------------------------------
	public void SetBoostExpireTime( PlayerData15.eBoostType type, double delayInSeconds )
	{
		// The stored time is one hour before expiry. A boost ending in 5400 seconds gets a warning
		// at now + 1800. With a delay under 3600 the time is already past, and the entry is
		// dropped at the next refresh.
		double warningOffset		= MathUtils.HoursToSeconds( 1.0f );	// Provide a 1 hour warning for these alerts.
		
		BoostNotification entry		= new BoostNotification();
		entry.boostType				= type;
		entry.expiryWarningTime		= CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds - warningOffset;	
		
		// Each call adds a new entry, even for a boost type already in the list.
		m_boostNotifications.Add( entry );
	}

	/////////////////////////////////////////////////////////////////////////
	// Private interface

	//-----------------------------------------------------------------------
	private void RefreshNotifications()
	{
		// Respect the users preferences.
		if ( !ProfileManager.Instance().GetNotificationsEnabled() )
		{
			// Returning here also skips the reset below, so nothing is cancelled or scheduled on
			// this pass.
			return;
		}

		// build notifications from other systems	
		if ( TimeData.Instance() != null )
		{
			TimeData.Instance().SetupNotifications();
		}

		// Captured once so that every delay below is measured from the same instant.
		double now					= CurrentTime.GetCurrentTimeInSeconds();

		// Cancelling before scheduling lets the IDs restart from 1 without leaving the old
		// notifications pending.
		ResetNotifications();

		bool useLoc			= BuildSettings.UseLocalisedStrings();

		//------------------------------------------------
		// Time bar	

		if ( m_barSegmentRefilled > now )
		{
			// The int cast truncates the delay to whole seconds, for example 299.8 becomes 299.
			NotificationsAndroid.SetupNotification( GetNextID(),
													useLoc ? Localization.Get( "TEXT_Time_Bar_Refilled" ) : "Time bar refilled",
													"Global Outbreak",
													useLoc ? Localization.Get( "TEXT_Segment_Refilled" ) : "A segment on your time bar has now been refilled",
													( int )( m_barSegmentRefilled - now ) );
		}

		if ( m_barCompletelyFullTime > now )
		{
			NotificationsAndroid.SetupNotification( GetNextID(),
													useLoc ? Localization.Get( "TEXT_Time_Bar_Refilled" ) : "Time bar refilled",
													"Global Outbreak",
													useLoc ? Localization.Get( "TEXT_All_Segments_Refilled" ) : "Your time bar has now been completely refilled",
													( int )( m_barCompletelyFullTime - now ) );
		}

		//------------------------------------------------
		// Boosts	

		m_boostNotifications.RemoveAll( e => e.expiryWarningTime <= now );

		// Past warnings were removed just above, so every remaining delay is positive. Only XP
		// boosts produce a notification; other types stay in the list without one.
		foreach ( BoostNotification entry in m_boostNotifications )
		{
			if ( entry.boostType == PlayerData15.eBoostType.XP )
			{
				NotificationsAndroid.SetupNotification( GetNextID(),
														useLoc ? Localization.Get( "TEXT_Boost_Expiring" ) : "Boost addon expiring",
														"Global Outbreak",
														useLoc ? Localization.Get( "TEXT_XP_Boost_Expiring" ) : "Your XP boost is about to expire",
														( int )( entry.expiryWarningTime - now ) );
			}
		}

		//------------------------------------------------
		// Newly researched items and weapons

		if ( EquipmentDatabase.Instance() != null )
		{
			bool bFoundItem				= false;
			int numResearchables	= EquipmentDatabase.Instance().GetNumActiveResearchables();
			for ( int i = 0; i < numResearchables; ++i )
			{
				Researchable researchableItem = EquipmentDatabase.Instance().GetResearchable(i);
				if (researchableItem != null)
				{
					// Equipment gets one notification each, at its own remaining time. Every other
					// researchable only sets the flag, so any number of them share the single
					// notification below.
					if ( researchableItem.IsItemEquipment() )
					{
						NotificationsAndroid.SetupNotification( GetNextID(),
																useLoc ? Localization.Get( "TEXT_New_Weapon_Unlocked" ) : "New weapon unlocked",
																"Global Outbreak",
																useLoc ? Localization.Get( "TEXT_New_Weapon_Unlocked_Long" ) : "A new weapon has been unlocked",
																Mathf.FloorToInt(researchableItem.GetRemainingTime()) );
					}
					else
					{
						bFoundItem				= true;
					}
				}
			}

			// A single notification covers all non-equipment items, fired 86400 seconds after the
			// pause.
			if ( bFoundItem )
			{
				// ResearchItem currently has no timer associated with it.
				NotificationsAndroid.SetupNotification( GetNextID(),
														useLoc ? Localization.Get( "TEXT_New_Item_Researched" ) : "New item researched",
														"Global Outbreak",
														useLoc ? Localization.Get( "TEXT_New_Item_Researched_Long" ) : "A new item has been researched",
														Mathf.FloorToInt( MathUtils.HoursToSeconds( 24 ) ) );
			}
		}
	}

	//-----------------------------------------------------------------------
	private void ResetNotifications()
	{
		// Cancel prev notifications
		for ( int i = 0; i < MAX_NOTIFICATIONS; ++i )
		{
			// Cancels every ID that a rebuild can hand out from 1 to 19, plus 0.
			NotificationsAndroid.CancelNotification( i );
		}

		m_nextNotificationID		= 0;
	}

	//-----------------------------------------------------------------------
	private int GetNextID()
	{
		// Incrementing before returning makes the first ID after a reset 1, never 0.
		m_nextNotificationID++;
		return m_nextNotificationID;
	}

	//---------------------------------------------------------------------------------
	static public NotificationManager Instance()
	{
		// Returns null until some manager's Awake has run.
		return g_instance;
	}
}
