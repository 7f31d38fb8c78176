/*
 * Holds the parameters of the mission about to be played and turns them into the LevelSpec
 * component on the same GameObject. Init stores the location, helicopter, mode, time, spec and
 * rewards, chooses the progression level, then calls SetupLevelSpec. Soldiers added with
 * AddSoldier affect the difficulty only if they are added before Init. CurrentMissionResults reads
 * IsUnlockMission and GetLocation, and calls Clear once the results are applied.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurrentMissionSetup : MonoBehaviour
{
	public MissionRewards m_rewards;

	GameObject m_missionData;
	eLocale m_locale;

	MissionSpec m_missionSpec;

	public int m_numSoldiersForMaxSquadPower = 2;
	public float m_weaponCostForMaxFirepower = 40.0f;
	public float m_firepowerEffectRatio = 0.5f;
	public float m_maxHealthLoss = 1.0f;
	public float m_minHealthLoss = 0.2f;
	public int m_minXPPerLevel = 100;
	public int m_maxXPPerLevel = 1000;

	List<SoldierData> m_soldiers = new List<SoldierData>(4);

	float m_progressionLevel = 1.0f;
	float m_infectionLevel = 1.0f;
	int m_locationID = -1;
	int m_helicopterID = -1;
	eMode m_mode = eMode.EXTERMINATE;
	string m_locationName = string.Empty;
	eTimeOfDay m_time = eTimeOfDay.DAY;
	bool m_useNewHUD = true;

	static CurrentMissionSetup g_instance = null;
	public static CurrentMissionSetup Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void Init(int locationID, int helicopterID, eLocale locale, string locationName, eMode mode, eTimeOfDay time, MissionSpec missionSpec, float infectionLevel, GameObject missionData, MissionRewards rewards, float m_debugProgression = -1.0f)
	{
		m_mode = mode;
		m_locale = locale;
		m_locationName = locationName;
		m_locationID = locationID;
		m_missionSpec = missionSpec;
		m_time = time;
		m_infectionLevel = infectionLevel;
		m_helicopterID = helicopterID;
		m_missionData = missionData;
		// A null rewards argument is replaced by a fresh MissionRewards, so m_rewards is never
		// null right after Init.
		if (rewards != null)
		{
			m_rewards = rewards;
		}
		else
		{
			m_rewards = new MissionRewards();
		}
		// Any value of 0 or more overrides the computed progression, while the default -1 leaves
		// it computed.
		if (m_debugProgression >= 0.0f)
		{
			m_progressionLevel = m_debugProgression;
		}
		else
		{
			// Takes whichever of the two proportions is further along.
			m_progressionLevel = Mathf.Max(OutbreakDataController.Instance().GetMeteorProgression(), TimeData.Instance().GetMaxTimeProportion());
		}


		SetupLevelSpec();
	}

	public void SetProgressionLevel(float level)
	{
		m_progressionLevel = level;
	}

	public bool IsUnlockMission()
	{
		return m_rewards != null && m_rewards.IsUnlockMission();
	}

	public eMode GetMode()
	{
		return m_mode;
	}

	public float GetProgressionLevel()
	{
		return m_progressionLevel;
	}

	public GlobeLocationData GetLocation()
	{
		return GlobeDataController.Instance().GetLocationData(m_locationID);
	}

	public eLocale GetLocale()
	{
		return m_locale;
	}

	public string GetLocationName()
	{
		return m_locationName;
	}

	public int GetHeloicopterID()
	{
		return m_helicopterID;
	}

	public void AddSoldier(SoldierData soldier)
	{
		m_soldiers.Add(soldier);
	}

	public int GetNumSoldiers()
	{
		return m_soldiers.Count;
	}

	public SoldierData GetSoldier(int i)
	{
		return m_soldiers[i];
	}

	public GameObject GetMissionData()
	{
		return m_missionData;
	}

	public void Simulate()
	{
		// Only resets the results; nothing here plays or scores the mission.
		CurrentMissionResults currentMissionResults = CurrentMissionResults.Instance();
		currentMissionResults.Clear();
	}

	public void Clear()
	{
		m_soldiers.Clear();
		// Progression and infection become -1 and rewards null, so IsUnlockMission is false after
		// Clear; mode, location, helicopter and time keep their old values.
		m_progressionLevel = -1.0f;
		m_infectionLevel = -1.0f;
		m_rewards = null;
		m_missionData = null;
	}

	public LevelSpec GetLevelSpec()
	{
		return gameObject.GetComponent<LevelSpec>();
	}

	public eTimeOfDay GetTimeOfDay()
	{
		return m_time;
	}

	void SetupLevelSpec()
	{
		LevelSpec levelSpec = gameObject.GetComponent<LevelSpec>();

		// Set up the difficulty
		float difficulty = InGameProgressionData.Instance().GetDifficulty();

		// Add additional difficulty to compensate to smaller squad sizes
		difficulty += DifficultySettings.Instance().m_numSoldiersToExtraDifficulty.Evaluate(m_soldiers.Count);
		// Example: a base difficulty of 0.8 plus 0.3 from the squad-size curve gives 1.1, which is
		// clamped to 1.0.
		difficulty = Mathf.Clamp01(difficulty);

		// Set up the common attributes of the level spec
		m_missionSpec.SetupLevelSpec(ref levelSpec, m_progressionLevel, m_infectionLevel, difficulty, GetNumSoldiers());

		if (m_missionData != null)
		{
			// Modify level spec with level specified modifications
			LevelSpecMod[] mods = m_missionData.GetComponentsInChildren<LevelSpecMod>();
			foreach (LevelSpecMod mod in mods)
			{
				// Mods run after MissionSpec.SetupLevelSpec, so their changes take precedence over
				// the common setup.
				mod.UpdateLevelSpec(levelSpec);
			}
		}

		// Set last, so any scene name a mod wrote is overwritten.
		levelSpec.m_localeName = LocaleHelper.GetLocaleSceneName(m_locale, m_mode, m_time);
	}

	public int GetAvailableCredits()
	{
		LevelSpec levelSpec = gameObject.GetComponent<LevelSpec>();

		// Only the first CREDITS spec counts; e.g. 5 pickups at 20 credits each gives 100, and
		// with no CREDITS spec the result is 0.
		foreach (LevelSpec.PickupCreationSpec spec in levelSpec.m_pickups)
		{
			if (spec.m_pickupType == LevelSpec.ePickupType.CREDITS)
			{
				return spec.m_numToCreate * MetaGameParams.Instance().m_creditsPerPickup;
			}
		}
		return 0;
	}

	public int GetAvailableRP()
	{
		LevelSpec levelSpec = gameObject.GetComponent<LevelSpec>();

		foreach (LevelSpec.PickupCreationSpec spec in levelSpec.m_pickups)
		{
			if (spec.m_pickupType == LevelSpec.ePickupType.RESEARCH_POINTS)
			{
				return spec.m_numToCreate * MetaGameParams.Instance().m_researchPointsPerPickup;
			}
		}
		return 0;
	}

	/////////////////////////////////////////////////
	//
	// Properties
	//
	////////////////////////////////////////////////

	public bool UseNewHUD
	{
		get
		{
			return m_useNewHUD;
		}
		set
		{
			m_useNewHUD = value;
		}
	}
}
