/*
 * Keeps running gameplay counters and achievement flags, checks achievement thresholds as game
 * events arrive, and syncs both with Steam user stats. FixedUpdate drives setup: once SteamManager
 * is initialised it captures the app ID and registers three Steam callbacks, on a later tick it
 * requests current stats, and from then on it uploads whenever an upload is pending and Steam's
 * values have loaded. Each public On... method changes one field and then calls
 * EvaluateAchievement for the related entries, which unlocks through UnlockAchievement and marks
 * an upload pending. OnUserStatsReceived replaces local counters and achieved flags with Steam's
 * values. Instance() returns whichever component last ran Awake.
 */
using UnityEngine;
using Steamworks;

[RequireComponent(typeof(SteamManager))]
class StatsAndAchievements : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into m_achievements through (int) casts, so their order must match
	/// that array's entries, and ToString() of each value is the achievement name sent to Steam.
	/// </summary>
	private enum eAchievement
	{
		ACH_CADET = 0,
		ACH_CAPTAIN,
		ACH_COMMANDO,
		ACH_LIBERATOR,
		ACH_SAVIOUR,
		ACH_PROTECTOR,
		ACH_GUARDIAN,
		ACH_HANDYMAN,
		ACH_COLONEL_FIX_IT,
		ACH_GRENADIER,
		ACH_DESTROYER,
		ACH_MONEY_BAGS,
		ACH_POD_SLAYER,
		ACH_POD_OF_WAR,
		ACH_ELITE_SOLDIER,
		ACH_HERO,
		ACH_PIMP_MY_ARSENAL,
		ACH_BATTLE_BOOSTER,
		ACH_BATTLE_HARDENED,
		ACH_SPECIALIST,
		ACH_WEAPON_OF_CHOICE,
		ACH_ONE_MAN_ARMY,
		ACH_CLEAN_OPERATION,
		ACH_NO_OVERTIME,
		ACH_DELIVERANCE,
		ACH_NO_MAN_LEFT_BEHIND,
		ACH_RULE_NUMBER_ONE,
	}

	/// <summary>
	/// Local record of one achievement; m_achieved is what EvaluateAchievement checks to skip
	/// entries already unlocked.
	/// </summary>
	private class Achievement
	{
		public eAchievement m_achievementID;
		public string m_name;
		public string m_description;
		public bool m_achieved;
		public int m_iconImage;

		public Achievement(eAchievement achievement, string name, string desc, bool achieved, int icon)
		{
			m_achievementID = achievement;
			m_name = name;
			m_description = desc;
			m_achieved = achieved;
			m_iconImage = icon;
		}
	}

	/// <summary>
	/// Entries follow the enum order exactly; the names and descriptions here stand until
	/// OnUserStatsReceived replaces them with Steam's display attributes.
	/// </summary>
	private Achievement[] m_achievements = new Achievement[] {	new Achievement(eAchievement.ACH_CADET, "Cadet", "Kill 1,000 enemies", false, 0),
																new Achievement(eAchievement.ACH_CAPTAIN, "Captain", "Kill 5,000 enemies", false, 0),
																new Achievement(eAchievement.ACH_COMMANDO, "Commando", "Kill 10,000 enemies", false, 0),
																new Achievement(eAchievement.ACH_LIBERATOR, "Liberator", "Save 10 scientists", false, 0),
																new Achievement(eAchievement.ACH_SAVIOUR, "Saviour", "Save 30 scientists", false, 0),
																new Achievement(eAchievement.ACH_PROTECTOR, "Protector", "Escort 10 soldiers", false, 0),
																new Achievement(eAchievement.ACH_GUARDIAN, "Guardian", "Escort 30 soldiers", false, 0),
																new Achievement(eAchievement.ACH_HANDYMAN, "Handyman", "Repair 10 weapons installations", false, 0),
																new Achievement(eAchievement.ACH_COLONEL_FIX_IT, "Colonel Fix It", "Repair 30 weapons installations", false, 0),
																new Achievement(eAchievement.ACH_GRENADIER, "Grenadier", "Kill 100 enemies with grenades", false, 0),
																new Achievement(eAchievement.ACH_DESTROYER, "Destroyer", "Kill 30 enemies with explosive barrels", false, 0),
																new Achievement(eAchievement.ACH_MONEY_BAGS, "Money Bags", "Earn $1,000,000", false, 0),
																new Achievement(eAchievement.ACH_POD_SLAYER, "Pod Slayer", "Kill 50 zompods in ground missions", false, 0),
																new Achievement(eAchievement.ACH_POD_OF_WAR, "Pod Of War", "Kill 150 zompods in ground missions", false, 0),
																new Achievement(eAchievement.ACH_ELITE_SOLDIER, "Elite Soldier", "Upgrade a soldier to level 20", false, 0),
																new Achievement(eAchievement.ACH_HERO, "Hero", "Win the game", false, 0),
																new Achievement(eAchievement.ACH_PIMP_MY_ARSENAL, "Pimp My Arsenal", "Unlock and fully upgrade all weapons", false, 0),
																new Achievement(eAchievement.ACH_BATTLE_BOOSTER, "Battle Booster", "Reach a 50% XP multiplier", false, 0),
																new Achievement(eAchievement.ACH_BATTLE_HARDENED, "Battle Hardened", "Get 10,000 XP in one mission", false, 0),
																new Achievement(eAchievement.ACH_SPECIALIST, "Specialist", "Max out a single stats on a soldier", false, 0),
																new Achievement(eAchievement.ACH_WEAPON_OF_CHOICE, "Weapon Of Choice", "Fully upgrade a weapon", false, 0),
																new Achievement(eAchievement.ACH_ONE_MAN_ARMY, "One Man Army", "Complete a ground mission on the last meteor using a single soldier", false, 0),
																new Achievement(eAchievement.ACH_CLEAN_OPERATION, "Clean Operation", "Complete a mission using a single soldier, without taking any damage", false, 0),
																new Achievement(eAchievement.ACH_NO_OVERTIME, "No Overtime", "Win the game with an hour left on the clock", false, 0),
																new Achievement(eAchievement.ACH_DELIVERANCE, "Deliverance", "Win the game with 50% of the population remaining", false, 0),
																new Achievement(eAchievement.ACH_NO_MAN_LEFT_BEHIND, "No Man Left Behind", "Win the game without losing a soldier", false, 0),
																new Achievement(eAchievement.ACH_RULE_NUMBER_ONE, "Rule #1", "Be chased by an enemy for 30 seconds", false, 0),
															};

	// Game ID
	private CGameID m_gameID;

	// Did we get the stats from Steam?
	private bool m_gotGameID = false;
	/// <summary>
	/// Stays false while RequestCurrentStats returns false, so FixedUpdate retries the request on
	/// every tick.
	/// </summary>
	private bool m_requestedStats = false;
	/// <summary>
	/// Set only when a successful stats result for this game arrives, so StoreStats never runs
	/// before Steam's totals have been loaded into the counters.
	/// </summary>
	private bool m_statsValid = false;
	/// <summary>
	/// Upload-pending flag, set by UploadStats and UnlockAchievement and cleared only when
	/// SteamUserStats.StoreStats returns true.
	/// </summary>
	private bool m_storeStats = false;

	// Stats
	private int m_statEnemiesKilled = 0;
	private int m_statScientistsSaved = 0;
	private int m_statSoldiersEscorted = 0;
	private int m_statWeaponsInstallationsRepaired = 0;
	private int m_statGrenadeKills = 0;
	private int m_statExplosiveKills = 0;
	private int m_statCreditsEarned = 0;
	private int m_statZompodsKilled = 0;
	/// <summary>
	/// Counted and uploaded with the other stats, but no achievement threshold reads it.
	/// </summary>
	private int m_statInfectionsCleaned = 0;

	// Achievement-only stats
	private float m_maxComboMultiplier = 0.0f;
	/// <summary>
	/// These achievement-only values are never sent to or read from Steam, so they start fresh with
	/// each component instance; once a flag is set, no method here clears it.
	/// </summary>
	private bool m_isSoldierFullyUpgraded = false;
	private bool m_soldierHasMaxedOutStat = false;
	private bool m_allResearchComplete = false;
	private bool m_anyResearchComplete = false;
	private bool m_gameWon = false;
	/// <summary>
	/// Snapshot taken once in OnGameWon; NO_OVERTIME compares it against 3600.
	/// </summary>
	private float m_gameWonTimeRemaining = 0.0f;
	/// <summary>
	/// Ratio of current to starting global population at the win; DELIVERANCE needs at least 0.5.
	/// </summary>
	private float m_gameWonPopulationRemaining = 0.0f;
	/// <summary>
	/// Overwritten by each OnMissionComplete rather than summed, so BATTLE_HARDENED judges a single
	/// mission.
	/// </summary>
	private int m_xpGainedThisMission = 0;
	private bool m_oneManArmyComplete = false;
	private bool m_cleanOperationComplete = false;
	private int m_numSoldiersKilled = 0;
	private float m_zombieChaseTime = 0.0f;

	/// <summary>
	/// Static handle returned by Instance(); it is null until some instance's Awake has run.
	/// </summary>
	private static StatsAndAchievements g_instance;

	void Awake()
	{
		g_instance = this;
	}

	public StatsAndAchievements()
	{
	}

	/// <summary>
	/// Three-step setup spread over ticks: capture the ID and register callbacks, then request
	/// stats on a later tick, then upload whenever stats are valid and an upload is pending.
	/// </summary>
	void FixedUpdate()
	{
		if (!SteamManager.Initialised)
		{
			return;
		}

		if (!m_gotGameID)
		{
			// The ID is used by every callback handler to ignore results that belong to other
			// games.
			m_gameID = new CGameID(SteamUtils.GetAppID());

			// Constructing each Callback registers the handler with Steamworks.NET; the objects
			// are not kept in fields.
			new Callback<UserStatsReceived_t>(OnUserStatsReceived);
			new Callback<UserStatsStored_t>(OnUserStatsStored);
			new Callback<UserAchievementStored_t>(OnAchievementStored);
			m_gotGameID = true;
		}
		else if (!m_requestedStats)
		{
			// Because of the else-if, the earliest request is on the tick after registration, so
			// the callbacks exist before any result can arrive.
			m_requestedStats = SteamUserStats.RequestCurrentStats();
		}

		// Both flags are needed; an upload asked for before stats arrive waits here until
		// OnUserStatsReceived sets m_statsValid.
		if (m_statsValid && m_storeStats)
		{
			StoreStats();
		}
	}

	/// <summary>
	/// Marks an upload pending and runs FixedUpdate at once, which can also advance setup; if stats
	/// are not valid yet, the flag stays set and a later tick uploads.
	/// </summary>
	public void UploadStats()
	{
		m_storeStats = true;
		FixedUpdate();
	}

	/// <summary>
	/// All three kill tiers are checked on each kill; for example, the 5,000th kill unlocks
	/// CAPTAIN, while CADET was already unlocked and returns early.
	/// </summary>
	public void OnEnemyKilled()
	{
		m_statEnemiesKilled++;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_CADET]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_CAPTAIN]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_COMMANDO]);
	}

	public void OnScientistSaved()
	{
		m_statScientistsSaved++;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_LIBERATOR]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_SAVIOUR]);
	}

	/// <summary>
	/// Adds a whole batch, so 8 and then 3 escorted gives 11 and unlocks PROTECTOR at the second
	/// call.
	/// </summary>
	public void OnSoldiersEscorted(int numSoldiers)
	{
		m_statSoldiersEscorted += numSoldiers;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_PROTECTOR]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_GUARDIAN]);
	}

	public void OnWeaponsInstallationFixed()
	{
		m_statWeaponsInstallationsRepaired++;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_HANDYMAN]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_COLONEL_FIX_IT]);
	}

	public void OnGrenadeKill(int numKills)
	{
		m_statGrenadeKills += numKills;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_GRENADIER]);
	}

	public void OnExplosionKill(int numKills)
	{
		m_statExplosiveKills += numKills;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_DESTROYER]);
	}

	/// <summary>
	/// Zero or negative amounts are ignored, so spending never lowers the running total checked
	/// against 1,000,000.
	/// </summary>
	public void OnMoneyEarned(int money)
	{
		if (money > 0)
		{
			m_statCreditsEarned += money;

			EvaluateAchievement(m_achievements[(int)eAchievement.ACH_MONEY_BAGS]);
		}
	}

	public void OnZompodKilled()
	{
		m_statZompodsKilled++;

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_POD_SLAYER]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_POD_OF_WAR]);
	}

	/// <summary>
	/// Only counts; no achievement is evaluated for this stat.
	/// </summary>
	public void OnInfectionCleaned()
	{
		m_statInfectionsCleaned++;
	}

	/// <summary>
	/// Keeps the highest multiplier seen, so 0.3 and then 0.55 unlocks BATTLE_BOOSTER, and a later
	/// drop does not undo it.
	/// </summary>
	public void OnComboMultiplierIncreased(float multiplier)
	{
		m_maxComboMultiplier = Mathf.Max(m_maxComboMultiplier, multiplier);

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_BATTLE_BOOSTER]);
	}

	/// <summary>
	/// The level bar is the smaller of 19 and the soldier's max level, so a max of 25 needs level
	/// 19 and a max of 10 needs level 10; reaching it also counts as a maxed stat. Otherwise any
	/// stat whose normalised value is exactly 1.0 sets the SPECIALIST flag.
	/// </summary>
	public void OnSoldierLevelUp(SoldierData soldier)
	{
		if (soldier.GetLevel() >= Mathf.Min(19, soldier.GetMaxLevel()))
		{
			m_isSoldierFullyUpgraded = true;
			m_soldierHasMaxedOutStat = true;
		}

		for (eSoldierStat i = eSoldierStat.ACCURACY; i < eSoldierStat.MAX; i++)
		{
			if (soldier.GetNormalisedStat(i) == 1.0f)
			{
				m_soldierHasMaxedOutStat = true;
			}
		}

		// Check achievements
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_ELITE_SOLDIER]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_SPECIALIST]);
	}

	/// <summary>
	/// All trees complete implies any tree complete, so both flags are set together in that branch;
	/// neither flag is cleared later.
	/// </summary>
	public void OnItemResearched()
	{
		if (EquipmentDatabase.Instance().AllResearchTreesComplete())
		{
			m_allResearchComplete = true;
			m_anyResearchComplete = true;
		}
		else if (EquipmentDatabase.Instance().AnyResearchTreeComplete())
		{
			m_anyResearchComplete = true;
		}

		// Check achievements
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_PIMP_MY_ARSENAL]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_WEAPON_OF_CHOICE]);
	}

	/// <summary>
	/// Only a successful mission with exactly one soldier can set the two single-soldier flags:
	/// ONE_MAN_ARMY when destroyed meteors equal the total, CLEAN_OPERATION when health lost is
	/// exactly 0.
	/// </summary>
	public void OnMissionComplete(int xpGained, int numSoldiersUsed, float healthLost, bool missionSuccessful)
	{
		m_xpGainedThisMission = xpGained;

		if (numSoldiersUsed == 1 && missionSuccessful)
		{
			if (GlobeDataController.Instance().GetTotalNumMeteors() == OutbreakDataController.Instance().GetNumDestroyedMeteors())
			{
				m_oneManArmyComplete = true;
			}

			if (healthLost == 0.0f)
			{
				m_cleanOperationComplete = true;
			}
		}

		// Check achievements
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_BATTLE_HARDENED]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_ONE_MAN_ARMY]);
		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_CLEAN_OPERATION]);
	}

	/// <summary>
	/// Keeps the longest single chase, not a sum, and the check is strictly greater than 30, so
	/// exactly 30.0 does not unlock.
	/// </summary>
	public void AddZombieChaseTime(float chaseTime)
	{
		m_zombieChaseTime = Mathf.Max(m_zombieChaseTime, chaseTime);

		EvaluateAchievement(m_achievements[(int)eAchievement.ACH_RULE_NUMBER_ONE]);
	}

	/// <summary>
	/// Only the first call takes the snapshot and evaluates the four win achievements; later calls
	/// do nothing.
	/// </summary>
	public void OnGameWon()
	{
		if (!m_gameWon)
		{
			m_gameWon = true;

			m_gameWonTimeRemaining = TimeData.Instance().GetTimeToDoomsday();
			m_gameWonPopulationRemaining = GlobeDataController.Instance().GetGlobalPopulation() / GlobeDataController.Instance().GetGlobalStartPopulation();
			m_numSoldiersKilled = SoldierRoster.Instance().GetNumSoldiersKilled();

			EvaluateAchievement(m_achievements[(int)eAchievement.ACH_HERO]);
			EvaluateAchievement(m_achievements[(int)eAchievement.ACH_NO_OVERTIME]);
			EvaluateAchievement(m_achievements[(int)eAchievement.ACH_DELIVERANCE]);
			EvaluateAchievement(m_achievements[(int)eAchievement.ACH_NO_MAN_LEFT_BEHIND]);
		}
	}

	/// <summary>
	/// Returns early when Steam is not initialised or the entry is already achieved. Counters still
	/// change in that case, so a skipped unlock can happen at the next event of the same kind. Each
	/// case compares one field against its threshold and unlocks at most once.
	/// </summary>
	private void EvaluateAchievement(Achievement achievement)
	{
		if (!SteamManager.Initialised || achievement.m_achieved)
		{
			return;
		}

		switch (achievement.m_achievementID)
		{
			case eAchievement.ACH_CADET:
				if (m_statEnemiesKilled >= 1000)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_CAPTAIN:
				if (m_statEnemiesKilled >= 5000)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_COMMANDO:
				if (m_statEnemiesKilled >= 10000)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_LIBERATOR:
				if (m_statScientistsSaved >= 10)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_SAVIOUR:
				if (m_statScientistsSaved >= 30)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_PROTECTOR:
				if (m_statSoldiersEscorted >= 10)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_GUARDIAN:
				if (m_statSoldiersEscorted >= 30)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_HANDYMAN:
				if (m_statWeaponsInstallationsRepaired >= 10)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_COLONEL_FIX_IT:
				if (m_statWeaponsInstallationsRepaired >= 30)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_GRENADIER:
				if (m_statGrenadeKills >= 100)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_DESTROYER:
				if (m_statExplosiveKills >= 30)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_MONEY_BAGS:
				if (m_statCreditsEarned >= 1000000)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_POD_SLAYER:
				if (m_statZompodsKilled >= 50)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_POD_OF_WAR:
				if (m_statZompodsKilled >= 150)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_BATTLE_BOOSTER:
				if (m_maxComboMultiplier >= 0.5f)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_ELITE_SOLDIER:
				if (m_isSoldierFullyUpgraded)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_SPECIALIST:
				if (m_soldierHasMaxedOutStat)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_PIMP_MY_ARSENAL:
				if (m_allResearchComplete)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_WEAPON_OF_CHOICE:
				if (m_anyResearchComplete)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_HERO:
				if (m_gameWon)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_NO_OVERTIME:
				if (m_gameWon && m_gameWonTimeRemaining >= 3600.0f)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_DELIVERANCE:
				if (m_gameWon && m_gameWonPopulationRemaining >= 0.5f)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_NO_MAN_LEFT_BEHIND:
				if (m_gameWon && m_numSoldiersKilled == 0)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_BATTLE_HARDENED:
				if (m_xpGainedThisMission >= 10000)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_ONE_MAN_ARMY:
				if (m_oneManArmyComplete)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_CLEAN_OPERATION:
				if (m_cleanOperationComplete)
				{
					UnlockAchievement(achievement);
				}
				break;
			case eAchievement.ACH_RULE_NUMBER_ONE:
				if (m_zombieChaseTime > 30.0f)
				{
					UnlockAchievement(achievement);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Setting m_achieved first makes later evaluations return early, so SetAchievement is called
	/// once per achievement per session unless Steam reloads the flag as false.
	/// </summary>
	private void UnlockAchievement(Achievement achievement)
	{
		achievement.m_achieved = true;

		// the icon may change once it's unlocked
		achievement.m_iconImage = 0;

		// mark it down
		SteamUserStats.SetAchievement(achievement.m_achievementID.ToString());

		// Store stats on the next update
		m_storeStats = true;
	}

	/// <summary>
	/// Pushes all nine counters and then commits them; if the commit returns false, m_storeStats
	/// stays true and FixedUpdate tries again on the next tick. These keys must match the ones read
	/// back in OnUserStatsReceived.
	/// </summary>
	private void StoreStats()
	{
		// Stats
		SteamUserStats.SetStat("stat_enemies_killed", m_statEnemiesKilled);
		SteamUserStats.SetStat("stat_scientists_saved", m_statScientistsSaved);
		SteamUserStats.SetStat("stat_soldiers_escorted", m_statSoldiersEscorted);
		SteamUserStats.SetStat("stat_weapons_repaired", m_statWeaponsInstallationsRepaired);
		SteamUserStats.SetStat("stat_grenade_kills", m_statGrenadeKills);
		SteamUserStats.SetStat("stat_explosive_kills", m_statExplosiveKills);
		SteamUserStats.SetStat("stat_credits_earned", m_statCreditsEarned);
		SteamUserStats.SetStat("stat_zompods_killed", m_statZompodsKilled);
		SteamUserStats.SetStat("stat_infections_cleaned", m_statInfectionsCleaned);

		m_storeStats = !SteamUserStats.StoreStats();
	}

	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t callback)
	{
		// Callbacks can be dispatched here directly from OnUserStatsStored as well as by Steam.
		if (!SteamManager.Initialised)
		{
			return;
		}

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_gameID == callback.m_nGameID)
		{
			// On success, local counters are replaced, not added to, so Steam's totals become the
			// base for further increments.
			if (EResult.k_EResultOK == callback.m_eResult)
			{
				SteamManager.Log("Received stats and achievements from Steam", false);

				m_statsValid = true;

				// load achievements
				foreach (Achievement ach in m_achievements)
				{
					// The out argument writes straight into the record, so achievements Steam
					// already holds are skipped by EvaluateAchievement from now on.
					SteamUserStats.GetAchievement(ach.m_achievementID.ToString(), out ach.m_achieved);
					ach.m_name = SteamUserStats.GetAchievementDisplayAttribute(ach.m_achievementID.ToString(), "name");
					ach.m_description = SteamUserStats.GetAchievementDisplayAttribute(ach.m_achievementID.ToString(), "desc");
				}

				// Get Stats

				SteamUserStats.GetStat("stat_enemies_killed", out m_statEnemiesKilled);
				SteamUserStats.GetStat("stat_scientists_saved", out m_statScientistsSaved);
				SteamUserStats.GetStat("stat_soldiers_escorted", out m_statSoldiersEscorted);
				SteamUserStats.GetStat("stat_weapons_repaired", out m_statWeaponsInstallationsRepaired);
				SteamUserStats.GetStat("stat_grenade_kills", out m_statGrenadeKills);
				SteamUserStats.GetStat("stat_explosive_kills", out m_statExplosiveKills);
				SteamUserStats.GetStat("stat_credits_earned", out m_statCreditsEarned);
				SteamUserStats.GetStat("stat_zompods_killed", out m_statZompodsKilled);
				SteamUserStats.GetStat("stat_infections_cleaned", out m_statInfectionsCleaned);
			}
			else
			{
				SteamManager.Log("RequestStats - failed: " + callback.m_eResult, true);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t callback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_gameID == callback.m_nGameID)
		{
			if (EResult.k_EResultOK == callback.m_eResult)
			{
				SteamManager.Log("StoreStats - success", false);
			}
			else if (EResult.k_EResultInvalidParam == callback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				SteamManager.Log("[Steamworks] StoreStats - some failed to validate", true);

				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callbackTemp = new UserStatsReceived_t();
				// Setting both the result and this game's ID is what lets the synthetic callback
				// pass both checks in OnUserStatsReceived.
				callbackTemp.m_eResult = EResult.k_EResultOK;
				callbackTemp.m_nGameID = (ulong)m_gameID;
				OnUserStatsReceived(callbackTemp);
			}
			else
			{
				SteamManager.Log("StoreStats - failed, " + callback.m_eResult, true);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t callback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_gameID == callback.m_nGameID)
		{
			// A zero max progress is logged as a full unlock; anything else is logged as progress,
			// current against max.
			if (0 == callback.m_nMaxProgress)
			{
				SteamManager.Log("Achievement '" + callback.m_rgchAchievementName + "' unlocked!", false);
			}
			else
			{
				SteamManager.Log("Achievement '" + callback.m_rgchAchievementName + "' progress callback, (" + callback.m_nCurProgress + "," + callback.m_nMaxProgress + ")", false);
			}
		}
	}

	/// <summary>
	/// Passing true resets achievements as well as stats, and the new request makes
	/// OnUserStatsReceived reload the cleared values into the local fields.
	/// </summary>
	private void DebugResetAll()
	{
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.RequestCurrentStats();
	}

	public static StatsAndAchievements Instance()
	{
		return g_instance;
	}
}
