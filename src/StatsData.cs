/*
 * Keeps the player's gameplay counters at three scopes: lifetime totals that drive achievement
 * unlocks and leaderboard posts, per-stage campaign totals, and per-mission counts held only in
 * memory. Event methods increment counters and test achievement thresholds as they go.
 * OnMissionStarted clears the mission counts, and OnMissionFinished posts lifetime totals to
 * leaderboards and folds some mission counts into the stage totals. OnSerialise passes the
 * lifetime and stage fields by ref to a HashTableSerialiser profile, and Reset and ResetCampaign
 * zero them. One instance is published through Instance() once its Start has run.
 */
using UnityEngine;

/// <summary>
/// Start and Update only run while this component sits on an active scene object, and a second
/// instance's Start would replace the static reference.
/// </summary>
public class StatsData : MonoBehaviour
{
	//
	// Variables.
	//
	private int		m_skillShots = 0;		// Number of headshots.
	private int		m_savedScientists = 0;
	private int     m_escortedSoldiers = 0;
	private int		m_weaponsInstallationsFixed = 0;
	private int		m_enemiesKilled = 0;
	private int		m_moneyEarned = 0;
	
	/// <summary>
	/// Deployment counts per special weapon type; all four must reach 10 before MASTER_AT_ARMS is
	/// unlocked.
	/// </summary>
	private int		m_sentryGunsDeployed = 0;
	private int		m_droidsDeployed = 0;
	private int		m_missileDronesDeployed = 0;
	private int		m_defectantDronesDeployed = 0;
	
	private int		m_grenadeKills = 0;						// Number of enemies killed with a grenade.
	private int		m_meleeKills = 0;						// Kills with melee.
	private int		m_explosionkills = 0;					// Number of kills with environmental explosions. Not counting grenade kills.
	
	private int		m_sentryGunKills = 0;					// Number of kills with sentry guns (or its headshots).
	private int		m_missileDroneKills = 0;				// Number of kills with missile drones (or its headshots).
	private int		m_defectantHit = 0;						// Number of Defectant drones successfully fired during the game.
	private int		m_droidKills = 0;						// Number of kills with Droids.
	
	
	// Kills with guns (or its headshots).
	// @note These shouldn't have changed since they are referenced in achievements, but extending the list is not a problem.
	private int		m_g18Kills = 0;
	private int		m_desertEagleKills = 0;
	private int		m_uziKills = 0;
	private int		m_spas12Kills = 0;
	private int		m_aa12Kills = 0;
	private int		m_famasKills = 0;
	private int		m_ak47Kills = 0;
	private int		m_m4a1Kills = 0;
	private int		m_g36Kills = 0;
	private int		m_mg4Kills = 0;
	
	
	/// <summary>
	/// Set only by OnEverythingBought and cleared by Reset. It is stored through OnSerialise so
	/// that PIMP_MY_ARSENAL can be unlocked again there.
	/// </summary>
	private bool	m_everythingBought = false;
	
	
	// Mission related stats.
	private int		m_bulletsFiredThisMission = 0;
	/// <summary>
	/// Bullets add whatever count each OnShotsFired call reports, while shots add one per call with
	/// a positive count. Accuracy is measured against shots, not bullets.
	/// </summary>
	private int		m_shotsFiredThisMission = 0;
	private int		m_shotsLandedThisMission = 0;
	private int		m_enemiesKilledThisMission = 0;
	private int		m_grenadeKillsThisMission = 0;
	private int		m_explosionkillsThisMission = 0;
	private int		m_zompodsKilledThisMission = 0;
	/// <summary>
	/// Holds Time.time from the last OnMissionStarted and stays 0 until a mission has started.
	/// </summary>
	private float	m_missionStartTime = 0;
	
	
	// Campaign related stats.
	private int		m_totalXPThisStage = 0;
	private int		m_zompodsKilledThisStage = 0;
	private int		m_outbreaksClearedThisStage = 0;
	private int		m_moneyEarnedThisStage = 0;
	private int		m_enemiesKilledThisStage = 0;
	private int		m_successfulMissionsThisStage = 0;
	private int		m_failedMissionsThisStage = 0;
	private int		m_soldiersRecruitedThisStage = 0;
	private int		m_soldiersKIAThisStage = 0;
    private int		m_explosiveKillsThisStage = 0;
	/// <summary>
	/// Seconds of scaled game time, accumulated in Update while a stage is in progress.
	/// </summary>
	private float	m_realtimePlayedThisStage = 0;



	// Static accessors.
	private static StatsData	g_instance = null;
	/// <summary>
	/// Returns null until Start has run on an instance, so a caller that runs before that Start
	/// gets null.
	/// </summary>
	public static StatsData	Instance()	{ return (g_instance); }



	//
	// Implement MonoBehaviour.
	//
	void	Start()
	{
		// Game instance accessor.
		g_instance = this;

		// OnMissionStarted is named here by a string, so this string has to match the method name
		// below.
		SigslotController.RegisterSlot(this, "OnMissionStarted");
	}



	void	Update()
	{
		// Track realtime played this stage.
		if (GameStateDataController.Instance().IsStageInProgress())
		{
			// Time.deltaTime is scaled by the time scale, so time spent with a zero time scale
			// adds nothing.
			m_realtimePlayedThisStage += Time.deltaTime;
		}
	}



	//
	// Events.
	//
	public void		OnSoldierRecruited()
	{
		// This counter is stage-scoped only and has no lifetime counterpart.
		++m_soldiersRecruitedThisStage;
	}

	public void		OnSoldierKIA()
	{
		++m_soldiersKIAThisStage;
	}

	public void		OnZompodKilled()
	{
		// Counts for the mission only; the value reaches m_zompodsKilledThisStage in
		// OnMissionFinished.
		++m_zompodsKilledThisMission;
	}

	public void		OnOutbreakCleared()
	{
		// Goes straight into the stage total; there is no mission-level count for outbreaks.
		++m_outbreaksClearedThisStage;
	}

	public void		OnSkillShot()
	{
		// Track number of headshots.
		++m_skillShots;

		// Check achievements as appropriate.
		if (m_skillShots >= 20)
		{
			// The second argument is true only on the call that reaches exactly 20 and false on
			// every later call. For example, the 20th headshot passes true and the 21st passes
			// false. The other threshold checks in this class follow the same pattern.
			Achievements.UnlockAchievement(Achievements.eAcheivement.SURE_SHOT, m_skillShots == 20);
		}
		if (m_skillShots >= 50)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.EAGLE_EYES, m_skillShots == 50);
		}
	}

	public void		OnScientistSaved()
	{
		// Track number of scientists. 
		++m_savedScientists;

		// Check achievements as appropriate.
		if (m_savedScientists >= 5)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.LIBERATOR, m_savedScientists == 5);
		}
		if (m_savedScientists >= 25)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.SAVIOUR, m_savedScientists == 25);
		}
	}

	public void 	OnSoldiersEscorted(int numSoldiers)
	{
		// Track total number of vip soldiers escorted safely. 
		while (numSoldiers --> 0)
		{
			++m_escortedSoldiers;
		
			// Check achievements as appropriate.
			if(m_escortedSoldiers >= 5)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.PROTECTOR, m_escortedSoldiers == 5);
			}
			if(m_escortedSoldiers >= 25)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.GUARDIAN, m_escortedSoldiers == 25);
			}
		}
	}

	public void 	OnWeaponsInstallationFixed()
	{
		// Tracks total number of weapons installations fixed.
		++m_weaponsInstallationsFixed;
		
		// Check achievements as appropriate.
		if(m_weaponsInstallationsFixed >= 5)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.HANDYMAN, m_weaponsInstallationsFixed == 5);
		}
		if(m_weaponsInstallationsFixed >= 25)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.COLONEL_FIX_IT, m_weaponsInstallationsFixed == 25);
		}
	}

	public void 	OnEnemyKilled()
	{
		// Track number of enemies being eradicated. 
		++m_enemiesKilled;
		// The mission count is added to the stage total in OnMissionFinished, not here.
		++m_enemiesKilledThisMission;	// Track locally too.
		
		// Check achievements as appropriate.
		if(m_enemiesKilled >= 25)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.CADET, m_enemiesKilled == 25);
		}
		if(m_enemiesKilled >= 150)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.PRIVATE, m_enemiesKilled == 150);
		}
		if(m_enemiesKilled >= 500)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.CAPTAIN, m_enemiesKilled == 500);
		}
		if(m_enemiesKilled >= 2000)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.COMMANDO, m_enemiesKilled == 2000);
		}
	}

	public void 	OnMoneyEarned(int money)
	{
		// Track total sum of money earned.
		int oldMoneyValue = m_moneyEarned;
		m_moneyEarned += money;
		
		// The stage total receives the same amount, including any negative amount.
		m_moneyEarnedThisStage += money;	// Track money earned this stage.
		
		// Check achievements as appropriate.
		if(m_moneyEarned >= 500000 && oldMoneyValue < 500000)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.MONEY_BAGS, true);
		}
		
		
		// Track leaderboards.
		Leaderboards.Post(Leaderboards.eLeaderboard.CREDITS_EARNED, m_moneyEarned);
	}

	public void 	OnSpecialWeaponDeployed(DroneSpecialWeapon.eWeaponType weapon)
	{
		// Track usage.
		switch(weapon)
		{
		case	DroneSpecialWeapon.eWeaponType.SENTRY_GUN:
			{
				++m_sentryGunsDeployed;
				break;
			}

		case	DroneSpecialWeapon.eWeaponType.DROID:
			{
				++m_droidsDeployed;
				break;
			}

		case	DroneSpecialWeapon.eWeaponType.MISSILE_DRONE:
			{
				++m_missileDronesDeployed;
				break;
			}

		case	DroneSpecialWeapon.eWeaponType.DEFECTANT_DRONE:
			{
				++m_defectantDronesDeployed;
				break;
			}
			
		default:
			break;
		}


		
		// Check achievements as appropriate.
		if(m_sentryGunsDeployed >= 10 &&
		   m_droidsDeployed >= 10 &&
		   m_missileDronesDeployed >= 10 &&
		   m_defectantDronesDeployed >= 10)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.MASTER_AT_ARMS, false);
		}
	}

	public void 	OnGrenadeKill(int numKills)
	{
		// Track number of enemies killed by grenade. 
		while(numKills --> 0)
		{
			++m_grenadeKills;
			// Grenade kills are counted per mission but are not folded into any stage total.
			++m_grenadeKillsThisMission;	// Track stats locally for this mission.
			
			
			// Check achievements as appropriate.
			if(m_grenadeKills >= 50)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.GRENADIER, m_grenadeKills == 50);
			}
		}
	}

	public void 	OnMeleeKill()
	{
		// Track kills.
		++m_meleeKills;

		
		// Check achievements as appropriate.
		if(m_meleeKills >= 50)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.PUGILIST, m_meleeKills == 50);
		}
	}

	public void 	OnExplosionKill(int numKills)
	{
		// Track number of enemies killed by the environment.
		while(numKills --> 0)
		{
			++m_explosionkills;
			// Only this mission count, not the grenade one, feeds m_explosiveKillsThisStage at
			// mission end.
			++m_explosionkillsThisMission;	// Track stats locally for this mission.

			
			// Check achievements as appropriate.
			if(m_explosionkills >= 25)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.DESTROYER, m_explosionkills == 25);
			}
		}
	}

	public void 	OnSentryGunKill()
	{
		// Track kills.
		++m_sentryGunKills;

		
		// Check achievements as appropriate.
		if(m_sentryGunKills >= 100)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.GUNISHMENT, m_sentryGunKills == 100);
		}
	}

	public void 	OnMissileDroneKill(int numKills)
	{
		// Track kills.
		while(numKills --> 0)
		{
			++m_missileDroneKills;
			
			
			// Check achievements as appropriate.
			if(m_missileDroneKills >= 100)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.ARMAGEDDON, m_missileDroneKills == 100);
			}
		}
	}

	public void 	OnDefectantHit()
	{
		// Track number of successful defectant drone fires. 
		++m_defectantHit;
		
		
		// Check achievements as appropriate.
		if(m_defectantHit >= 100)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.FORSAKEN, m_defectantHit == 100);
		}
	}
	
	public void 	OnDroidKill()
	{
		// Track number of enemies killed with droids successfully fired during the game. 
		++m_droidKills;
		
		
		// Check achievements as appropriate.
		if(m_droidKills >= 100)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.ROLLING_THUNDER, m_droidKills == 100);
		}
	}

	public void		OnGunKill(string gunName)
	{
		// Track kill per gun.
		if(gunName.EndsWith("G18"))
		{
			// Track kill count.
			++m_g18Kills;
			
			// Check achievements.
			if(m_g18Kills >= 25)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.G18_MASTER, m_g18Kills == 25);
			}
		}
		else if(gunName.EndsWith("DesertEagle"))
		{
			// Track kill count.
			++m_desertEagleKills;
			
			// Check achievements.
			if(m_desertEagleKills >= 30)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.DESERT_EAGLE_MASTER, m_desertEagleKills == 30);
			}
		}
		else if(gunName.EndsWith("MiniUzi"))
		{
			// Track kill count.
			++m_uziKills;
			
			// Check achievements.
			if(m_uziKills >= 35)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.UZI_LOVER, m_uziKills == 35);
			}
		}
		else if(gunName.EndsWith("SPAS12"))
		{
			// Track kill count.
			++m_spas12Kills;
			
			// Check achievements.
			if(m_spas12Kills >= 40)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.SPAS12_MASTER, m_spas12Kills == 40);
			}
		}
		else if(gunName.EndsWith("Striker"))
		{
			// Track kill count.
			++m_aa12Kills;
			
			// Check achievements.
			if(m_aa12Kills >= 45)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.AA12_MASTER, m_aa12Kills == 45);
			}
		}
		else if(gunName.EndsWith("FAMAS"))
		{
			// Track kill count.
			++m_famasKills;
			
			// Check achievements.
			if(m_famasKills >= 40)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.FAMAS_MASTER, m_famasKills == 40);
			}
		}
		else if(gunName.EndsWith("AK47"))
		{
			// Track kill count.
			++m_ak47Kills;
			
			// Check achievements.
			if(m_ak47Kills >= 45)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.AK47_MASTER, m_ak47Kills == 45);
			}
		}
		else if(gunName.EndsWith("M4A1"))
		{
			// Track kill count.
			++m_m4a1Kills;
			
			// Check achievements.
			if(m_m4a1Kills >= 50)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.M4A1_MASTER, m_m4a1Kills == 50);
			}
		}
		else if(gunName.EndsWith("G36"))
		{
			// Track kill count.
			++m_g36Kills;
			
			// Check achievements.
			if(m_g36Kills >= 55)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.G36_MASTER, m_g36Kills == 55);
			}
		}
		else if(gunName.EndsWith("MG4"))
		{
			// Track kill count.
			++m_mg4Kills;
			
			// Check achievements.
			if(m_mg4Kills >= 60)
			{
				Achievements.UnlockAchievement(Achievements.eAcheivement.MG4_MASTER, m_mg4Kills == 60);
			}
		}
	}

	public void		OnShotsFired(int numBullets)
	{
		// Track total bullets fired.
		m_bulletsFiredThisMission += numBullets;
		
		
		// Track number of times we fire the gun.
		if(numBullets > 0)
		{
			++m_shotsFiredThisMission;
		}
	}

	public void		OnShotLanded()
	{
		// The count is clamped to shots fired so accuracy never exceeds 100. With 3 shots fired, a
		// fourth landed call leaves the count at 3.
		m_shotsLandedThisMission = Mathf.Min(m_shotsFiredThisMission, m_shotsLandedThisMission + 1);
	}


	public void 	OnSerialise(HashTableSerialiser profile)
	{
		// Each field is passed by ref under a string key, so Serialise can either read it or
		// assign it. Mission counters are not included.
		profile.Serialise("SkillShots", ref m_skillShots);
		profile.Serialise("SavedScientists", ref m_savedScientists);
		profile.Serialise("EscortedSoldiers", ref m_escortedSoldiers);
		profile.Serialise("WeaponsInstallationsFixed", ref m_weaponsInstallationsFixed);
		profile.Serialise("EnemiesKilled", ref m_enemiesKilled);
		profile.Serialise("MoneyEarned", ref m_moneyEarned);
		
		
		profile.Serialise("SentryGunsDeployed", ref m_sentryGunsDeployed);
		profile.Serialise("DroidsDeployed", ref m_droidsDeployed);
		profile.Serialise("MissileDronesDeployed", ref m_missileDronesDeployed);
		profile.Serialise("DefectantDronesDeployed", ref m_defectantDronesDeployed);
		
		
		profile.Serialise("GrenadeKills", ref m_grenadeKills);
		profile.Serialise("MeleeKills", ref m_meleeKills);
		profile.Serialise("Explosionkills", ref m_explosionkills);
		
		profile.Serialise("SentryGunKills", ref m_sentryGunKills);
		profile.Serialise("MissileDroneKills", ref m_missileDroneKills);
		profile.Serialise("DefectantHit", ref m_defectantHit);
		profile.Serialise("DroidKills", ref m_droidKills);
		
		
		profile.Serialise("G18Kills", ref m_g18Kills);
		profile.Serialise("DesertEagleKills", ref m_desertEagleKills);
		profile.Serialise("UziKills", ref m_uziKills);
		profile.Serialise("Spas12Kills", ref m_spas12Kills);
		profile.Serialise("AA12Kills", ref m_aa12Kills);
		profile.Serialise("FamasKills", ref m_famasKills);
		profile.Serialise("AK47Kills", ref m_ak47Kills);
		profile.Serialise("M4A1Kills", ref m_m4a1Kills);
		profile.Serialise("G36Kills", ref m_g36Kills);
		profile.Serialise("MG4Kills", ref m_mg4Kills);
		
		
		// @note This is now campaign stats!
		
		profile.Serialise("everythingBought", ref m_everythingBought);
		
		profile.Serialise("totalXPThisStage", ref m_totalXPThisStage);
		profile.Serialise("zompodsKilledThisStage", ref m_zompodsKilledThisStage);
		profile.Serialise("outbreaksClearedThisStage", ref m_outbreaksClearedThisStage);
		profile.Serialise("moneyEarnedThisStage", ref m_moneyEarnedThisStage);
		profile.Serialise("enemiesKilledThisStage", ref m_enemiesKilledThisStage);
		profile.Serialise("successfulMissionsThisStage", ref m_successfulMissionsThisStage);
		profile.Serialise("failedMissionsThisStage", ref m_failedMissionsThisStage);
		profile.Serialise("soldiersRecruitedThisStage", ref m_soldiersRecruitedThisStage);
		profile.Serialise("soldiersKIAThisStage", ref m_soldiersKIAThisStage);
		profile.Serialise("explosiveKillsThisStage", ref m_explosiveKillsThisStage);
		
		profile.Serialise("realtimePlayedThisStage", ref m_realtimePlayedThisStage);
		
		
		
		
		// After the fields are serialised, these achievements are unlocked again with false, based
		// on the money total and purchase flag as they stand at that point.
		if(m_moneyEarned >= 500000)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.MONEY_BAGS, false);
		}
		
		if(m_everythingBought == true)
		{
			Achievements.UnlockAchievement(Achievements.eAcheivement.PIMP_MY_ARSENAL, false);
		}
	}

	public void 	Reset()
	{
		// Clears the lifetime counters, then the stage counters through ResetCampaign. The mission
		// counters and m_missionStartTime are left for OnMissionStarted to clear.
		m_skillShots = 0;
		m_savedScientists = 0;
		m_escortedSoldiers = 0;
		m_weaponsInstallationsFixed = 0;
		m_enemiesKilled = 0;
		m_moneyEarned = 0;
		
		m_sentryGunsDeployed = 0;
		m_droidsDeployed = 0;
		m_missileDronesDeployed = 0;
		m_defectantDronesDeployed = 0;
		
		m_grenadeKills = 0;
		m_meleeKills = 0;
		m_explosionkills = 0;
		
		m_sentryGunKills = 0;
		m_missileDroneKills = 0;
		m_defectantHit = 0;
		m_droidKills = 0;
		
		m_g18Kills = 0;
		m_desertEagleKills = 0;
		m_uziKills = 0;
		m_spas12Kills = 0;
		m_aa12Kills = 0;
		m_famasKills = 0;
		m_ak47Kills = 0;
		m_m4a1Kills = 0;
		m_g36Kills = 0;
		m_mg4Kills = 0;

		m_everythingBought = false;
		
		
		
		
		ResetCampaign();
	}


	public void 	ResetCampaign()
	{		
		// Clears the stage scope only, so lifetime totals and achievement progress are kept.
		m_totalXPThisStage = 0;
		m_zompodsKilledThisStage = 0;
		m_outbreaksClearedThisStage = 0;
		m_moneyEarnedThisStage = 0;
		m_enemiesKilledThisStage = 0;
		m_successfulMissionsThisStage = 0;
		m_failedMissionsThisStage = 0;
		m_soldiersRecruitedThisStage = 0;
		m_soldiersKIAThisStage = 0;
		m_explosiveKillsThisStage = 0;
		m_realtimePlayedThisStage = 0;
	}


	public void 	OnXPEarnt(int amount)
	{
		// This is the only writer of the stage XP total; negative amounts subtract from it.
		m_totalXPThisStage += amount;
	}

	public int 	GetTotalXPEarntThisStage()
	{
		return m_totalXPThisStage;
	}


	public void 	OnEverythingBought()
	{
		// Passes true here, unlike the false used in OnSerialise, and sets the flag that
		// OnSerialise later checks.
		Achievements.UnlockAchievement(Achievements.eAcheivement.PIMP_MY_ARSENAL, true);
		m_everythingBought = true;

	}


	public void 	OnMissionStarted()
	{
		// Zeroes the counters that OnMissionFinished folds into the stage totals, so each mission
		// contributes only its own counts.
		m_bulletsFiredThisMission = 0;
		m_shotsFiredThisMission = 0;
		m_shotsLandedThisMission = 0;
		m_enemiesKilledThisMission = 0;
		m_grenadeKillsThisMission = 0;
		m_explosionkillsThisMission = 0;
		m_zompodsKilledThisMission = 0;
		
		// Time.time is scaled seconds since startup, so elapsed mission time is Time.time minus
		// GetMissionStartTime().
		m_missionStartTime = Time.time;
	}


	public void 	OnMissionFinished(bool isSuccess)
	{
		// Track leaderboards.
		Leaderboards.Post(Leaderboards.eLeaderboard.SKILL_SHOTS, m_skillShots);
		// These leaderboards receive lifetime totals, not values for this mission.
		Leaderboards.Post(Leaderboards.eLeaderboard.SCIENTISTS_SAVED, m_savedScientists);
		Leaderboards.Post(Leaderboards.eLeaderboard.SOLDIERS_ESCORTED, m_escortedSoldiers);
		Leaderboards.Post(Leaderboards.eLeaderboard.WEAPONS_INSTALLATIONS_REPAIRED, m_weaponsInstallationsFixed);
		Leaderboards.Post(Leaderboards.eLeaderboard.ENEMIES_KILLED, m_enemiesKilled);
		Leaderboards.Post(Leaderboards.eLeaderboard.EXPLOSIVE_KILLS, m_explosionkills);
		// Defectant hits are not part of the special weapon sum.
		Leaderboards.Post(Leaderboards.eLeaderboard.SPECIAL_WEAPON_KILLS, m_sentryGunKills + m_missileDroneKills + m_droidKills);
		
		
		// Update mission stats.
		m_enemiesKilledThisStage += m_enemiesKilledThisMission;
		m_zompodsKilledThisStage += m_zompodsKilledThisMission;
		m_explosiveKillsThisStage += m_explosionkillsThisMission;
		
		// Track number of successful missions.
		if(isSuccess == true)
		{
			++m_successfulMissionsThisStage;
		}
		// Track number of failed missions.
		else
		{
			++m_failedMissionsThisStage;
		}
	}
	
	public int GetExplosiveKillsThisMission()
	{
		return m_explosionkillsThisMission;
	}
	
	public int GetGrenadeKillsThisMission()
	{
		return m_grenadeKillsThisMission;
	}

	public int GetEnemiesKilledThisMission()
	{
		return m_enemiesKilledThisMission;
	}
	
	public int GetBulletsFiredThisMission()
	{
		return m_bulletsFiredThisMission;
	}
	

	public float GetShotAccuracy()
	{
		if(m_shotsFiredThisMission > 0)
		{
			// Returns the percentage of shots landed; for example, 3 landed out of 4 fired gives
			// 75. The guard returns 0 when no shots were fired instead of the NaN that 0/0 would
			// give.
			return (100f * m_shotsLandedThisMission) / m_shotsFiredThisMission;
		}
		return 0;
	}
	

	public float GetMissionStartTime()
	{
		return m_missionStartTime;
	}


	public int GetSuccessfulMissionsThisStage()
	{
		return m_successfulMissionsThisStage;
	}

	public int GetFailedMissionsThisStage()
	{
		return m_failedMissionsThisStage;
	}

	public int GetZompodsKilledThisStage()
	{
		return m_zompodsKilledThisStage;
	}

	public int GetOutbreaksCleared()
	{
		// Returns the stage count, which ResetCampaign clears.
		return m_outbreaksClearedThisStage;
	}

	public float GetRealtimePlayedThisStage()
	{
		// Returns the seconds accumulated by Update while a stage was in progress.
		return m_realtimePlayedThisStage;
	}
	
	public int GetMoneyEarntThisStage()
	{
		return m_moneyEarnedThisStage;
	}
	
	public int GetExplosiveKillsThisStage()
	{
		return m_explosiveKillsThisStage;
	}
	
	public int GetEnemiesKilledThisStage()
	{
		return m_enemiesKilledThisStage;
	}
}
