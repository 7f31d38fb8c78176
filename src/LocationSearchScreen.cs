/*
 * Runs a two-step location picker: first a leaderboard location, then a campaign location, each
 * taken from GPS or, when GPS fails or the user declines, replaced by a fallback. Each SetState
 * method records the new eState, rewrites the labels, shows the buttons for that state and stops
 * running coroutines; the two searching states then start UpdateSearching, which polls
 * GPSController and moves to the real or fallback state. Click handlers use m_state to choose the
 * next state, and Continue from a campaign state leaves for the stage select screen. UI strings
 * come from Localization when BuildSettings enables localised strings, otherwise from English
 * literals.
 */
using UnityEngine;
using System.Collections;

class LocationSearchScreen : MonoBehaviour
{
	/// <summary>
	/// One fallback campaign location; each text ID field, when set and localised strings are on,
	/// replaces the matching plain name.
	/// </summary>
	[System.Serializable]
	public class GlobeStartLocation
	{
		public float 			m_lat			= 50.824f; 		// Brighton at GMT then.
		public float 			m_long 			= -0.137f;
		public string			m_locationName 	= "Brighton";
		public string			m_locationNameTextID = string.Empty;
		public string			m_funName		= "PrineTia Office";
		public string			m_funNameTextID = string.Empty;
	}
	
	/// <summary>
	/// Needs at least one entry, since SetStateCampaignFake indexes it with a random index from 0
	/// to Length - 1.
	/// </summary>
	public GlobeStartLocation[]		m_fallbackLocations	= new GlobeStartLocation[1];

	/// <summary>
	/// Index of the fallback chosen by the last SetStateCampaignFake.
	/// </summary>
	private int					m_fakeLocationIndex = 0;
	private UILabel 			m_stateTextLabel 	= null;
	private UILabel 			m_messageLabel 		= null;
	private UILabelTicker		m_currentLocationLabel 	= null;
	
	private GameObject			m_cancelButton 			= null;
	private GameObject 			m_continueButton 		= null;
	private GameObject 			m_cautionContinueButton = null;
	private GameObject 			m_refreshButton 		= null;
	private GameObject 			m_randomButton 			= null;
	private GameObject 			m_spinner 				= null;


	void Awake()
	{
		m_stateTextLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "StateTextLabel", true);
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel", true);
		m_currentLocationLabel = GameObjectUtils.GetChildComponent<UILabelTicker>(transform, "CurrentLocationLabel", true);		
				
		m_cancelButton = GameObjectUtils.FindChildGameObject(transform, "CancelButton");
		m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
		m_cautionContinueButton = GameObjectUtils.FindChildGameObject(transform, "CautionContinueButton");
		m_refreshButton = GameObjectUtils.FindChildGameObject(transform, "RefreshButton");
		m_randomButton = GameObjectUtils.FindChildGameObject(transform, "RandomButton");
		m_spinner = GameObjectUtils.FindChildGameObject(transform, "Spinner");
	}
	
	
	
	/// <summary>
	/// Begins with the leaderboard step; if GPS has already succeeded, no search is run.
	/// </summary>
	void OnTransitionToScreenStarted()
	{
		GlobeController.Instance().AutoSpin();
		
		if (GPSController.Instance().GetSuccessful())
		{
			SetStateLeaderboardReal();
		}
		else
		{
			SetStateLeaderboardSearching();
		}		
	}


	void SetStateLeaderboardReal()
	{
		// GetLonLat's x is the longitude and y the latitude: x goes where SetStateCampaignFake
		// passes m_long. GetLocality receives them in the order y, x.
		string locale = LocaleAndroid.GetLocality(GPSController.Instance().GetLonLat().y, GPSController.Instance().GetLonLat().x);
		PlayerLocationData.Instance().SetLeaderboardLocation(GPSController.Instance().GetLonLat().x, GPSController.Instance().GetLonLat().y, locale);
		if (BuildSettings.UseLocalisedStrings())
		{
			m_stateTextLabel.text = Localization.Get("TEXT_Leaderboard_Location");
		}
		else
		{
			m_stateTextLabel.text = "LEADERBOARD LOCATION";
		}

		m_state = eState.LEADERBOARD_LOCATION_REAL;		
		if (BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = string.Format(Localization.Get("TEXT_Scores_Posted_In"), locale);
		}
		else
		{
			m_messageLabel.text = "Your scores will be posted in " + locale;
		}

		// The ticker reveals result text at 60 characters per second, against 20 while searching.
		m_currentLocationLabel.m_charsPerSecond = 60;
		m_currentLocationLabel.SetText(locale);
		
		GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
		GameObjectUtils.SetActiveRecursively(m_continueButton, true);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
		GameObjectUtils.SetActiveRecursively(m_randomButton, false);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		// Ends any UpdateSearching loop still running, including the one that may have called this
		// method.
		StopAllCoroutines();
	}
	
	
	void SetStateLeaderboardFake()
	{
		// Marks the stored leaderboard location invalid; this state shows the caution Continue
		// button instead of the normal one.
		PlayerLocationData.Instance().SetLeaderboardLocationInvalid();
		
		if (BuildSettings.UseLocalisedStrings())
		{
			m_stateTextLabel.text = Localization.Get("TEXT_Leaderboard_Location");
		}
		else
		{
			m_stateTextLabel.text = "LEADERBOARD LOCATION";
		}

		m_state = eState.LEADERBOARD_LOCATION_FAKE;		
		if (BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = Localization.Get("TEXT_Scores_No_GPS");
		}
		else
		{
			m_messageLabel.text = "We failed to find your GPS location. If you turn on GPS, we can tailor your experience to your location and allow you to set scores on the Leaderboards.";
		}
		
		m_currentLocationLabel.m_charsPerSecond = 60;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_currentLocationLabel.SetText(Localization.Get("TEXT_Location_Not_Found"));
		}
		else
		{
			m_currentLocationLabel.SetText("NO LOCATION FOUND");		
		}
		
		GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
		GameObjectUtils.SetActiveRecursively(m_continueButton, false);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, true);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
		GameObjectUtils.SetActiveRecursively(m_randomButton, false);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		StopAllCoroutines();
	}
	
	
	void SetStateLeaderboardSearching()
	{
		// The stored leaderboard location stays invalid until a search succeeds; the title label
		// is left as it was.
		PlayerLocationData.Instance().SetLeaderboardLocationInvalid();

		m_state = eState.LEADERBOARD_SEARCHING;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = Localization.Get("TEXT_Scores_Searching_GPS");
		}
		else
		{
			m_messageLabel.text = "We are using your GPS to find you a Leaderboard location to compete in.";		
		}
		m_currentLocationLabel.m_charsPerSecond = 20;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_currentLocationLabel.SetText(Localization.Get("TEXT_Location_Searching"));
		}
		else
		{
			m_currentLocationLabel.SetText("Searching...");
		}
		
		GameObjectUtils.SetActiveRecursively(m_cancelButton, true);
		GameObjectUtils.SetActiveRecursively(m_continueButton, false);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, false);
		GameObjectUtils.SetActiveRecursively(m_randomButton, false);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		// Stopping first ensures only one UpdateSearching loop runs.
		StopAllCoroutines();

		StartCoroutine(UpdateSearching());
	}
	
	

	void SetStateCampaignReal()
	{
		string locale = LocaleAndroid.GetLocality(GPSController.Instance().GetLonLat().y, GPSController.Instance().GetLonLat().x);
		PlayerLocationData.Instance().SetCampaignLocation(GPSController.Instance().GetLonLat().x, GPSController.Instance().GetLonLat().y, locale);
		if (BuildSettings.UseLocalisedStrings())
		{
			m_stateTextLabel.text = Localization.Get("TEXT_Campaign_Location");
		}
		else
		{
			m_stateTextLabel.text = "CAMPAIGN LOCATION";
		}
		m_state = eState.CAMPAIGN_LOCATION_REAL;		
		if (BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = string.Format(Localization.Get("TEXT_Experience_Around"), locale);
		}
		else
		{
			m_messageLabel.text = "Your experience will be tailored around " + locale;
		}

		m_currentLocationLabel.m_charsPerSecond = 60;
		m_currentLocationLabel.SetText(locale);
		
		GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
		GameObjectUtils.SetActiveRecursively(m_continueButton, true);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
		// Unlike the leaderboard step, campaign states also show the Random button, which picks a
		// fallback location.
		GameObjectUtils.SetActiveRecursively(m_randomButton, true);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		StopAllCoroutines();
	}


	void SetStateCampaignFake(bool userCancelled)
	{
		// UnityEngine.Random.Range with ints excludes the upper bound, so every entry can be
		// chosen; repeated calls may pick the same entry.
		m_fakeLocationIndex = UnityEngine.Random.Range(0, m_fallbackLocations.Length);
		string locale = m_fallbackLocations[m_fakeLocationIndex].m_locationName;
		if (BuildSettings.UseLocalisedStrings() && string.IsNullOrEmpty(m_fallbackLocations[m_fakeLocationIndex].m_locationNameTextID) == false)
		{
			locale = Localization.Get(m_fallbackLocations[m_fakeLocationIndex].m_locationNameTextID);
		}
		// The fallback is stored as a campaign location just like a GPS result, longitude first.
		PlayerLocationData.Instance().SetCampaignLocation(m_fallbackLocations[m_fakeLocationIndex].m_long, m_fallbackLocations[m_fakeLocationIndex].m_lat, locale);
		if (BuildSettings.UseLocalisedStrings())
		{
			m_stateTextLabel.text = Localization.Get("TEXT_Campaign_Location");
		}
		else
		{
			m_stateTextLabel.text = "CAMPAIGN LOCATION";
		}
		m_state = eState.CAMPAIGN_LOCATION_FAKE;
		// A user choice through Cancel or Random shows the chosen name; a GPS failure shows the
		// no-GPS message instead.
		if (userCancelled)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_messageLabel.text = string.Format(Localization.Get("TEXT_Experience_Around"), locale);
			}
			else
			{
				m_messageLabel.text = "Your experience will be tailored around " + locale;
			}
		}
		else
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_messageLabel.text = Localization.Get("TEXT_Experience_No_GPS");
			}
			else
			{
				m_messageLabel.text = "We failed to find your GPS location. If you turn on GPS, we can tailor your experience to your location.";		
			}
		}
		m_currentLocationLabel.m_charsPerSecond = 60;
		// The ticker shows the display name rather than the location name.
		if (BuildSettings.UseLocalisedStrings() && string.IsNullOrEmpty(m_fallbackLocations[m_fakeLocationIndex].m_funNameTextID) == false)
		{
			m_currentLocationLabel.SetText(Localization.Get(m_fallbackLocations[m_fakeLocationIndex].m_funNameTextID));
		}
		else
		{
			m_currentLocationLabel.SetText(m_fallbackLocations[m_fakeLocationIndex].m_funName);
		}
		
		GameObjectUtils.SetActiveRecursively(m_cancelButton, false);
		GameObjectUtils.SetActiveRecursively(m_continueButton, true);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, true);
		GameObjectUtils.SetActiveRecursively(m_randomButton, true);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		StopAllCoroutines();
	}


	void SetStateCampaignSearching() 
	{
		// The title stays as set by the campaign state that led here, and the stored campaign
		// location is not cleared while searching.
		m_state = eState.CAMPAIGN_SEARCHING;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = Localization.Get("TEXT_Experience_Searching_GPS");
		}
		else
		{
			m_messageLabel.text = "We are using your GPS to find your location to tailor your experience around.";
		}
		m_currentLocationLabel.m_charsPerSecond = 20;
		if (BuildSettings.UseLocalisedStrings())
		{
			m_currentLocationLabel.SetText(Localization.Get("TEXT_Location_Searching"));
		}
		else
		{
			m_currentLocationLabel.SetText("Searching...");
		}
				
		GameObjectUtils.SetActiveRecursively(m_cancelButton, true);
		GameObjectUtils.SetActiveRecursively(m_continueButton, false);
		GameObjectUtils.SetActiveRecursively(m_cautionContinueButton, false);
		GameObjectUtils.SetActiveRecursively(m_refreshButton, false);
		GameObjectUtils.SetActiveRecursively(m_randomButton, false);
		GameObjectUtils.SetActiveRecursively(m_spinner, false);

		StopAllCoroutines();

		StartCoroutine(UpdateSearching());
	}


	IEnumerator UpdateSearching()
	{
		GameObjectUtils.SetActiveRecursively(m_spinner, true);
		// Time at which the searching text is restarted, every 7 seconds once the ticker has shown
		// it all.
		float refreshTextTime = Time.time + 7;

		while (GPSController.Instance().GetStatus() == GPSController.eStatus.INITIALISING)
		{
			// Cycle the dots
			if (m_currentLocationLabel.AllTextDisplayed() && Time.time > refreshTextTime)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					m_currentLocationLabel.SetText(Localization.Get("TEXT_Location_Searching"));
				}
				else
				{
					m_currentLocationLabel.SetText("Searching...");
				}
				refreshTextTime = Time.time + 7;
			}
			
			// Waits one frame between polls.
			yield return 0;			
		}

		// Success or failure?
		if (m_state == eState.LEADERBOARD_SEARCHING)
		{
			// Reached once the status is no longer INITIALISING; m_state still says which step was
			// searching.
			if (GPSController.Instance().GetSuccessful())
			{
				SetStateLeaderboardReal();
				yield break;
			}
			if (GPSController.Instance().GetStatus() == GPSController.eStatus.FAILED)
			{
				SetStateLeaderboardFake();
				yield break;
			}
		}
		// If neither success nor FAILED is reported, the method ends and the screen stays in its
		// searching state with Cancel shown.
		if (m_state == eState.CAMPAIGN_SEARCHING)
		{
			if (GPSController.Instance().GetSuccessful())
			{
				SetStateCampaignReal();
				yield break;
			}
			if (GPSController.Instance().GetStatus() == GPSController.eStatus.FAILED)
			{
				SetStateCampaignFake(false);
				yield break;
			}
		}
	}
	
	
	void OnRefreshClicked()
	{
		// Refresh restarts the search for whichever step is shown; in searching, INVALID or DONE
		// states it does nothing.
		if (m_state == eState.LEADERBOARD_LOCATION_REAL || 
			m_state == eState.LEADERBOARD_LOCATION_FAKE)
		{
			SetStateLeaderboardSearching();
		}
		else if (m_state == eState.CAMPAIGN_LOCATION_FAKE || 
				m_state == eState.CAMPAIGN_LOCATION_REAL)
		{
			SetStateCampaignSearching();
		}
	}
		
	
	void OnCancelClicked()
	{
		// Cancelling the leaderboard search leaves that location invalid; cancelling the campaign
		// search picks a fallback with the user-choice message.
		if (m_state == eState.LEADERBOARD_SEARCHING)
		{
			SetStateLeaderboardFake();
		}
		else if (m_state == eState.CAMPAIGN_SEARCHING)
		{
			SetStateCampaignFake(true);
		}
	}


	void OnContinueClicked()
	{
		// From the leaderboard step, Continue moves to the campaign step and reuses the GPS
		// outcome: a real leaderboard location leads to a real campaign location without a new
		// search.
		if (m_state == eState.LEADERBOARD_LOCATION_REAL)
		{
			SetStateCampaignReal();
		}
		else if (m_state == eState.LEADERBOARD_LOCATION_FAKE)
		{
			SetStateCampaignFake(false);
		}
		else
		{
			// Success
			FrontEndStateController.Instance().TransitionToNewScreen("StageSelectScreen");
		
			if (m_state == eState.DONE)
			{
				return;
			}			

			m_state = eState.DONE;
		}
	}

	void OnRandomClicked()
	{
		// The Random button is shown only in campaign result states; passing true makes the
		// message name the chosen location.
		SetStateCampaignFake(true);
	}



	/// <summary>
	/// INVALID until OnTransitionToScreenStarted picks the first state; LEADERBOARD states come
	/// before CAMPAIGN states, and DONE records that Continue has left the screen.
	/// </summary>
	private enum eState
	{
		INVALID,

		LEADERBOARD_LOCATION_REAL,
		LEADERBOARD_LOCATION_FAKE,
		LEADERBOARD_SEARCHING,
		
		CAMPAIGN_LOCATION_REAL,
		CAMPAIGN_LOCATION_FAKE,		
		CAMPAIGN_SEARCHING,
		
		DONE
	}
	private eState 				m_state = eState.INVALID;
}
