using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the platform's achievements that StatsData unlocks, which are not rebuilt: kept in
/// memory and logged. None is unlocked on Steam from here: the Steam achievements are
/// StatsAndAchievements' own, evaluated with their own thresholds from the same game events, which
/// each call site also sends to it. So an unlock is only kept in g_unlocked and logged the first
/// time; later calls that re-assert it change nothing.
/// </summary>
public static class Achievements
{
	public enum eAcheivement
	{
		CADET,
		PRIVATE,
		CAPTAIN,
		COMMANDO,
		SURE_SHOT,
		EAGLE_EYES,
		LIBERATOR,
		SAVIOUR,
		PROTECTOR,
		GUARDIAN,
		HANDYMAN,
		COLONEL_FIX_IT,
		MONEY_BAGS,
		MASTER_AT_ARMS,
		GRENADIER,
		PUGILIST,
		DESTROYER,
		GUNISHMENT,
		ARMAGEDDON,
		FORSAKEN,
		ROLLING_THUNDER,
		G18_MASTER,
		DESERT_EAGLE_MASTER,
		UZI_LOVER,
		SPAS12_MASTER,
		AA12_MASTER,
		FAMAS_MASTER,
		AK47_MASTER,
		M4A1_MASTER,
		G36_MASTER,
		MG4_MASTER,
		PIMP_MY_ARSENAL,
	}

	public static HashSet<eAcheivement> g_unlocked = new HashSet<eAcheivement>();

	/// <summary>
	/// notify is true only when the milestone is first reached, false when re-asserted (every
	/// later event, or a profile load).
	/// </summary>
	public static void UnlockAchievement(eAcheivement achievement, bool notify)
	{
		if (g_unlocked.Add(achievement))
		{
			Debug.Log("Achievements: " + achievement + " unlocked" + (notify ? "" : " (restored)") + "; no Steam achievement is set from here");
		}
	}
}
