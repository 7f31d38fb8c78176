/*
 * Gathers the outcome of a finished mission and later applies it to the persistent game data.
 * MissionFinished stores the mode results and extraction flag, and picks success or failure music.
 * Only when a local soldier controller exists does it build one SoldierResult per soldier through
 * AddSoldierResult and log an analytics event. ApplyResults must come afterwards: it writes each
 * soldier's health and ammo back, reports deaths to the roster, applies mode rewards on success,
 * then clears both CurrentMissionSetup and itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurrentMissionResults : MonoBehaviour
{
	[System.Serializable]
	public class SoldierResult
	{
		public SoldierData m_soldier;
		public float m_health;
		public float m_healthLoss;
		public float m_recoveryBonus;
		public int m_xp;
		public int m_numGrenades;
		public int m_primaryAmmo;
		public int m_secondaryAmmo;
	}

	public ModeResults m_modeResults;
	public bool m_teamExtracted = true;
	/// <summary>
	/// The 4 is only the starting capacity; AddSoldierResult appends without limit.
	/// </summary>
	public List<SoldierResult> m_soldierResults = new List<SoldierResult>(4);

	SecureInt m_researchPickups = 0;
	SecureInt m_creditPickups = 0;
	SecureInt m_zomberryPickups = 0;
	SecureInt m_warPointsPickups = 0;

	/// <summary>
	/// Set by the most recent Awake and null before any Awake has run.
	/// </summary>
	static CurrentMissionResults g_instance = null;
	public static CurrentMissionResults Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void ApplyResults()
	{
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		// It is essential that we apply soldier results first since some mission results involve applying some soldier related XP rewards
		// that will need to be able to level up any soldiers that are leveling up
		int numAliveSoldiers = 0;
		foreach (SoldierResult result in m_soldierResults)
		{
			// AddSoldierResult capped the bonus at the headroom to full health, so the sum stays
			// at or below 1; e.g. health 0.4 with bonus 0.3 gives 0.7, and the clamp floors a
			// negative sum at 0.
			float health = Mathf.Clamp01(result.m_health + result.m_recoveryBonus);
			result.m_soldier.MissionFinished(health, result.m_numGrenades, result.m_primaryAmmo, result.m_secondaryAmmo);
			// Death is judged on the raw health before the recovery bonus, so a soldier at -0.1 is
			// reported killed whatever bonus they have.
			if (result.m_health < 0 || result.m_soldier.IsPremiumFinished() == true)
			{
				SoldierRoster.Instance().SoldierKilled(result.m_soldier);
			}
			else
			{
				numAliveSoldiers++;
			}

		}

		// Mode rewards and the location's MissionFinished run only when the globe has locations
		// and IsSuccess holds; soldier results are applied either way.
		if (GlobeDataController.Instance().GetLocations().Count > 0 && IsSuccess() == true)
		{
			m_modeResults.ApplyResults(m_teamExtracted);

			GlobeLocationData locationData = setup.GetLocation();
			locationData.MissionFinished();
		}

		// After this, m_modeResults is null, so IsSuccess reports true and GetRewardPercentage 1.0
		// until the next MissionFinished.
		setup.Clear();
		Clear();
	}

	public void Clear()
	{
		m_modeResults = null;
		m_soldierResults.Clear();

		m_researchPickups = 0;
		m_creditPickups = 0;
		m_zomberryPickups = 0;
		m_warPointsPickups = 0;
	}

	public void MissionFinished(ModeResults modeResults, bool teamExtracted)
	{
		m_modeResults = modeResults;
		m_teamExtracted = teamExtracted;

		if (IsSuccess() == true)
		{
			MusicManager.Instance().OnSuccessfullMission();
		}
		else
		{
			MusicManager.Instance().OnFailedMission();
		}

		//Only log analytics event if player did take part in mission
		if (LocalSoldierController.Instance() != null)
		{
			// Track event
			var dic = AnalyticsTracker.Instance().GetParamsDictionary();
			dic.Add("MissionSuccessful", IsSuccess().ToString());
			dic.Add("TeamExtracted", m_teamExtracted.ToString());
			dic.Add("ModeResult", m_modeResults.GetResult(CurrentMissionSetup.Instance().IsUnlockMission()).ToString());
			dic.Add("RewardPercentage", m_modeResults.GetRewardPercentage().ToString());
			RepairResults repair = m_modeResults as RepairResults;
			if (repair != null)
			{
				dic.Add("Repaired", repair.m_numRepaired + "/" + repair.m_numInstallations);
			}
			RescueResults rescue = m_modeResults as RescueResults;
			if (rescue != null)
			{
				dic.Add("Rescued", rescue.m_numSaved + "/" + rescue.m_numCivilians);
			}

			//Calculate max and total damage caused
			LocalSoldierController localSoldierController = LocalSoldierController.Instance();
			int numSoldiers = LocalSoldierController.Instance().GetNumSoldiers();
			float maxDamageCaused = 0.0f;
			for (int i = 0; i < numSoldiers; i++)
			{
				LocalPlayer player = localSoldierController.GetSoldier(i);
				maxDamageCaused = Mathf.Max(maxDamageCaused, player.GetTotalDamageCausedToEnemies());
			}
			dic.Add("MaxDamageCaused", maxDamageCaused.ToString());
			float totalDamageCaused = 0.0f;
			// Each soldier's counted damage is at least half the squad's best; e.g. damages 100
			// and 30 give a max of 100, counted values 100 and 50, and a total of 150.
			float[] damageToBeRewarded = new float[numSoldiers];
			for (int i = 0; i < numSoldiers; i++)
			{
				LocalPlayer player = localSoldierController.GetSoldier(i);
				damageToBeRewarded[i] = Mathf.Max(maxDamageCaused * 0.5f, player.GetTotalDamageCausedToEnemies());
				totalDamageCaused += damageToBeRewarded[i];
			}
			dic.Add("TotalDamageCaused", totalDamageCaused.ToString());

			float totalHealthLost = 0.0f;
			for (int i = 0; i < numSoldiers; i++)
			{
				// Health lost is the SoldierData health minus the health left in play, summed over
				// the squad.
				float maxHealth = localSoldierController.GetSoldier(i).GetSoldierData().GetHealth();
				float healthLeft = localSoldierController.GetSoldierHealth(i).GetHealth();
				totalHealthLost += maxHealth - healthLeft;
			}

			int collectedXP = 0;
			for (int i = 0; i < numSoldiers; i++)
			{
				LocalPlayer player = localSoldierController.GetSoldier(i);
				Health soldierHealth = localSoldierController.GetSoldierHealth(i);
				LocalGrenadeLauncher grenadeLauncher = localSoldierController.GetSoldierGrenades(i);
				PlayerGunManager gunManager = player.GetGunManager();
				int gainedXP = player.GetXpEarnt();
				collectedXP += gainedXP;

				// These need to be remaining clip bullets + spare bullets
				int numPrimaryBullets = gunManager.GetAmmo(0) + gunManager.GetSpareAmmo(0);
				int numSecondaryBullets = gunManager.GetAmmo(1) + gunManager.GetSpareAmmo(1);

				float recoveredHealth = soldierHealth.m_endOfLevelRecovery;

				// This is the only call of AddSoldierResult in this class, so without a local
				// soldier controller the result list stays empty and ApplyResults updates no
				// soldiers.
				AddSoldierResult(player.GetSoldierData(), soldierHealth.GetHealth(), gainedXP, grenadeLauncher.GetAmmo(), numPrimaryBullets, numSecondaryBullets, recoveredHealth);

				// Per soldier event
				dic.Add("Soldier_" + (i + 1) + "_Name", player.GetSoldierData().GetName());
				dic.Add("Soldier_" + (i + 1) + "_Level", player.GetSoldierData().GetLevel().ToString());
				dic.Add("Soldier_" + (i + 1) + "_Health", soldierHealth.GetHealth().ToString());
				dic.Add("Soldier_" + (i + 1) + "_PrimaryWeapon", player.GetSoldierData().GetPrimaryWeaponID());
				dic.Add("Soldier_" + (i + 1) + "_SecondaryWeapon", player.GetSoldierData().GetSecondaryWeaponID());
				dic.Add("Soldier_" + (i + 1) + "_XPEarnt", gainedXP.ToString());
				dic.Add("Soldier_" + (i + 1) + "_GrenadesRemaining", grenadeLauncher.GetAmmo().ToString());
			}
			Debug.LogWarning("collectedXP=" + collectedXP + " totalDamageCaused=" + totalDamageCaused);
			dic.Add("CollectedXP", collectedXP.ToString());

			dic.Add("ResearchPickups", m_researchPickups.ToString());
			dic.Add("CreditPickups", m_creditPickups.ToString());
			dic.Add("GoldPickups", m_zomberryPickups.ToString());
			dic.Add("WarPointPickups", m_warPointsPickups.ToString());

			AnalyticsTracker.Instance().LogEvent("MissionResults", dic);

			// These run only inside the local-controller branch, so a mission without one updates
			// no stats or achievements.
			StatsAndAchievements.Instance().OnMissionComplete(collectedXP, numSoldiers, totalHealthLost, IsSuccess());
			StatsData.Instance().OnMissionFinished(IsSuccess());
		}

	}

	public void AddSoldierResult(SoldierData soldier, float newHealth, int gainedXP, int numGrenades, int primaryAmmo, int secondaryAmmo, float recoveredHealth)
	{
		SoldierResult result = new SoldierResult();

		if (soldier.IsPremium())
		{
			// Premium soldiers never leave with less than 0.75 health; e.g. 0.2 becomes 0.75,
			// while 0.9 stays 0.9.
			newHealth = Mathf.Max(0.75f, newHealth);

			if (soldier.IsDead() == true)
			{
				// In the unfortunate case the squad leader died - reset them to 75% health
				soldier.ReviveSoldier();
				soldier.SetHealth(newHealth);
			}
		}

		result.m_soldier = soldier;
		result.m_health = newHealth;
		// Recovery is capped at the headroom to full health; e.g. new health 0.4 with 0.8
		// recovered keeps only 0.6.
		recoveredHealth = Mathf.Min(recoveredHealth, 1.0f - newHealth);
		result.m_recoveryBonus = Mathf.Clamp01(recoveredHealth);
		// Loss is measured against the health SoldierData holds now, net of recovery; e.g. 0.9
		// held, 0.5 now and 0.2 recovered gives 0.2, and anything below zero becomes 0.
		result.m_healthLoss = Mathf.Max(soldier.GetHealth() - newHealth - recoveredHealth, 0.0f);
		result.m_xp = gainedXP;
		result.m_numGrenades = numGrenades;
		result.m_primaryAmmo = primaryAmmo;
		result.m_secondaryAmmo = secondaryAmmo;

		m_soldierResults.Add(result);
	}

	public bool IsSuccess()
	{
		// A null ModeResults counts as success; otherwise any result but FAILED does, with the
		// unlock-mission flag passed through to GetResult.
		return m_modeResults == null || m_modeResults.GetResult(CurrentMissionSetup.Instance().IsUnlockMission()) != eModeResult.FAILED;
	}

	public float GetRewardPercentage()
	{
		if (m_modeResults == null)
		{
			return 1.0f;
		}
		return m_modeResults.GetRewardPercentage();
	}

	public float GetSoldierHealthLoss()
	{
		float total = 0.0f;
		for (int i = 0; i < m_soldierResults.Count; i++)
		{
			total += m_soldierResults[i].m_healthLoss;
		}
		return total;
	}

	public bool HasPickedUpReward()
	{
		return m_creditPickups > 0 || m_zomberryPickups > 0 || m_researchPickups > 0 || m_warPointsPickups > 0;
	}

	public int GetNumSoldiers()
	{
		return m_soldierResults.Count;
	}

	public void OnCreditsPickup()
	{
		m_creditPickups++;
	}

	public void OnResearchPickup()
	{
		m_researchPickups++;
	}

	public int GetCreditPickupsFound()
	{
		return m_creditPickups;
	}

	public int GetResearchPickupsFound()
	{
		return m_researchPickups;
	}

	public int GetCreditsFromPickups()
	{
		// Converts the count to an amount; e.g. 3 pickups at 50 credits each gives 150.
		return m_creditPickups * MetaGameParams.Instance().m_creditsPerPickup;
	}

	public int GetResearchPointsFromPickups()
	{
		return m_researchPickups * MetaGameParams.Instance().m_researchPointsPerPickup;
	}
}
