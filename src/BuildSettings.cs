using UnityEngine;


public class BuildSettings {
	/// <summary>
	/// This string is used to create the version number from the build number.
	/// It should be of the form "0.0.0" with each "0" being a number and be 
	/// used to represent the Major.Budget.Minor version number.
	/// Major version number shouldn't change for patch releases
	/// Budget should change on epic updates/new maps/loots
	/// Minor should be incremented each release
	/// </summary>
	public static string GameVersion() {
		return "1.3.0";
	}

	/// <summary>
	/// When this is true remove cheats and set the game to operate 
	/// like the player would. Make everything hard mode here.
	/// Set external IOS version to be normal or hard mode.
	/// </summary>
	public static bool IsRelease() {
		return true; // Set to false for internal builds
	}
	
	/// <summary>
	/// Determines when the real mission lists are going to be used.
	/// </summary>
	public static bool SimulateMissions() {
		// Release builds never simulate missions.
		if (IsRelease()) {
			return false;
		}
		
		return true;
	}
	
	public static bool IsMarketingBuild() {
		// Outside release, a player named "Dev", trimmed and in any case, gets the marketing
		// build.
		if (IsRelease()) {
			return false;
		}
		
		return (string.Compare(ProfileManager.Instance().GetPlayerName().Trim(), "Dev", true) == 0);
	}

	/// <summary>
	/// When this is true use production servers.
	/// </summary>
	public static bool UseProductionServers() {
		// Production servers are used exactly when IsRelease is true.
		if (IsRelease()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// When this is true use localised strings loaded from file using the Localization singleton class.
	/// </summary>
	public static bool UseLocalisedStrings() {
		return true;
	}

	/// <summary>
	/// When this is true cloud backup is enabled.
	/// </summary>
	public static bool EnableCloudBackup() {
		return true;
	}
	
	
}
