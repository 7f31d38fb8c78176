/*
 * Chooses how tutorial hints are shown and logs tutorial steps to analytics. Start turns on the
 * help pop-up for players who have played fewer than three missions, and UseTheBoss can force it
 * on. Otherwise ShowHint sends text to the hint bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hints : MonoBehaviour {
	bool m_useTheBoss = false;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start()
	{
		int numGames = InGameProgressionData.Instance().GetNumMissionsPlayed();
		
		// For example, 2 missions played gives true and 3 gives false.
		m_useTheBoss = numGames < 3;
	}
	
	void OnEnable()
	{
		if( CurrentMissionSetup.Instance().GetMode() != eMode.TUTORIAL )
		{
			StartCoroutine( StartTutorialMovies() );
		}
	}
	
	IEnumerator StartTutorialMovies()
	{
		yield break;
	}
	
	public void UseTheBoss()
	{
		m_useTheBoss = true;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void ShowHint( string message )
	{
		if( m_useTheBoss )
		{
			HudHelpPopUp.Instance().ShowMessage( message, m_useTheBoss );
		}
		else
		{
			// When HintBar has no instance, the hint is dropped.
			if( HintBar.Instance() != null )
			{
				HintBar.Instance().ShowHelp( message, 5.0f );
			}
		}
	}
	
	IEnumerator UpdateMeleeTutorial()
	{
		yield break;
	}

	IEnumerator UpdateGrenadesTutorial()
	{
		yield break;
	}

	void LogTutorial( string action )
	{
		// Adds two entries to the tracker's parameter dictionary. Dictionary.Add throws if that
		// dictionary already holds either key.
		Dictionary<string, string> paramsAndValues = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsAndValues.Add( "TutorialEvent", action );
		paramsAndValues.Add( "TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString() );
		AnalyticsTracker.Instance().LogEvent( "TutorialSteps", paramsAndValues );
	}
}
