/*
 * Per-gun configuration. Five upgradeable stats are read from child EquipmentStat objects, and
 * each upgrade level indexes into tables of damage, range, clip size and fire-rate values.
 * ApplyUpgrades writes the chosen values onto the gun's AutomaticGunSpec and then broadcasts the
 * full context to the gun's components. The stat array is filled in Awake, so every getter here
 * needs Awake to have run first.
 */
using UnityEngine;

public class GunStats : MonoBehaviour
{
    public enum eStat
    {
        Accuracy = 0,
        Ammo,
        Damage,
        Firerate,
        Range,

        /// <summary>
        /// Count sentinel that sizes the stat array. New stats go above it.
        /// </summary>
        NUM_STATS,
    }

    public enum eGunType
    {
        MACHINE_GUN = 0,
        RIFLE,
        SNIPER,
        PISTOL,
        SHOTGUN,
        AUTO_SHOTGUN
    }
    public eGunType m_type;
    public int m_gunSkillNeeded;

    /// <summary>
    /// Indexed by eStat. The five slots are filled in Awake from children named exactly after the
    /// enum values.
    /// </summary>
    private EquipmentStat[] m_stats = new EquipmentStat[(int)eStat.NUM_STATS];

	public bool m_primaryWeapon = true;
	
	/// <summary>
	/// Each upgrade table is indexed by the matching stat's level. Levels beyond the table reuse
	/// its last entry.
	/// </summary>
	public float[] m_damageUpgrades = new float[] { 0.25f };
	public float[] m_rangeUpgrades = new float[] { 30.0f };
	public int[] m_clipSizeUpgrades = new int[] {30};
	public float[] m_firePattern = new float[] { 0.25f };
	public float[] m_fireRateUpgrades = new float[] { 1.0f };
	public int m_bulletsUsedPerFire = 1;
	public int m_clipCost = 1;
	public int m_minClips = 5;

    void Awake()
    {
        // The ToString of each enum value is the name of the child object to look up.
        m_stats[(int)eStat.Accuracy] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Accuracy.ToString(), true);
        m_stats[(int)eStat.Ammo] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Ammo.ToString(), true);
        m_stats[(int)eStat.Damage] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Damage.ToString(), true);
        m_stats[(int)eStat.Firerate] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Firerate.ToString(), true);
        m_stats[(int)eStat.Range] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Range.ToString(), true);  
    }

    public EquipmentStat GetStat(eStat statType)
    {
        return m_stats[(int)statType];
    }

    public float GetNormalisedStat(eStat statType )
    {
        EquipmentStat stat = m_stats[(int)statType];
        return stat.GetNormalisedLevel();
    }

	public int GetClipSize()
	{
		int level = m_stats[(int)eStat.Ammo].GetLevel();
        // The level is clamped to the table: with upgrades {30, 40, 50}, level 4 reads index 2 and
        // gives 50.
        return m_clipSizeUpgrades[Mathf.Min(level, m_clipSizeUpgrades.Length - 1)];
	}

	public int GetMaxClipSize()
	{
		int maxLevel = m_stats[(int)eStat.Ammo].GetMaxLevel();
		return m_clipSizeUpgrades[Mathf.Min(maxLevel, m_clipSizeUpgrades.Length - 1)];
	}

	public float GetMinDamagePerSecond()
	{
		// Uses the first upgrade entries and the first fire-pattern slot. With the defaults, 0.25
		// / (1.0 * 0.25) gives 1.0.
		float minFireRate = m_fireRateUpgrades[0]*m_firePattern[0];
		float minDam = m_damageUpgrades[0];
		return minDam / minFireRate;
	}

	public float GetMaxDamagePerSecond()
	{
		// Same as the minimum but with the last upgrade entries, so a single-entry table gives the
		// same value for both.
		float maxFireRate = m_fireRateUpgrades[m_fireRateUpgrades.Length - 1]*m_firePattern[0];
		float maxDam = m_damageUpgrades[m_damageUpgrades.Length - 1];
		return maxDam / maxFireRate;
	}

	public int GetMaxAmmo()
	{
		int clipSize = GetClipSize();
		// Capacity is ten clips, start ammo seven clips and the floor m_minClips clips, all built
		// on the current clip size.
		return clipSize * (10);
	}
	
	public int GetMinimumAmmo()
	{
		int clipSize = GetClipSize();
		return clipSize * m_minClips;
	}

	public int GetStartAmmo()
	{
		int clipSize = GetClipSize();
		return clipSize * (7);
	}

    /// <summary>
    /// Payload broadcast with OnApplySpec, so receivers on the gun get the stats, objects,
    /// equipment, skill, ammo and reload scale in one argument.
    /// </summary>
    public class UpdateGunSpecData
    {
        public GunStats     m_gunStats;
        public GameObject   m_gunGO;
        public GameObject   m_statsGO;
        public Equipment    m_gunEquipment;
        public float        m_accuracySkill;
        public int          m_ammo;
        public float        m_reloadFactor = 1.0f;
    }

    public void ApplyUpgrades(GameObject gunGameObject, SoldierData.OwnedGun ownedGun, float accuracySkill, float reloadScale)
    {
        // Read from the Ammo stat, which drives clip size. It is clamped where it is used, further
        // down.
        int accLevel  = m_stats[(int)eStat.Ammo].GetLevel();
        int dmgLevel  = m_stats[(int)eStat.Damage].GetLevel();
        int fireLevel = m_stats[(int)eStat.Firerate].GetLevel();
        int rangeLevel = m_stats[(int)eStat.Range].GetLevel();

        dmgLevel = Mathf.Min(dmgLevel, m_damageUpgrades.Length - 1);
        rangeLevel = Mathf.Min(rangeLevel, m_rangeUpgrades.Length - 1);
        fireLevel = Mathf.Min(fireLevel, m_fireRateUpgrades.Length - 1);

        AutomaticGunSpec gunSpec = gunGameObject.GetComponent<AutomaticGunSpec>();
        gunSpec.m_damage = m_damageUpgrades[dmgLevel];
        gunSpec.m_range = m_rangeUpgrades[rangeLevel];
        gunSpec.m_clipSize = m_clipSizeUpgrades[ Mathf.Min(accLevel, m_clipSizeUpgrades.Length-1)];
        // The ammo pickup value is taken from the upgrade-table clip size before the next step
        // replaces m_clipSize with the Ammo stat's display value, so the two can differ.
        gunSpec.m_ammoPickupValue = gunSpec.m_clipSize;
		gunSpec.m_bulletsUsedPerFire = m_bulletsUsedPerFire;

		gunSpec.m_clipSize = (int)m_stats[(int)eStat.Ammo].GetDisplayValue();

		// A fresh array is filled, so the spec never shares this component's pattern table. With
		// pattern {0.25} and a fire-rate entry of 1.0, each slot becomes 0.25.
		gunSpec.m_firePattern = new float[m_firePattern.Length];
        for (int i = 0; i < m_firePattern.Length; ++i)
        {
            gunSpec.m_firePattern[i] = m_firePattern[i]*m_fireRateUpgrades[fireLevel];
		}

		UpdateGunSpecData data = new UpdateGunSpecData();
        data.m_gunStats = this;
        data.m_gunGO = gunGameObject; 
        data.m_statsGO = gameObject;
        data.m_gunEquipment = ownedGun.GetEquipment();      
        data.m_accuracySkill = accuracySkill;
        data.m_reloadFactor = reloadScale;
        data.m_ammo = ownedGun.GetAmmo();

        // The gun object and its children all get the message. DontRequireReceiver keeps it from
        // logging an error when no component handles it.
        gunGameObject.BroadcastMessage("OnApplySpec", data, SendMessageOptions.DontRequireReceiver);
    }
}
