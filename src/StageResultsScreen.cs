/*
 * On transition in, shows the stage result and, on success, fills the success state machine with
 * scores and uploads the total score. It then fills twelve stat rows, tells the screen's state
 * machine whether the stage succeeded and sends "ON_RESULTS". Last, it marks the stage finished
 * and autosaves, after all stats have been read.
 */
using UnityEngine;

class StageResultsScreen : MonoBehaviour
{
	public PlayMakerFSM		m_successFsm;						// for failures no fsm exists

	void	OnTransitionInStarted()
	{
		// show success or failure 
		GameStateDataController.eMetaGameState	gameState	= GameStateDataController.Instance().GetMetaGameState();

		UIDataDictionary	dictionary	= gameObject.GetComponent<UIDataDictionary>();
		// Result_State gets the enum name of the meta game state, such as "SUCCESS".
		dictionary.SetVariable("Result_State", gameState.ToString());
		dictionary.UpdateVariables();

		if (gameState == GameStateDataController.eMetaGameState.SUCCESS)					// Did we win?
		{
			// calc and send game score to leaderboards
			int		totalGameScore	= StatsData.Instance().GetTotalXPEarntThisStage();
			// populationScore is the current global population as a fraction of the starting one.
			// The float casts avoid integer division, which would give 0 for any loss.
			float	populationScore	=  ((float) GlobeDataController.Instance().GetGlobalPopulation() /
										(float) GlobeDataController.Instance().GetGlobalStartPopulation());

			// The stage XP is scaled by that fraction and rounded up. For example, 1001 XP with
			// 0.5 gives 500.5, which becomes 501.
			int		totalScore		= Mathf.CeilToInt((float) totalGameScore * populationScore);
			
			// messy state machine fill
			m_successFsm.FsmVariables.GetFsmFloat("populationAmount").Value		= populationScore;
			m_successFsm.FsmVariables.GetFsmInt("populationPercent").Value		= Mathf.CeilToInt(populationScore * 100);
			m_successFsm.FsmVariables.GetFsmInt("score").Value					= totalGameScore;
			m_successFsm.FsmVariables.GetFsmInt("totalScore").Value				= totalScore;
			m_successFsm.FsmVariables.GetFsmInt("XPAmount").Value				= totalGameScore;

			LeaderboardWorker.Instance().UploadScore("Top Scores", totalScore);
			StatsAndAchievements.Instance().OnGameWon();
		}

		// Prepare stats data.
		StatsData stats				= StatsData.Instance();

		int recruits				= SoldierRoster.Instance().GetNumSoldiersRecruited();
		int soldiersKilled			= SoldierRoster.Instance().GetNumSoldiersKilled();
		int maxTrainingLevel		= SoldierRoster.Instance().GetMaxTrainedSoldierLevel() + 1; // (levels are programed zero based)

		SetStat("00_Stat", "TEXT_Stat_DoomsdayTimeRemaining",	NGUIUtils.GetNiceTimeHoursMinutes(TimeData.Instance().GetVisualSecondsToDoomsday(), "00:00"));
		SetStat("01_Stat", "TEXT_Stat_OutbreaksCleared",		stats.GetOutbreaksCleared().ToString());
		SetStat("02_Stat", "TEXT_Stat_SuccessfulMissions",		NGUIUtils.GetNiceNumber(stats.GetSuccessfulMissionsThisStage()));
		SetStat("03_Stat", "TEXT_Stat_FailedMissions",			NGUIUtils.GetNiceNumber(stats.GetFailedMissionsThisStage()));
		SetStat("04_Stat", "TEXT_Stat_ZompodsKilled",			NGUIUtils.GetNiceNumber(stats.GetZompodsKilledThisStage()));
		SetStat("05_Stat", "TEXT_Stat_TimeTaken",				NGUIUtils.GetNiceTimeHoursMinutes(stats.GetRealtimePlayedThisStage(), "00:00"));
		SetStat("06_Stat", "TEXT_Stat_CashEarnt",				NGUIUtils.GetNiceNumber(stats.GetMoneyEarntThisStage()));
		SetStat("07_Stat", "TEXT_Stat_SoldiersRecruited",		NGUIUtils.GetNiceNumber(recruits));
		SetStat("08_Stat", "TEXT_Stat_SoldiersKIA",				NGUIUtils.GetNiceNumber(soldiersKilled));
		SetStat("09_Stat", "TEXT_Stat_HighestTrainedSoldier",	NGUIUtils.GetNiceNumber(maxTrainingLevel));
		SetStat("10_Stat", "TEXT_Stat_ExplosiveKills",			NGUIUtils.GetNiceNumber(stats.GetExplosiveKillsThisStage()));
		SetStat("11_Stat", "TEXT_Stat_EnemiesKilled",			NGUIUtils.GetNiceNumber(stats.GetEnemiesKilledThisStage()));
		
		PlayMakerFSM	fsm		= gameObject.GetComponent<PlayMakerFSM>();
		// The screen's own state machine is told the outcome on every path, unlike m_successFsm,
		// which is filled only on success.
		fsm.FsmVariables.GetFsmBool("isSuccess").Value			= gameState == GameStateDataController.eMetaGameState.SUCCESS;
		fsm.SendEvent("ON_RESULTS");
		
		GameStateDataController.Instance().StageFinished();

		SaveGameManager.Instance().AutoSave();
	}

	private void	SetStat(string statGOName, string m_statNameID, string statValue)
	{		
		// Each row is found by child name and gets a localized title plus the preformatted value
		// string.
		Transform trans	= GameObjectUtils.FindChildTransform(transform, statGOName);
		NGUIUtils.SetChildLabel(trans, "StatLabel", Localization.Get(m_statNameID));
		NGUIUtils.SetChildLabel(trans, "CODE_Stat", statValue);
	}
}
