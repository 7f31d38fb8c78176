/*
 * Maps a locale, game mode and time of day to the scene name to load, by direct lookup in a fixed
 * table.
 */
using UnityEngine;

public class LocaleHelper
{
#region MapLocales
	/// <summary>
	/// Indexed [locale, mode, time] over 5 locales, 6 modes and 4 times of day. Every row repeats
	/// one name across its four times, so time of day never changes the result. Mode index 4
	/// selects each locale's reinforcement scene, mode index 2 in the swamp locale selects
	/// SwampLevelRepair, and locales 0 and 4 give the same City scenes.
	/// </summary>
	private static string[,,] LOCALE_MODE_TIME_TO_SCENE_NAME = new string[,,]
	{	
		{
			{ "City", 			"City", 			"City", 			"City"},
			{ "City", 			"City", 			"City", 			"City"},
			{ "City",			"City",				"City", 			"City"},
			{ "City", 			"City",				"City", 			"City"},
			{ "City_Reinforcement", 			"City_Reinforcement",				"City_Reinforcement", 			"City_Reinforcement"},
			{ "City", 			"City",				"City",				"City" },
		},
		{
			{ "IndustrialLevel", "IndustrialLevel", "IndustrialLevel", 	"IndustrialLevel"},
			{ "IndustrialLevel",  "IndustrialLevel", "IndustrialLevel",  "IndustrialLevel"},
			{ "IndustrialLevel", "IndustrialLevel", 	"IndustrialLevel", 	"IndustrialLevel"},
			{ "IndustrialLevel", "IndustrialLevel", 	"IndustrialLevel", 	"IndustrialLevel" },
			{ "IndustrialLevel_Reinforcement", "IndustrialLevel_Reinforcement", 	"IndustrialLevel_Reinforcement", 	"IndustrialLevel_Reinforcement" },
			{ "IndustrialLevel", "IndustrialLevel", 	"IndustrialLevel", 	"IndustrialLevel"},
		},
		{	// Favela
			{"Favela_01", "Favela_01",			"Favela_01", "Favela_01"},
			{"Favela_01", "Favela_01",			"Favela_01", "Favela_01"},
			{"Favela_01", "Favela_01", 			"Favela_01", "Favela_01"},
			{"Favela_01", "Favela_01",				"Favela_01", "Favela_01"},
			{"Favela_ReinforcementLevel", "Favela_ReinforcementLevel",			"Favela_ReinforcementLevel", "Favela_ReinforcementLevel"},
			{"Favela_01", "Favela_01",				"Favela_01", "Favela_01"},
		},
		{   // Swamp
			{"SwampLevel",	"SwampLevel",	"SwampLevel",	"SwampLevel"},
			{"SwampLevel",	"SwampLevel",	"SwampLevel",	"SwampLevel"},
			{"SwampLevelRepair",	"SwampLevelRepair",	"SwampLevelRepair",	"SwampLevelRepair"},
			{"SwampLevel",	"SwampLevel",	"SwampLevel",	"SwampLevel"},
			{"Swamp_ReinforcementLevel",	"Swamp_ReinforcementLevel",	"Swamp_ReinforcementLevel",	"Swamp_ReinforcementLevel"},
			{"SwampLevel",	"SwampLevel",	"SwampLevel",	"SwampLevel"},
		},
		{	// Downtown
			{"City",				"City",					"City",
				"City"},
			{"City",				"City",					"City",
				"City"},
			{"City",				"City",				"City",
				"City"},
			{"City",				"City",					"City",
				"City"},
			{"City_Reinforcement",				"City_Reinforcement",					"City_Reinforcement",
				"City_Reinforcement"},
			{"City",				"City",					"City",
				"City"},
		}
	};
	
	/// <summary>
	/// The enums are cast straight to indices, so a value outside the table throws
	/// IndexOutOfRangeException. For example, locale 3 with mode 4 returns Swamp_ReinforcementLevel
	/// at any time of day.
	/// </summary>
	public static string GetLocaleSceneName( eLocale locale, eMode mode, eTimeOfDay time )
	{
		return LOCALE_MODE_TIME_TO_SCENE_NAME[(int)locale,(int)mode,(int)time];
	}
#endregion
}
