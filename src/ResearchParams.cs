/*
 * Holds the curves and multipliers that set research costs and durations, reachable through a
 * static instance assigned in Awake. The getters evaluate a curve at a weapon or upgrade number
 * and truncate the result to int. The tweak handlers save and load the four curves and the
 * real-time flag under a ResearchParams path. WriteValues logs each curve to a CSV logger.
 */
using UnityEngine;

public class ResearchParams : MonoBehaviour
{
	/// <summary>
	/// Indexed by multiplierIndex in GetResearchPointsForUpgrade and must hold at least one entry,
	/// since an empty array yields index -1 there.
	/// </summary>
	public float[] m_researchableMultipliers;

    public NormalisedAnimationCurve m_researchPointsPerWeaponUnlock = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_minutesToWeaponUnlock = new NormalisedAnimationCurve();

    public NormalisedAnimationCurve m_researchPointsPerUpgrade = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_minutesToUpgrade = new NormalisedAnimationCurve();

	public bool m_useRealTimeResearch = true;

	private static ResearchParams g_instance = null;

	public static ResearchParams Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}
	
	private void OnSaveTweaks(SaveProfileUtil profile)
    {
		profile.PushPath("ResearchParams");

        m_researchPointsPerWeaponUnlock.SaveToProfile("m_researchPointsPerWeaponUnlock", profile);
        m_minutesToWeaponUnlock.SaveToProfile("m_minutesToWeaponUnlock", profile);

        m_researchPointsPerUpgrade.SaveToProfile("m_researchPointsPerUpgrade", profile);
        m_minutesToUpgrade.SaveToProfile("m_minutesToUpgrade", profile);

		profile.SerialiseValue("m_useRealTimeResearch", ref m_useRealTimeResearch);
	
		profile.PopPath();
    }

    private void OnLoadTweaks(LoadProfileUtil profile)
    {
		profile.PushPath("ResearchParams");

        m_researchPointsPerWeaponUnlock.LoadFromProfile("m_researchPointsPerWeaponUnlock", profile);
        m_minutesToWeaponUnlock.LoadFromProfile("m_minutesToWeaponUnlock", profile);

        m_researchPointsPerUpgrade.LoadFromProfile("m_researchPointsPerUpgrade", profile);
        m_minutesToUpgrade.LoadFromProfile("m_minutesToUpgrade", profile);

		profile.SerialiseValue("m_useRealTimeResearch", ref m_useRealTimeResearch);
	
		profile.PopPath();
    }

    public int GetResearchPointsForWeaponUnlock(int weaponNumber)
    {
        return (int)m_researchPointsPerWeaponUnlock.Evaluate(weaponNumber);
    }

    public int GetMinutesForWeaponUnlock(int weaponNumber)
    {
        return (int)m_minutesToWeaponUnlock.Evaluate(weaponNumber);
    }

    public int GetResearchPointsForUpgrade(int upgradeNumber, int multiplierIndex)
    {
		// Indices past the end are clamped to the last multiplier, so with three multipliers an
		// index of 5 uses entry 2; negative indices are left as they are.
		multiplierIndex = Mathf.Min(multiplierIndex, m_researchableMultipliers.Length - 1);
        // The cast truncates toward zero: a curve value of 12.5 times a multiplier of 1.5 gives
        // 18.75, returned as 18.
        return (int)(m_researchPointsPerUpgrade.Evaluate(upgradeNumber) * m_researchableMultipliers[multiplierIndex]);
    }

    public int GetMinutesForUpgrade(int upgradeNumber)
    {
        return (int)m_minutesToUpgrade.Evaluate(upgradeNumber);
    }

    public void WriteValues(CSVLogger logger)
    {
		m_researchPointsPerWeaponUnlock.WriteValues(logger, "Research Points Per Weapon Unlock","Weapon Number", "RP", 1.0f);
		m_minutesToWeaponUnlock.WriteValues(logger, "Minutes To Unlock Weapon","Weapon Number", "Minutes", 1.0f);
		
		m_researchPointsPerUpgrade.WriteValues(logger, "Research Points Per Weapon Upgrade","Upgrade Number", "RP", 1.0f);
		m_minutesToUpgrade.WriteValues(logger, "Minutes To Upgrade","Upgrade Number", "Minutes", 1.0f);
    }
}
