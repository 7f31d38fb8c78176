/*
 * Tracks a pool of free premium currency (zomberries) that grows with game time and is shared out
 * among several reward kinds. OnApplyTimeLapse counts down to the next sample every five minutes
 * of elapsed time. It adds the rise in a cumulative reward curve to the pot, then divides the pot
 * between random-reward and pickup budgets. The Get…Reward methods spend from those budgets. The
 * "OnZomberriesRewarded" slot takes paid-out amounts back off the pot. With m_useConstantValues
 * set, the curve is bypassed and rewards follow fixed counters instead. Reset clears the runtime
 * state, and OnSerialise saves and restores it.
 */
using UnityEngine;

public class ZomberryPot : MonoBehaviour
{
	const int MINUTES_BETWEEN_SAMPLES = 5;
	/// <summary>
	/// 5 × 60 = 300 seconds of elapsed game time between curve samples.
	/// </summary>
	const float TIME_BETWEEN_SAMPLES = MINUTES_BETWEEN_SAMPLES * 60;
	
	/// <summary>
	/// Cumulative curve: its value at a given hour is the total rewarded so far, so each sample
	/// adds only the rise since the previous sample.
	/// </summary>
	public NormalisedAnimationCurve m_zomberryReward = new NormalisedAnimationCurve();
	
	public float m_minIncrease = 1.0f;
	
	public int m_minRewardForSideMission = 5;
	public int m_maxRewardForSideMission = 10;

	public int m_minRewardForProtectionMission = 5;
	public int m_maxRewardForProtectionMission = 10;
	
	public int m_maxNumForRandomReward = 2;
	public int m_maxNumForPickups = 3;

	public bool m_useConstantValues = false;
	
	public int m_numMissionsPerPickup = 1;

	/// <summary>
	/// Upgrades needed between constant-mode random rewards. Reset uses the first entry, and each
	/// later payout moves one entry along, stopping at the last.
	/// </summary>
	public int[] m_numUgradesPerRandomReward = new int[] {3, 10, 15, 20};
	private int m_randomRewardIndex = 0;
	private int m_numUpgradesToRandomReward = 0;
	
	static ZomberryPot g_instance = null;
	public static ZomberryPot Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}

	void Start()
	{
		SigslotController.RegisterSlot(this, "OnZomberriesRewarded");
	}
	
	#region SAVABLE
	void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("ZomberryPot");
		
		profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
		
		profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
		profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
		
		profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
		profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
		
		profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
		profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
		
		m_zomberryReward.SaveToProfile("m_zomberryReward", profile);
		
		profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
		profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);
		profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);
		
		profile.PopPath();
	}
	
	void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("ZomberryPot");
		
		profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
		
		profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
		profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
		
		profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
		profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
		
		profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
		profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
		
		m_zomberryReward.LoadFromProfile("m_zomberryReward", profile);
		
		profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
		profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);
		profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);
		
		profile.PopPath();
	}
	
	float m_zomberryPot = 0;
	float m_nextSampleTime = 0;
	float m_sampleTime = 0;
	float m_previouslySampled = 0;
	
	int m_numForSideMissions = 0;
	int m_numForProtectionMissions = 0;
	int m_numForPickups = 0;
	/// <summary>
	/// A float so fractional shares build up across samples. Callers receive only its whole part.
	/// </summary>
	float m_numForRandomRewards = 0;

	public void Reset()
	{
		m_zomberryPot = 0;
		m_sampleTime = 0;
		m_nextSampleTime = 0;
		m_previouslySampled = 0;
		
		m_numForSideMissions = 0;
		m_numForProtectionMissions = 0;
		m_numForPickups = 0;
		m_numForRandomRewards = 0;	
		
		m_randomRewardIndex = 0;
		// Index 0 supplies only this first countdown, because GetNumForRandomReward advances the
		// index before reading the next value.
		m_numUpgradesToRandomReward = m_numUgradesPerRandomReward[0];
	}
	
	void OnSerialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("m_zomberryPot", ref m_zomberryPot);
		serialiser.Serialise("m_sampleTime", ref m_sampleTime);
		serialiser.Serialise("m_nextSampleTime", ref m_nextSampleTime);
		serialiser.Serialise("m_previouslySampled", ref m_previouslySampled);
		
		serialiser.Serialise("m_numForSideMissions", ref m_numForSideMissions);
		serialiser.Serialise("m_numForProtectionMissions", ref m_numForProtectionMissions);
		serialiser.Serialise("m_numForPickups", ref m_numForPickups);
		serialiser.Serialise("m_numForRandomRewardsF",  ref m_numForRandomRewards);
		
		serialiser.Serialise("m_randomRewardIndex", ref m_randomRewardIndex);
		serialiser.Serialise("m_numUpgradesToRandomReward", ref m_numUpgradesToRandomReward);
	}
	
	void OnApplyTimeLapse(float dt)
	{
		if(m_useConstantValues == true)
		{
			m_numForSideMissions = 0;
			m_numForProtectionMissions = 0;
			return;
		}
		
		// One call adds at most one sample, however large dt is, because the countdown is reset to
		// a full interval rather than carried over.
		m_nextSampleTime -= dt;
		if(m_nextSampleTime < 0)
		{
			m_zomberryPot += SampleCurve();
			
			// distribute zomberries between rewards
			
			// clamp to allowed values
			float tempPot = Mathf.Max(m_zomberryPot, 0);
			// The carried random-reward amount is capped by both the pot and 2, and removed from
			// the pot before splitting. Example: pot 10 with 1 carried keeps 1, leaving 9. Then 9
			// × 0.2 = 1.8 is added for 2.8 in total, and pickups get (int)(9 × 0.8) = 7.
			m_numForRandomRewards = Mathf.Min(new float[] {tempPot, m_numForRandomRewards, 2.0f});
			tempPot -= Mathf.Max(m_numForRandomRewards, 0);

			// add lessed increased value
			m_numForRandomRewards += tempPot * 0.2f;
			
			// all remaining values
			m_numForPickups = (int)(tempPot * 0.8f);
			
			// always clear side mission and protection mission 
			m_numForSideMissions = 0;
			m_numForProtectionMissions = 0;
		}
	}
	
	/// <summary>
	/// Example: if the curve read 12 last time and 15 now, it returns 3. A flat or falling curve
	/// still returns m_minIncrease. The sample time then advances 300 seconds for the next reading.
	/// </summary>
	float SampleCurve()
	{
		float zomberryReward = m_zomberryReward.Evaluate(m_sampleTime.SecondsToHours());
		float increase = zomberryReward - m_previouslySampled;
		m_previouslySampled = zomberryReward;
		
		m_sampleTime += TIME_BETWEEN_SAMPLES;
		
		m_nextSampleTime = TIME_BETWEEN_SAMPLES;
		return Mathf.Max(increase, m_minIncrease);
	}
	#endregion

	#region REWARDS
	void OnZomberriesRewarded(int num)
	{
		if(m_useConstantValues == true)
			return;
		// The pot may go below zero here, and the time-lapse step clamps it when splitting.
		m_zomberryPot -= num;
			
		if(m_zomberryPot < 0)
		{
			// bank rupture - not sure we want to apply a penalty, but maybe
		}		
	}
	
	public int GetSideMissionReward()
	{
		if(m_numForSideMissions < m_minRewardForSideMission)
			return 0;
		
		// Unity's integer Random.Range excludes its upper bound, so with a minimum of 5 and a
		// budget of 8 the reward is 5, 6 or 7. Both budgets are zeroed on every time-lapse sample.
		int reward = Random.Range(m_minRewardForSideMission, Mathf.Min(m_numForSideMissions, m_maxRewardForSideMission));
		m_numForSideMissions -= reward;
		return reward;
	}
	
	public int GetProtectionMissionReward()
	{
		if(m_numForProtectionMissions < m_minRewardForProtectionMission)
			return 0;
		
		int reward = Random.Range(m_minRewardForProtectionMission, Mathf.Min(m_numForProtectionMissions, m_maxRewardForProtectionMission));
		m_numForProtectionMissions -= reward;
		return reward;
	}
	
	public int GetNumForRandomReward()
	{
		if(m_useConstantValues == true)
		{
			// Counts down once per call and pays 1 when the counter goes below zero. With the
			// defaults, after Reset the fourth call pays out, moves to index 1 and draws the next
			// countdown from 10 to 14.
			--m_numUpgradesToRandomReward;
			if(m_numUpgradesToRandomReward < 0)
			{
				m_randomRewardIndex = Mathf.Min(m_randomRewardIndex + 1, m_numUgradesPerRandomReward.Length - 1);
				
				int num = m_numUgradesPerRandomReward[m_randomRewardIndex];
				m_numUpgradesToRandomReward = Random.Range(num, num + 5);
				return 1;
			}
			return 0;
		}
		
		// Pays the whole part of the budget, capped at m_maxNumForRandomReward, but removes only 1
		// from it. For example, 2.8 pays 2 and leaves 1.8.
		int reward = Mathf.Clamp((int)(m_numForRandomRewards), 0, m_maxNumForRandomReward);
		if(reward > 0)
			--m_numForRandomRewards;
		return reward;
	}
	
	public int GetPickupReward()
	{
		if(m_useConstantValues == true)
		{
			if(m_numMissionsPerPickup <= 0)
			{
				return 0;
			}
			// Pays one pickup whenever the missions-played count is a multiple of
			// m_numMissionsPerPickup, including when it is zero.
			return InGameProgressionData.Instance().GetNumMissionsPlayed() % m_numMissionsPerPickup == 0 ? 1 : 0;
		}
		
		if(m_numForPickups <= 0)
			return 0;
		// The cap is drawn from Random.Range(1, m_maxNumForPickups), which is 1 or 2 with the
		// default of 3, and the reward is at least 1. With 7 in the budget, the reward is 1 or 2.
		int reward = Mathf.Clamp(m_numForPickups, 1, Random.Range(1, m_maxNumForPickups));
		m_numForPickups -= reward;
		return reward;
	}
	#endregion
	
	#region DEBUG
	public float GetPotSize()
	{
		return m_zomberryPot;
	}
	
	public float GetLastSampleSize()
	{
		return m_previouslySampled;
	}
	
	public void WriteValues(CSVLogger logger)
	{
		m_zomberryReward.WriteValues(logger, "Free Gold Rewards", "Hour", "Total Rewarded");
	}
	
	/// <summary>
	/// Jumps the sampling clock to the given hour and records the curve value there as already
	/// sampled, so the next sample adds only the rise after that hour.
	/// </summary>
	public void	DebugSetSampleTime(float hours)
	{
		m_sampleTime = hours.HoursToSeconds();
		m_previouslySampled = m_zomberryReward.Evaluate(m_sampleTime.SecondsToHours());
	}
	#endregion
}
