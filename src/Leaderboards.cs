using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the platform's leaderboards that StatsData posts to, which are not rebuilt: kept
/// in memory and logged. The only Steam leaderboard the code names is "Top Scores"
/// (StageResultsScreen, through LeaderboardWorker), so none of these boards has a Steam
/// counterpart: the last score posted to each is kept in g_scores, and the first post to a board
/// is logged.
/// </summary>
public static class Leaderboards
{
	public enum eLeaderboard
	{
		CREDITS_EARNED,
		SKILL_SHOTS,
		SCIENTISTS_SAVED,
		SOLDIERS_ESCORTED,
		WEAPONS_INSTALLATIONS_REPAIRED,
		ENEMIES_KILLED,
		EXPLOSIVE_KILLS,
		SPECIAL_WEAPON_KILLS,
	}

	public static Dictionary<eLeaderboard, int> g_scores = new Dictionary<eLeaderboard, int>();

	public static void Post(eLeaderboard leaderboard, int score)
	{
		if (!g_scores.ContainsKey(leaderboard))
		{
			Debug.Log("Leaderboards: " + leaderboard + " has no Steam leaderboard; its scores are kept locally");
		}
		g_scores[leaderboard] = score;
	}
}
