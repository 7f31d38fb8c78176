/*
 * A results-screen panel that works out the credits and research points a mission earned, shows
 * them as bonuses, and counts the player's totals up to the new values before awarding them.
 * OnEnable computes the bonuses and targets and sets m_initialised. StartResults, given a
 * PlayMaker FSM, runs a coroutine that animates both tickers, waits for both, adds the bonuses to
 * PlayerData15 and then sends m_finishedEvent. Sample values replace real data when mission setup,
 * results or rewards are missing.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class ResultsWidget_PlayerResources : MonoBehaviour 
{
	private UILabel m_bonusCreditsLabel			= null;
	private UILabel m_bonusResearchLabel		= null;
	private UILabelNumberTicker m_creditsTicker	= null;
	private UILabelNumberTicker m_researchTicker	= null;
	private int m_bonusCredits				= 0;
	private int m_bonusResearch				= 0;
	/// <summary>
	/// The totals the tickers count up to: the balance at enable time plus the bonus.
	/// </summary>
	private int m_finalCredits				= 0;
	private int m_finalResearch				= 0;

	/// <summary>
	/// True from the end of OnEnable until OnDisable.
	/// </summary>
	private bool m_initialised				= false;
	public string m_finishedEvent				= "ON_TICKER_END";			///< Event send to playmaker FSM at end of results ticker.

	//-----------------------------------------------------------------------
	void Awake()
	{
		m_bonusCreditsLabel				= GameObjectUtils.GetChildComponent<UILabel>( transform, "CODE_BonusCredits", true );
		m_bonusResearchLabel			= GameObjectUtils.GetChildComponent<UILabel>( transform, "CODE_BonusResearchPoints", true );
		m_creditsTicker					= GameObjectUtils.GetChildComponent<UILabelNumberTicker>( transform, "CODE_Credits", true );
		m_researchTicker				= GameObjectUtils.GetChildComponent<UILabelNumberTicker>( transform, "CODE_ResearchPoints", true );
	}

	//-----------------------------------------------------------------------
	void OnEnable()
	{
		if ( CurrentMissionSetup.Instance() != null && CurrentMissionResults.Instance() != null 
			&& CurrentMissionResults.Instance().m_modeResults != null
			&& CurrentMissionSetup.Instance().m_rewards != null)
		{
			CurrentMissionResults results	= CurrentMissionResults.Instance();
			MissionRewards rewards			= CurrentMissionSetup.Instance().m_rewards;

			// Pickup rewards count only if the team extracted.
			m_bonusCredits					= 0;
			m_bonusResearch					= 0;
			if ( CurrentMissionResults.Instance().m_teamExtracted )
			{
				m_bonusCredits				= results.GetCreditsFromPickups();
				m_bonusResearch				= results.GetResearchPointsFromPickups();
			}

			if ( CurrentMissionResults.Instance().IsSuccess() )
			{
				// Mission rewards are scaled and floored. For example, 1000 credits at 0.75 adds
				// 750, and 3 research points at 0.75 adds floor(2.25) = 2, on top of any pickup
				// amounts.
				float rewardPercentage		= CurrentMissionResults.Instance().GetRewardPercentage();

				if ( rewards != null )
				{
					m_bonusCredits			+= Mathf.FloorToInt( rewards.GetCredits() * rewardPercentage );
					m_bonusResearch			+= Mathf.FloorToInt( rewards.GetResearchPoints() * rewardPercentage );
				}
			}

			// A credit bonus of zero or less shows as +0 instead of being formatted; research
			// always shows the raw number.
			m_bonusCreditsLabel.text			= "+" + ( m_bonusCredits > 0 ? NGUIUtils.GetNiceCredits( m_bonusCredits ) : "0" );
			m_bonusResearchLabel.text			= "+" + m_bonusResearch;
			// The tickers show the balance before the award, which is only added after the
			// count-up in DoResultsTicker.
			m_creditsTicker.Set( PlayerData15.Instance().GetNumCredits() );
			m_researchTicker.Set( PlayerData15.Instance().GetNumResearchPoints() );

			// With 5000 credits and a 750 bonus, the credits ticker will run from 5000 to 5750.
			m_finalCredits					= PlayerData15.Instance().GetNumCredits() + m_bonusCredits;
			m_finalResearch					= PlayerData15.Instance().GetNumResearchPoints() + m_bonusResearch;
		}
		else // Debugging from results screen directly
		{
			m_bonusCreditsLabel.text			= "+20000";
			m_bonusResearchLabel.text			= "+2";
			m_creditsTicker.Set( 0 );
			m_researchTicker.Set( 0 );

			m_finalCredits						= 40000;
			m_finalResearch						= 4;
		}

		m_initialised						= true;
	}

	//-----------------------------------------------------------------------
	void OnDisable()
	{
		m_initialised					= false;
	}

	//-----------------------------------------------------------------------
	void StartResults( PlayMakerFSM fsm )
	{
		StartCoroutine( DoResultsTicker( fsm ) );
	}

	//-----------------------------------------------------------------------
	private IEnumerator DoResultsTicker( PlayMakerFSM fsm )
	{
		// Starts from the live balance, which the award below has not changed yet.
		m_creditsTicker.Go( PlayerData15.Instance().GetNumCredits(), m_finalCredits );
		m_researchTicker.Go( PlayerData15.Instance().GetNumResearchPoints(), m_finalResearch );
		
		// Checked once per frame until both tickers have stopped.
		while( m_creditsTicker.IsUpdating() || m_researchTicker.IsUpdating() )
		{
			yield return 0;
		}

		if( PlayerData15.Instance() != null )
		{
			// The bonuses reach PlayerData15 only here, after both counts finish, so the stored
			// balances stay unchanged while the animation runs.
			PlayerData15.Instance().AwardCredits( m_bonusCredits );
			PlayerData15.Instance().AwardResearchPoints( m_bonusResearch );
		}
		
		if ( fsm != null )
		{
			fsm.SendEvent( m_finishedEvent );		
		}
	}

	/// <summary>
	/// Reports whether OnEnable has filled in the figures since the last disable.
	/// </summary>
	public bool Initialised()
	{
		return m_initialised;
	}

	public bool WereBonusesAwarded()
	{
		// True when either bonus is positive; for example, 0 credits and 2 research points gives
		// true.
		return ( m_bonusCredits > 0 || m_bonusResearch > 0 );
	}
}
