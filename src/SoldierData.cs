/*
 * Holds one soldier's saved state: identity, level and five trainable stats, location, health, XP,
 * premium mission count, and the guns and grenades carried. Serialise both saves and loads this
 * state through a HashTableSerialiser. Each owned gun goes through the nested OwnedGun converters,
 * and each stat is stored under its own pushed key. Init sets up a new soldier, spreading its
 * start level over the stats and giving it starting guns. Outside callers drive location changes,
 * healing over elapsed time, XP awards and stat upgrades. Each upgrade raises the soldier level
 * and sends the OnSoldierLevelledUp signal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoldierData : MonoBehaviour {
	
	string m_name = string.Empty;
	int m_level = 1;
	int m_id = -1;
	int m_modelId = 1;
	int m_outpostLocationID = -1;
	bool m_higherLevelledRecruit = false;
	/// <summary>
	/// -1 marks a soldier who is not premium; 0 or more is the number of premium missions left, and
	/// 0 counts as finished.
	/// </summary>
	int m_premiumMissions = -1;

	/// <summary>
	/// A gun the soldier owns, with its ammo. Ammo is kept in whole clips within the gun's minimum
	/// and maximum, and the Equipment is looked up from the ID rather than saved.
	/// </summary>
	[System.Serializable]
	public class OwnedGun {
		int m_ammo = 0;
		Equipment m_equipment = null;
		string m_equipmentID = string.Empty;

		/// <summary>
		/// The gun ID must resolve in EquipmentDatabase, because its GunStats are read straight
		/// away to take the start ammo, which CheckMinimumAmmo then rounds and clamps.
		/// </summary>
		public OwnedGun(string gunID) {
			m_equipmentID = gunID;
			m_equipment = EquipmentDatabase.Instance().FindEquipment(gunID);
			GunStats gunStats = m_equipment.GetComponent<GunStats>();
			m_ammo = gunStats.GetStartAmmo();
			CheckMinimumAmmo();
		}

		/// <summary>
		/// Left empty for Read, which fills the fields through Serialise; the equipment stays null
		/// until then.
		/// </summary>
		public OwnedGun() {
		}

		/// <summary>
		/// Converter passed to SerialiseList for saving: turns one OwnedGun into a Hashtable.
		/// </summary>
		public static object Write(object obj) {
			HashTableWriter writer = new HashTableWriter();
			((OwnedGun)obj).Serialise(writer);
			return writer.GetHashtable();
		}

		/// <summary>
		/// Converter for loading: builds an empty gun and fills it from the Hashtable.
		/// </summary>
		public static OwnedGun Read(object obj) {
			HashTableReader reader = new HashTableReader(obj as Hashtable);
			OwnedGun gun = new OwnedGun();
			gun.Serialise(reader);
			return gun;

		}

		/// <summary>
		/// Runs for both reading and writing. Afterwards the equipment is looked up again from the
		/// ID, so a loaded gun gets its Equipment back, and the loaded ammo is rounded to clips and
		/// clamped again.
		/// </summary>
		public void Serialise(HashTableSerialiser profile) {
			profile.Serialise("m_equipmentID", ref m_equipmentID);
			profile.Serialise("m_ammo", ref m_ammo);
			m_equipment = EquipmentDatabase.Instance().FindEquipment(m_equipmentID);
			CheckMinimumAmmo();
		}

		public string GetEquipmentID() {
			return m_equipmentID;
		}

		public Equipment GetEquipment() {
			return m_equipment;
		}

		public int GetClipSize() {
			GunStats gunStats = m_equipment.GetComponent<GunStats>();
			return gunStats.GetClipSize();
		}

		//Buying more than the minimum ammo puts you into increments of clip ammo, as opposed to amounts like 352.
		public void CheckMinimumAmmo() {
			GunStats equipmentStats = m_equipment.GetComponent<GunStats>();
			int clipSize = equipmentStats.GetClipSize();
			// Example: with a clip size of 30, 352 rounds gives floor(352/30) = 11 clips, so 330
			// rounds. The clamp then keeps that between the gun's minimum and maximum ammo.
			int numClips = Mathf.FloorToInt((float)m_ammo / (float)clipSize);
			m_ammo = clipSize * numClips;
			m_ammo = Mathf.Clamp(m_ammo, equipmentStats.GetMinimumAmmo(), equipmentStats.GetMaxAmmo());
		}

		public void SetAmmo(int ammo) {
			m_ammo = ammo;
			CheckMinimumAmmo();
		}

		/// <summary>
		/// Unlike SetAmmo, this only clamps, so the total can land between clip multiples.
		/// </summary>
		public void AddAmmo(int ammo) {
			GunStats equipmentStats = m_equipment.GetComponent<GunStats>();
			m_ammo = Mathf.Clamp(m_ammo+ammo, equipmentStats.GetMinimumAmmo(), equipmentStats.GetMaxAmmo());
		}

		public int GetAmmo() {
			return m_ammo;
		}

	}

	/// <summary>
	/// Indexed by casting an eSoldierStat to int and filled in Awake.
	/// </summary>
	SoldierStat[] m_stats = new SoldierStat[5];
	/// <summary>
	/// INVALID means no stat is selected for training.
	/// </summary>
	eSoldierStat m_upgradingStat = eSoldierStat.INVALID;
	/// <summary>
	/// CurrentTime value at which healing was last applied; ApplyTimeLapse heals by the seconds
	/// since then.
	/// </summary>
	double m_lastHealTime = -1.0;
	/// <summary>
	/// 1.0 is full health. Lower values heal over time while at base, at HQ or assigned to a
	/// helicopter.
	/// </summary>
	float m_health = 1.0f;
	float m_trainingTime = 0.0f;
	eSoldierLocation m_location = eSoldierLocation.AT_BASE;
	SecureInt m_xpAvailable = 0;
	int m_totalXPSpent = 0;
	int m_helicopterID = -1;
	bool m_assignedToMission = true;
	bool m_isDead = false;

	string m_primaryWeapon = "MP5";
	string m_secondaryWeapon = "G18";
	List<OwnedGun> m_ownedGuns = new List<OwnedGun>(16);
	string m_defaultGrenade = "StandardGrenade";
	string m_grenade = "StandardGrenade";
	SecureInt m_numGrenades = 2;

	int m_numEnemiesKilled = 0;

	void Awake() {
		for(int i=0; i<m_stats.Length; i++) {
			// Each stat comes from a child named after enum values 0 to 4, so those children must
			// carry exactly those names.
			m_stats[i] = GameObjectUtils.GetChildComponent<SoldierStat>(transform, ((eSoldierStat)i).ToString(), true);
		}
	}

	/// <summary>
	/// One call saves or loads, depending on the serialiser passed, because every field goes
	/// through a ref or a returned value. The key strings are what gets stored, not the field
	/// names: the helicopter ID lives under m_helicopterIndex and the gun list under ownedGuns.
	/// </summary>
	public void Serialise(HashTableSerialiser profile) {

		profile.Serialise("m_name", ref m_name);
		profile.Serialise("m_level", ref m_level);
		profile.Serialise("m_id", ref m_id);
		profile.Serialise("m_outpostLocationID", ref m_outpostLocationID);
		profile.Serialise("m_higherLevelledRecruit", ref m_higherLevelledRecruit);
		profile.Serialise("m_premiumMissions", ref m_premiumMissions);
		m_upgradingStat = (eSoldierStat)(int)profile.SerialiseEnum("m_upgradingStat", m_upgradingStat);
		profile.Serialise("m_trainingTime", ref m_trainingTime);
		profile.Serialise("m_lastHealTime", ref m_lastHealTime);
		profile.Serialise("m_health", ref m_health);
		m_location = (eSoldierLocation)(int)profile.SerialiseEnum("m_location", m_location);
		m_xpAvailable.Serialise("m_xpAvailable", profile);
		profile.Serialise("m_totalXPSpent", ref m_totalXPSpent);
		profile.Serialise("m_helicopterIndex", ref m_helicopterID);
		profile.Serialise("m_assignedToMission", ref m_assignedToMission);
		profile.Serialise("m_primaryWeapon", ref m_primaryWeapon);
		profile.Serialise("m_secondaryWeapon", ref m_secondaryWeapon);
		profile.Serialise("m_defaultGrenade", ref m_defaultGrenade);
		profile.Serialise("m_grenade", ref m_grenade);
		m_numGrenades.Serialise("m_numGrenades", profile);
		profile.Serialise("m_numEnemiesKilled", ref m_numEnemiesKilled);
		m_ownedGuns = profile.SerialiseList<OwnedGun>("ownedGuns", m_ownedGuns, OwnedGun.Read, OwnedGun.Write);
		profile.Serialise("m_modelId", ref m_modelId);
		profile.Serialise("m_isDead", ref m_isDead);

		foreach(SoldierStat stat in m_stats) {
			// Each stat is scoped under the soldier ID joined to the stat type name. On load, m_id
			// must be read before this loop, and the earlier line does that.
			profile.Push(m_id+""+stat.m_type.ToString());
			stat.Serialise(profile);
			profile.Pop();
		}

		//Sanity check - can't have no gun
		if(!IsGunOwned(m_primaryWeapon)) {
			// If the equipped gun is missing from the owned list, a fresh copy with start ammo is
			// added. This lets later lookups, such as the ammo update in MissionFinished, find it.
			BuyGun(m_primaryWeapon);
		}

		//Sanity check - can't have no gun
		if(!IsGunOwned(m_secondaryWeapon)) {
			BuyGun(m_secondaryWeapon);
		}
	}

	/// <summary>
	/// Recruits start in RECRUIT and others at HQ. The model ID is 1, 2 or 3, because the upper
	/// bound of the integer Random.Range is exclusive.
	/// </summary>
	public void Init(string name, int id, int startLevel, bool isRecruit) {
		m_name = name;
		m_id = id;
		m_level = startLevel;

		m_outpostLocationID = -1;
		m_isDead = false;
		m_modelId = Random.Range(1, 4);

		if(isRecruit) {
			m_location = eSoldierLocation.RECRUIT;
		} else {
			m_location = eSoldierLocation.AT_HQ;
		}

		NormalisedAnimationCurve[] curves = SoldierRoster.Instance().m_xpCostCurves;

		//Go through all the stats and pick out some random curves
		List<int> curveIndices = new List<int>(m_stats.Length);

		//Make sure all the curves are used
		for(int i=0; i<curves.Length; i++) {

			// Every curve index goes in once, then the pool is padded with random indices up to
			// the stat count. With 3 curves and 5 stats the pool is 0, 1, 2 plus two random picks,
			// so each curve lands on at least one stat.
			curveIndices.Add(i);
		}

		//Pad out the curve numbet
		while(curveIndices.Count < m_stats.Length) {

			curveIndices.Add(Random.Range(0, curves.Length));
		}

		//Give each stat a starting level
		foreach(SoldierStat stat in m_stats) {
			// Draws without replacement. If there are more curves than stats, the leftover indices
			// go unused.
			int index = Random.Range(0, curveIndices.Count);
			stat.Init(curveIndices[index]);
			curveIndices.RemoveAt(index);
		}

		//Quick and dirty brute force hack!
		if(startLevel > 0) {
			// Spreads startLevel over the stats so their levels sum to it. For 12 with 5 stats:
			// 12/5 = 2, minus one gives 1 per stat, and the remaining 7 go one at a time to random
			// stats. For 3, the share drops to 0 and all 3 are placed randomly.
			int levelPerStat = (startLevel/m_stats.Length);
			//Reduce level to allow for random distribution
			levelPerStat--;
			levelPerStat = Mathf.Max(0, levelPerStat);

			int remainingLevels = startLevel - (levelPerStat*m_stats.Length);

			for(int i=0; i<m_stats.Length; i++) {
				m_stats[i].SetLevel(levelPerStat);
			}

			while(remainingLevels > 0) {
				int stat = Random.Range(0, m_stats.Length);
				m_stats[stat].SetLevel(m_stats[stat].GetLevel()+1);
				remainingLevels--;
			}
		}

		// Every new soldier owns these three guns, with MP5 and G18 equipped, so both equipped
		// names are in the owned list.
		BuyGun("MP5");
		BuyGun("G18");
		BuyGun("Fallback");
		m_primaryWeapon = "MP5";
		m_secondaryWeapon = "G18";

	}

	public void HireRecruit() {
		m_location = eSoldierLocation.AT_HQ;
	}

	void OnScenarioComplete () {
	}

	void OnQuitScenario() {
	}

	public void SetAssignedToMission(bool toggle) {
		m_assignedToMission = toggle;
	}

	public bool IsAssignedToMission() {
		return m_assignedToMission;
	}

	/// <summary>
	/// Setting a premium count also marks the soldier as a higher-levelled recruit.
	/// </summary>
	public void SetPremiumMissions(int numMissions) {
		m_premiumMissions = numMissions;
		m_higherLevelledRecruit = true;
	}

	public void AddPremiumMissions(int numMissions) {
		m_premiumMissions += numMissions;
	}

	public bool IsPremium() {
		return m_premiumMissions >= 0;
	}
	
	public bool IsPremiumFinished() {
		return m_premiumMissions == 0;
	}

	public void SetHigherLevelledRecruit() {
		m_higherLevelledRecruit = true;
	}
	
	public void SetNotHigherLevelledRecruit() {
		m_higherLevelledRecruit = false;
	}
	
	public bool IsHigherLevelledRecruit() {
		return m_higherLevelledRecruit;
	}
	
	public int GetOutpostLocationID() {
		return m_outpostLocationID;
	}

	//Handle updating timelapses
	public void ApplyTimeLapse(float dt) {
	
		// Healing is measured in CurrentTime seconds between calls. With 3600 seconds to heal and
		// 900 seconds since the last heal, health rises by 0.25. Reaching 1 or more snaps it to
		// exactly 1.
		if(IsHealing()) {
			double dl = CurrentTime.GetCurrentTimeInSeconds() - m_lastHealTime;
			m_lastHealTime = CurrentTime.GetCurrentTimeInSeconds();
			m_health += (float)dl / MetaGameParams.Instance().GetSecondsToHeal();
			if(m_health >= 1.0f) {
				InstantFinishHealing();
			}
		}
	}

	public string GetName() {
		return m_name;
	}

	public int GetID() {
		return m_id;
	}

	public int GetModelID() {
		return m_modelId;
	}

	public void SetModelID(int modelId) {
		m_modelId = modelId;
	}

	/// <summary>
	/// Premium soldiers always get model level 1. Otherwise level 20 and up gives 4, 10 to 19 gives
	/// 3, 4 to 9 gives 2, and below 4 gives 1; for example, level 12 gives 3.
	/// </summary>
	public int GetModelLevel() {
		if(IsPremium()) {
			return 1;
		}

		if (m_level >= 20) {
			return 4;
		} else if (m_level >= 10) {
			return 3;
		} else if (m_level >= 4) {
			return 2;
		} else {
			return 1;
		}
	}

	public int GetLevel() {
		return m_level;
	}

	/// <summary>
	/// Sum of every stat's maximum. This is comparable to m_level, which rises by one for each stat
	/// upgrade and starts as the sum of the stat levels.
	/// </summary>
	public int GetMaxLevel() {
		int maxLevel = 0;
		for(int i=0; i<m_stats.Length; i++) {
			maxLevel += m_stats[i].GetMaxLevel();
		}
		return maxLevel;
	}

	public void AddKilledEnemy() {
		m_numEnemiesKilled++;
	}

	public int GetNumEnemiesKilled() {
		return m_numEnemiesKilled;
	}

	public void InstantFinishHealing() {
		m_health = 1;
	}

	public eSoldierLocation GetLocation() {
		return m_location;
	}

	/// <summary>
	/// AT_BASE shows the same HQ text as AT_HQ. RECRUIT, or any other unlisted location, logs an
	/// error and returns INVALID.
	/// </summary>
	public string GetDisplayState() {

		switch(m_location) {
			case eSoldierLocation.AT_HQ:
			if (BuildSettings.UseLocalisedStrings()) {
				return Localization.Get("TEXT_Soldier_At_HQ");
			} else {
				return "AT HQ";
			}
			case eSoldierLocation.AT_BASE:
			if (BuildSettings.UseLocalisedStrings()) {
				return Localization.Get("TEXT_Soldier_At_HQ");
			} else {
				return "AT HQ";
			}
			case eSoldierLocation.ON_MISSION:
			if (BuildSettings.UseLocalisedStrings()) {
				return Localization.Get("TEXT_Soldier_On_Mission");
			} else {
				return "ON MISSION";
			}
			case eSoldierLocation.ASSIGNED_TO_HELICOPTER:
			if (BuildSettings.UseLocalisedStrings()) {
				return Localization.Get("TEXT_Soldier_Assigned");
			} else {
				return "ASSIGNED";
			}
			default:
			Debug.LogError("Invalid State "+m_location);
			return "INVALID";
		}

	}

	public float GetHealth() {
		return m_health;
	}

	public bool IsHealing() {
		// Healing happens at the outpost, at HQ or while assigned to a helicopter, and stops once
		// health is full.
		return IsAtBaseOrHQ() && m_health < 1.0f;
	}

	public void SetHealth(float health) {
		m_health = health;
	}

	//Handle actions when a mission is finished
	public void MissionFinished(float health, int grenades, int primaryAmmo, int secondaryAmmo ) {
		m_health = health;
		m_numGrenades = grenades;
		// Premium missions count down only while above zero, so a finished premium soldier (0) or
		// a non-premium one (-1) is left unchanged.
		if(m_premiumMissions > 0) {
			m_premiumMissions--;
		}

		// Both equipped guns must be in the owned list, since their ammo is set directly. SetAmmo
		// rounds the returned ammo down to whole clips.
		OwnedGun primaryWeaponGun = GetOwnedGun(m_primaryWeapon);
		primaryWeaponGun.SetAmmo(primaryAmmo);

		OwnedGun secondaryWeaponGun = GetOwnedGun(m_secondaryWeapon);
		secondaryWeaponGun.SetAmmo(secondaryAmmo);
	}

	public bool IsAssignedToHelicopter(int helicopterIndex) {
		return m_helicopterID == helicopterIndex;
	}

	/// <summary>
	/// Example: health 0.4 with 3600 seconds to heal leaves 2160 seconds.
	/// </summary>
	public float GetTimeToHeal() {
		return ((1.0f - m_health) * MetaGameParams.Instance().GetSecondsToHeal());
	}

	public int GetTotalXPSpent() {
		return m_totalXPSpent;
	}

	public int GetAvailableXP() {
		return m_xpAvailable;
	}

	public void AwardXP(int num) {
		m_xpAvailable += num;
		// The boost comes on top of num: 100 XP with a 0.25 boost adds 25 more and signals
		// OnXpBoostAwarded with 25. StatsData is told only the unboosted amount. The signal must
		// already be registered with SigslotController, or SendSignal's lookup throws.
		int boost = Mathf.FloorToInt(num * PlayerData15.Instance().GetBoostAmount(PlayerData15.eBoostType.XP));
		if(boost > 0) {
			m_xpAvailable += boost;
			SigslotController.SendSignal("OnXpBoostAwarded", boost);
		}

		StatsData.Instance().OnXPEarnt(num);
	}

	public int GetStatLevel(eSoldierStat stat) {
		return m_stats[(int)stat].GetLevel();
	}

	public int GetMaxStatLevel(eSoldierStat stat) {
		return m_stats[(int)stat].GetMaxLevel();
	}

	public float GetNormalisedStat(eSoldierStat stat) {
		return m_stats[(int)stat].GetNormalisedLevel();
	}

	public SoldierStat GetStat(eSoldierStat stat) {
		return m_stats[(int)stat];
	}

	public eSoldierStat GetUpgradingStat() {
		return m_upgradingStat;
	}

	public bool HasAvailableUpgrade() {
		for(int i=0; i<m_stats.Length; i++) {
			// True as soon as any stat can still be upgraded and its cost can be afforded.
			if(m_stats[i].IsUpgradable() && m_stats[i].CanAfford()) {
				return true;
			}
		}

		return false;

	}

	public bool IsRecruit() {
		return m_location == eSoldierLocation.RECRUIT;
	}

	public bool IsAssigned() {
		// True for every location other than RECRUIT and AT_HQ, which includes the outpost, a
		// mission and a helicopter.
		return m_location != eSoldierLocation.RECRUIT && m_location != eSoldierLocation.AT_HQ;
	}

	public bool IsAtBaseOrHQ() {
		return m_location == eSoldierLocation.AT_BASE || m_location == eSoldierLocation.AT_HQ || m_location == eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}

	public bool IsAtOutpost() {
		// Unlike IsAtBaseOrHQ, this leaves out AT_HQ.
		return m_location == eSoldierLocation.AT_BASE || m_location == eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}
	
	public bool IsOnMission() {
		return m_location == eSoldierLocation.ON_MISSION;
	}

	public bool HasStatSelectedForTraining() {
		return m_upgradingStat != eSoldierStat.INVALID;
	}

	public bool IsTraining() {
		return m_upgradingStat != eSoldierStat.INVALID;
	}

	public float GetRemainingTrainingTime() {
		// Only meaningful while training, because the array is indexed by m_upgradingStat.
		return m_stats[(int)m_upgradingStat].GetTimeToTrain() - m_trainingTime;
	}

	public float GetTrainingPercentage() {

		if(IsTraining()) {
			return m_trainingTime / m_stats[(int)m_upgradingStat].GetTimeToTrain();
		} else {
			return 0.0f;
		}
	}

	//Start training one of the stats
	public void StartTraining(eSoldierStat stat, int xpSpent) {
		// XP is deducted and the upgrade completes at once through InstantFinishTraining, so no
		// training time passes.
		m_upgradingStat = stat;
		m_xpAvailable -= xpSpent;
		InstantFinishTraining();
	}

	public void InstantFinishTraining() {
		// Needs a selected stat in m_upgradingStat. The spend is recorded with the cost as it
		// stood before StatUpgraded, and the soldier level rises by exactly one per upgrade.
		SoldierStat upgradingStat = m_stats[(int)m_upgradingStat];
		m_totalXPSpent += upgradingStat.GetUpgradeCost();
		upgradingStat.StatUpgraded();
		m_upgradingStat = eSoldierStat.INVALID;

		m_trainingTime = 0.0f;
		m_level++;
		
		// OnSoldierLevelledUp must already be registered with SigslotController, since SendSignal
		// looks it up without checking.
		SigslotController.SendSignal( "OnSoldierLevelledUp", this);
		StatsAndAchievements.Instance().OnSoldierLevelUp(this);
	}

	public int GetNumZomberriesToFinishTraining() {
		return 10000;
	}

	public void AssignToHelicopter(int helicopterID) {
		m_helicopterID = helicopterID;
		m_location = eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}

	public void SetOutpost(int locationID) {
		m_outpostLocationID = locationID;
		m_location = eSoldierLocation.AT_BASE;
	}

	public void SendToMission() {
		m_location = eSoldierLocation.ON_MISSION;
	}

	public void Killed() {
		m_isDead = true;
	}

	public int GetHelicopterID() {
		return m_helicopterID;
	}

	public void ReturnedToBase() {
		m_location = eSoldierLocation.ASSIGNED_TO_HELICOPTER;
		// Marks the start of healing, so ApplyTimeLapse counts only the time since this return.
		m_lastHealTime = CurrentTime.GetCurrentTimeInSeconds();
	}

	public void RemoveFromHelicopter() {
		SendToHQ();
	}

	public void SendToHQ() {
		// Clears both the helicopter and the outpost assignment along with the location.
		m_helicopterID = -1;
		m_outpostLocationID = -1;
		m_location = eSoldierLocation.AT_HQ;
	}

	public string GetWeaponID(bool primary) {
		if(primary) {
			return m_primaryWeapon;
		} else {
			return m_secondaryWeapon;
		}
	}

	public void SetWeapon(Equipment equip) {
		// Any type other than PRIMARY fills the secondary slot, and the equipment name serves as
		// the gun ID. Ownership is not checked here.
		if(equip.m_type == Equipment.eType.PRIMARY) {
			m_primaryWeapon = equip.name;
		}
		else {
			m_secondaryWeapon = equip.name;
		}
	}

	public void SetWeapon(string gunName, bool primary) {
		if(primary) {
			m_primaryWeapon = gunName;
		}
		else {
			m_secondaryWeapon = gunName;
		}
	}

	//Does soldier own a particular weapon
	public bool IsGunOwned(string gunName) {
		foreach(OwnedGun gun in m_ownedGuns) {
			if(gun.GetEquipmentID() == gunName) {
				return true;
			}
		}
		return false;
	}

	public OwnedGun GetOwnedGun(string gunName) {
		// Returns the first gun with a matching ID, or null when none is owned.
		foreach(OwnedGun gun in m_ownedGuns) {
			if(gun.GetEquipmentID() == gunName) {
				return gun;
			}
		}

		return null;
	}

	public OwnedGun BuyGun(string gunName) {
		// Adds a new gun with start ammo without looking for an existing one. Buying the same ID
		// twice leaves two entries, and GetOwnedGun returns the first.
		OwnedGun soldierGun = new OwnedGun(gunName);
		m_ownedGuns.Add(soldierGun);
		return soldierGun;

	}

	public string GetPrimaryWeaponID() {
		return m_primaryWeapon;
	}

	public OwnedGun GetPrimaryWeapon() {
		return GetOwnedGun(m_primaryWeapon);
	}

	public string GetSecondaryWeaponID() {
		return m_secondaryWeapon;
	}

	public OwnedGun GetSecondaryWeapon() {
		return GetOwnedGun(m_secondaryWeapon);
	}
	
	public Equipment GetSecondaryWeaponEquipment() {
		return EquipmentDatabase.Instance().FindEquipment(m_secondaryWeapon);
	}

	public int GetNumOwnedGuns() {
		return m_ownedGuns.Count;
	}
	
	public OwnedGun GetOwnedGunByIndex(int i) {
		return m_ownedGuns[i];
	}

	public int GetNumGrenades() {
		return m_numGrenades;
	}

	public int GetMaxGrenades() {
		return 2;
	}

	public void AddGrenade() {
		m_numGrenades++;
	}
	
	public Equipment GetGrenadeEquipment() {
		return EquipmentDatabase.Instance().FindEquipment(m_grenade);
	}
	
	public Equipment GetDefaultGrenadeEquipment() {
		return EquipmentDatabase.Instance().FindEquipment(m_defaultGrenade);
	}

	public bool IsDead() {
		return m_isDead;
	}

	public void KillSoldier() {
		// Premium soldiers survive this call; Killed sets the flag regardless.
		if(!IsPremium()) {
		  m_isDead = true;
		}
	}

	public void ReviveSoldier() {
		m_isDead = false;
	}


}
