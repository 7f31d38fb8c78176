/// <summary>
/// Registers with SigslotController every signal that the data classes send or hold slots for;
/// the start calls RegisterAll once before any Start runs. Calling it again does nothing.
/// </summary>
public static class SigslotSignals
{
	/// <summary>
	/// Every signal gets this same value of 16 as the second argument to ResisterSignal.
	/// </summary>
	private const int MAX_SLOTS = 16;

	/// <summary>
	/// RegisterAll registers only the names in this array, one call each, in array order.
	/// </summary>
	private static readonly string[] g_signals =
	{
		"OnEquipmentResearched", "OnEquipmentUpgraded",
		"OnHelicopterAttackFinished", "OnHelicopterCreated", "OnHelicopterDisinfectFinished", "OnHelicopterFullyRefueled",
		"OnHelicopterReadyForMission", "OnHelicopterRemoved", "OnHelicopterReturnedToBase", "OnHelicopterReturningToBase",
		"OnInfectionMissionUpdated", "OnInfectionNodeCreated", "OnInfectionNodeHitLocation", "OnInfectionNodeKilled",
		"OnLinkFullyInfected", "OnLinkInfectionUpdated",
		"OnLocationDoomsdayProtected", "OnLocationInfectionUpdated", "OnLocationNewlyInfected", "OnLocationPaydayReady", "OnLocationSignedUp",
		"OnMeteorDestroyed",
		"OnMissionCancelled", "OnMissionCreated", "OnMissionFinished", "OnMissionStarted",
		"OnOutbreakCreated", "OnOutbreakPressure", "OnOutbreakStarted", "OnOutbreakStopped",
		"OnPopulationNodeCreated", "OnPopulationNodeHitLocation",
		"OnProfileUpdated",
		"OnResearchPointsBoostAwarded", "OnResearchPointsRewarded", "OnResearchPointsSpent",
		"OnSoldierLevelledUp",
		"OnTowerAvailable", "OnTowerBuilding", "OnTowerBuildingCanceled", "OnTowerCreated", "OnTowerDamaged", "OnTowerRemoved", "OnTowerRepaired",
		"OnWarPointsBoostAwarded", "OnXpBoostAwarded", "OnZomberriesRewarded"
	};

	/// <summary>
	/// It is false only until the first RegisterAll call begins, and nothing here sets it back.
	/// </summary>
	private static bool g_registered = false;

	public static void RegisterAll()
	{
		if (!g_registered)
		{
			// This is set before the loop, so if a ResisterSignal call throws partway, later calls
			// still do nothing and the remaining names stay unregistered.
			g_registered = true;
			foreach (string signal in g_signals)
			{
				SigslotController.ResisterSignal(signal, MAX_SLOTS);
			}
		}
	}
}
