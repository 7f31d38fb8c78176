/*
 * Holds the premium-currency (gold) prices and starting amounts, and turns them into costs. Fixed
 * prices sit in plain fields. Level-, count- or index-based prices come from normalised curves
 * that are evaluated and truncated to int. OnSaveTweaks and OnLoadTweaks write and read the
 * tunable values under a "ZomberryParams" profile path. WriteValues dumps the same tables to a CSV
 * log, and other code reads them through the static Instance.
 */
using UnityEngine;


public class ZomberryParams : MonoBehaviour
{
	[System.Serializable]
	public class PremiumEquipment
	{
		public string m_equipmentID;
		public int m_gold = 1;

		/// <summary>
		/// Nests both fields under varName by pushing that path first and popping it afterwards, so
		/// several entries can share field names.
		/// </summary>
		public void WriteToProfile(string varName, SaveProfileUtil profile)
		{
			profile.PushPath(varName);

			profile.SerialiseValue("m_equipmentID", ref m_equipmentID);
			profile.SerialiseValue("m_gold", ref m_gold);

			profile.PopPath();
		}
		
		/// <summary>
		/// Mirrors WriteToProfile with the same path and keys. The ref arguments let the load
		/// helper overwrite the fields.
		/// </summary>
		public void ReadFromProfile(string varName, LoadProfileUtil profile)
		{
			profile.PushPath(varName);

			profile.SerialiseValue("m_equipmentID", ref m_equipmentID);
			profile.SerialiseValue("m_gold", ref m_gold);

			profile.PopPath();
		}
	}
	

	/// <summary>
	/// Base price by recruit index. Indexes past the end reuse the last entry.
	/// </summary>
	public int[] m_premiumRecruitBaseCost = new int[] {5, 10};
	
	public NormalisedAnimationCurve m_premiumSoldierPerLevel = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_deadSoldierPerLevel = new NormalisedAnimationCurve();
	
	public int m_healSoldierOnHelicopter = 10;
	
	public int m_healSoldierAtBase = 5;
	
	public NormalisedAnimationCurve m_finishTowerBuildPerActiveTower = new NormalisedAnimationCurve();
	
	public PremiumEquipment[] m_premiumEquipment = new PremiumEquipment[0];
	
	public NormalisedAnimationCurve m_upgradeEquipmentPerUnlock = new NormalisedAnimationCurve();
	
	public NormalisedAnimationCurve m_unlockCostPerWeapon = new NormalisedAnimationCurve();

	public int m_fillAccelerationBarCost = 20;
	
	public int m_fillHeloicopterFuelCost = 5;
	
	public int m_goldForAmmoRefill = 2;
	public int m_goldForGrenadesRefill = 2;
	
	public int m_goldAtStart = 5;
	public int m_goldAtStageComplete = 1;

	static ZomberryParams g_instance = null;
	public static ZomberryParams Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}

	#region SAVABLE
	void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("ZomberryParams");
		
		profile.SerialiseValue("m_premiumRecruitBaseCost", ref m_premiumRecruitBaseCost);
		profile.SerialiseValue("m_healSoldierOnHelicopter", ref m_healSoldierOnHelicopter);
		profile.SerialiseValue("m_healSoldierAtBase", ref m_healSoldierAtBase);
		
		m_premiumSoldierPerLevel.SaveToProfile("m_premiumSoldierPerLevel", profile);
		m_deadSoldierPerLevel.SaveToProfile("m_deadSoldierPerLevel", profile);
		m_finishTowerBuildPerActiveTower.SaveToProfile("m_finishTowerBuildPerActiveTower", profile);
		m_upgradeEquipmentPerUnlock.SaveToProfile("m_upgradeEquipmentPerUnlock", profile);
		m_unlockCostPerWeapon.SaveToProfile("m_unlockCostPerWeapon", profile);
		
		// The array is stored as a length key followed by one sub-path per entry
		// ("PremiumEquipment0", "PremiumEquipment1", …), which OnLoadTweaks reads back in the same
		// form.
		profile.AddInt("m_premiumEquipment.Length", m_premiumEquipment.Length);
		for(int i = 0; i < m_premiumEquipment.Length; ++i)
		{
			m_premiumEquipment[i].WriteToProfile("PremiumEquipment" + i, profile);
		}
		
		profile.SerialiseValue("m_fillAccelerationBarCost", ref m_fillAccelerationBarCost);
		profile.SerialiseValue("m_fillHeloicopterFuelCost", ref m_fillHeloicopterFuelCost);
		
		profile.SerialiseValue("m_goldForAmmoRefill", ref m_goldForAmmoRefill);
		profile.SerialiseValue("m_goldForGrenadesRefill", ref m_goldForGrenadesRefill);
		
		profile.SerialiseValue("m_goldAtStart", ref m_goldAtStart);
		profile.SerialiseValue("m_goldAtStageComplete", ref m_goldAtStageComplete);
		
		
		profile.PopPath();
	}
	
	void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("ZomberryParams");
		
		profile.SerialiseValue("m_premiumRecruitBaseCost", ref m_premiumRecruitBaseCost);
		profile.SerialiseValue("m_healSoldierOnHelicopter", ref m_healSoldierOnHelicopter);
		profile.SerialiseValue("m_healSoldierAtBase", ref m_healSoldierAtBase);
		
		m_premiumSoldierPerLevel.LoadFromProfile("m_premiumSoldierPerLevel", profile);
		m_finishTowerBuildPerActiveTower.LoadFromProfile("m_finishTowerBuildPerActiveTower", profile);
		m_upgradeEquipmentPerUnlock.LoadFromProfile("m_upgradeEquipmentPerUnlock", profile);
		m_unlockCostPerWeapon.LoadFromProfile("m_unlockCostPerWeapon", profile);
		
		// Rebuilds the array from the stored length, with 0 as the fallback value, replacing
		// whatever the inspector had set.
		int equipLength = profile.GetInt("m_premiumEquipment.Length", 0);
		m_premiumEquipment = new PremiumEquipment[equipLength];
		for(int i = 0; i < equipLength; ++i)
		{
			m_premiumEquipment[i] = new PremiumEquipment();
			m_premiumEquipment[i].ReadFromProfile("PremiumEquipment" + i, profile);
		}
		
		profile.SerialiseValue("m_fillAccelerationBarCost", ref m_fillAccelerationBarCost);
		profile.SerialiseValue("m_fillHeloicopterFuelCost", ref m_fillHeloicopterFuelCost);
		
		profile.SerialiseValue("m_goldForAmmoRefill", ref m_goldForAmmoRefill);
		profile.SerialiseValue("m_goldForGrenadesRefill", ref m_goldForGrenadesRefill);
		
		profile.SerialiseValue("m_goldAtStart", ref m_goldAtStart);
		profile.SerialiseValue("m_goldAtStageComplete", ref m_goldAtStageComplete);
		
		profile.PopPath();
	}

	/// <summary>
	/// Returns the price of the first entry whose ID matches, or 0 when no entry matches.
	/// </summary>
	public int GetEquipmentCost(string equipID)
	{
		foreach(PremiumEquipment equip in m_premiumEquipment)
		{
			if(equipID == equip.m_equipmentID)
			{
				return equip.m_gold;
			}
		}
		
		return 0;
	}
	#endregion	
	
	# region GENERATION
	/// <summary>
	/// Example with the default {5, 10}: index 0 costs 5 plus the level curve, and index 3 clamps
	/// to index 1, costing 10 plus the curve value. The curve value is truncated toward zero before
	/// adding.
	/// </summary>
	public int GetPremiumRecruitCost(int index, int level)
	{
		// clamp to final index of cost array
		return m_premiumRecruitBaseCost[Mathf.Min(index, m_premiumRecruitBaseCost.Length - 1)] + (int)m_premiumSoldierPerLevel.Evaluate(level);
	}
	
	public int GetKilledSoldierCost(int level)
	{
		return (int)m_deadSoldierPerLevel.Evaluate(level);
	}
	
	public int GetHealSoldierAtBaseCost(int level)
	{
		// Healing never costs more than reviving a dead soldier of the same level. If the revive
		// curve gives 3 at a level, healing at base costs 3 rather than 5.
		return Mathf.Min(m_healSoldierAtBase, GetKilledSoldierCost(level));
	}
	
	public int GetHealSoldierOnHelicopterCost(int level)
	{
		return Mathf.Min(m_healSoldierOnHelicopter, GetKilledSoldierCost(level));
	}
	
	public int GetTowerBuildCost()
	{
		// The cost grows with the number of towers already active, as read from the tower
		// controller when called.
		return (int)m_finishTowerBuildPerActiveTower.Evaluate( TowerLocationDataController.Instance().GetNumActiveTowers() );
	}
	
	public int GetUpgradeEquipmentCost(int unlockIndex)
	{
		return (int)m_upgradeEquipmentPerUnlock.Evaluate(unlockIndex);
	}
	
	public int GetUnlockWeaponCost(int weaponNumber)
	{
		return (int)m_unlockCostPerWeapon.Evaluate(weaponNumber);
	}
	
	public void WriteValues(CSVLogger logger)
	{
		m_premiumSoldierPerLevel.WriteValues(logger, "Premium Soldier Gold Cost", "Level", "Gold");
		
		m_deadSoldierPerLevel.WriteValues(logger, "Revive Dead Soldier", "Level", "Gold");
		
		logger.WriteLine(string.Empty);
		
		logger.WriteLine("Gold to heal Soldier on Chopper, " + m_healSoldierOnHelicopter);
		logger.WriteLine("Gold to heal Soldier at Base, " + m_healSoldierAtBase);
		
		m_finishTowerBuildPerActiveTower.WriteValues(logger, "Finish Tower Gold Cost", "Active Towers", "Gold");
		
		m_upgradeEquipmentPerUnlock.WriteValues(logger, "Instant Upgrade Weapon", "Upgrade Number", "Gold");
		
		m_unlockCostPerWeapon.WriteValues(logger, "Instant Research New Weapon", "Unlock Number", "Gold");
		
		logger.WriteLine("Gold To Refuel Helicopter, " + m_fillHeloicopterFuelCost);
		logger.WriteLine("Gold To Fill Acceleration Bar, " + m_fillAccelerationBarCost);
		logger.WriteLine("Gold For Ammo Refill, " + m_goldForAmmoRefill);
		logger.WriteLine("Gold For Grenades Refill, " + m_goldForGrenadesRefill);
		

		logger.WriteLine(string.Empty);
		
		logger.WriteLine("Gold to start, " + m_goldAtStart);
		logger.WriteLine("Gold for stage complete, " + m_goldAtStageComplete);
	}
	#endregion
}
