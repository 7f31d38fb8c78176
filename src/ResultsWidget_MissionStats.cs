/*
 * A results-screen list that fills a fixed set of child rows with end-of-mission statistics. Awake
 * gathers the child transforms and sorts them by name, which sets the order the rows are used in.
 * OnEnable hides them all, then each AddStat call activates the first hidden row and writes its
 * title and value. Real figures come from StatsData and CurrentMissionResults, and sample values
 * are used when mission data is missing.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class ResultsWidget_MissionStats : MonoBehaviour 
{
	private List<Transform> m_stats		= new List<Transform>();

	//-----------------------------------------------------------------------
	void Awake()
	{
		// Store a list of the live stats
		for ( int i = 0; i < transform.childCount; ++i )
		{
			m_stats.Add( transform.GetChild( i ) );
		}

		// Plain string comparison, so a child named Stat10 sorts before Stat2; child names must
		// sort in display order.
		m_stats.Sort( ( t1, t2 ) => { return t1.name.CompareTo( t2.name ); } );
	}

	//-----------------------------------------------------------------------
	void OnEnable()
	{
		HideAllStats();

		if ( CurrentMissionSetup.Instance() != null && CurrentMissionResults.Instance() != null 
			&& CurrentMissionResults.Instance().m_modeResults != null
			&& CurrentMissionSetup.Instance().m_rewards != null)
		{
			// Copied so that sorting does not reorder the results object's own list.
			List<CurrentMissionResults.SoldierResult> soldierResults	= new List<CurrentMissionResults.SoldierResult>( CurrentMissionResults.Instance().m_soldierResults );
			
			// The negated comparison sorts by XP from highest to lowest, so index 0 holds the
			// soldier with the most XP.
			soldierResults.Sort( ( s1, s2 ) => { return -s1.m_xp.CompareTo( s2.m_xp ); } );

			// Seconds since the recorded mission start; the time row is added only when this is
			// positive, so the list can hold six rows instead of seven.
			float missionTime	= Time.time - StatsData.Instance().GetMissionStartTime();

			AddStat( Localization.Get( "TEXT_Stat_EnemiesKilled" ), NGUIUtils.GetNiceNumber( StatsData.Instance().GetEnemiesKilledThisMission() ) );
			AddStat( Localization.Get( "TEXT_Stat_ShotsFired" ), NGUIUtils.GetNiceNumber( StatsData.Instance().GetBulletsFiredThisMission() ) );
			// Convert.ToInt32 rounds to the nearest whole number, with halves going to the even
			// one, so 23.5 shows as 24% and 22.5 as 22%.
			AddStat( Localization.Get( "TEXT_Stat_HitAccuracy" ), System.Convert.ToInt32( StatsData.Instance().GetShotAccuracy() ) + "%" );
			if ( missionTime > 0 )
			{
				AddStat( Localization.Get( "TEXT_Stat_MissionTime" ), NGUIUtils.GetNiceTime( missionTime ) );
			}
			AddStat( Localization.Get( "TEXT_Stat_ExplosiveKills" ), NGUIUtils.GetNiceNumber( StatsData.Instance().GetExplosiveKillsThisMission() ) );
			AddStat( Localization.Get( "TEXT_Stat_GrenadeKills" ), NGUIUtils.GetNiceNumber( StatsData.Instance().GetGrenadeKillsThisMission() ) );
			// Reads index 0 without a check, so at least one soldier result must exist.
			AddStat( Localization.Get( "TEXT_Stat_TopSoldier" ), soldierResults[ 0 ].m_soldier.GetName() );
		}
		else // Debugging from results screen directly
		{
			AddStat( "Enemies killed", "63" );
			AddStat( "Shots fired", "887" );
			AddStat( "Hit accuracy", "23%" );
			AddStat( "Mission time", "0:06:24" );
			AddStat( "Explosive kills", "2" );
			AddStat( "Grenade kills", "1" );
			AddStat( "Top soldier", "Jordan Miles" );
		}
	}

	//-----------------------------------------------------------------------
	private void HideAllStats()
	{
		foreach( Transform stat in m_stats )
		{
			stat.gameObject.SetActive( false );
		}
	}

	//-----------------------------------------------------------------------
	private void AddStat( string title, string value )
	{
		foreach( Transform stat in m_stats )
		{
			// The first inactive row takes the stat. If every row is already active, the stat is
			// not shown, so there must be at least as many child rows as AddStat calls, which is
			// seven.
			if ( ! stat.gameObject.activeSelf )
			{
				stat.gameObject.SetActive( true );
				NGUIUtils.SetChildLabel( stat, "StatLabel", title, true );
				NGUIUtils.SetChildLabel( stat, "CODE_Stat", value, true );
				return;
			}
		}
	}
}
