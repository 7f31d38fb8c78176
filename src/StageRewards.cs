/*
 * Turns the points gained during a stage into bonus points scaled by the proportion saved. The
 * tweakable bonus rates save and load under a StageRewards path, while the stage-start baseline is
 * stored at the current path and reset to zero when a scenario starts.
 */
using UnityEngine;

public class StageRewards : MonoBehaviour
{
	public float m_pointBonusForPopulation = 0.2f;
	public float m_pointBonusForCities = 0.2f;
	int m_pointsAtStageStart = 0;

	void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_pointsAtStageStart", ref m_pointsAtStageStart);
	}

	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_pointsAtStageStart", ref m_pointsAtStageStart);
	}

	void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("StageRewards");
		profile.SerialiseValue("m_pointBonusForPopulation", ref this.m_pointBonusForPopulation);
		profile.SerialiseValue("m_pointBonusForCities", ref this.m_pointBonusForCities);
		profile.PopPath();
	}

	void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("StageRewards");
		profile.SerialiseValue("m_pointBonusForPopulation", ref this.m_pointBonusForPopulation);
		profile.SerialiseValue("m_pointBonusForCities", ref this.m_pointBonusForCities);
		profile.PopPath();
	}

	void OnStartScenario()
	{
		m_pointsAtStageStart = 0;
	}

	public int GetPointsForPopulation(float proportionSaved, int pointsAtStageEnd)
	{
		// Gaining 500 points at rate 0.2 with 0.5 saved gives 50; the cast truncates toward zero
		// and a negative gain is clamped to 0.
		return Mathf.Max(0, (int)((pointsAtStageEnd - m_pointsAtStageStart) * m_pointBonusForPopulation * proportionSaved));
	}

	public int GetPointsForCities(float proportionSaved, int pointsAtStageEnd)
	{
		return Mathf.Max(0, (int)((pointsAtStageEnd - m_pointsAtStageStart) * m_pointBonusForCities * proportionSaved));
	}
}
