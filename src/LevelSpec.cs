using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the level builder must make for the coming mission. It sits on the CurrentMissionSetup
/// object: MissionSpec.SetupLevelSpec fills it, the mission data's LevelSpecMods adjust it and
/// CurrentMissionSetup names the locale scene.
/// </summary>
public class LevelSpec : MonoBehaviour
{
	public enum ePickupType
	{
		AMMO,
		CREDITS,
		RESEARCH_POINTS,
	}

	/// <summary>
	/// Mode names of an earlier build, kept for the code that still uses them: COVERT_OPS was the
	/// rescue mission, where scientists are saved. The mode itself is m_ModeType.
	/// </summary>
	public static class eModeType
	{
		public const eMode COVERT_OPS = eMode.RESCUE;
	}

	[Serializable]
	public class PickupCreationSpec
	{
		public ePickupType m_pickupType;
		public GameObject m_prefab;
		public int m_numToCreate;
	}

	/// <summary>
	/// An enemy type placed in the rooms, with its share of the places (its coverage).
	/// </summary>
	[Serializable]
	public class EnemyCreationSpec
	{
		public EnemySpec m_enemy;
		public float m_coverage;
	}

	public string m_localeName = string.Empty;
	public eMode m_ModeType = eMode.EXTERMINATE;

	public int m_gridRows = 400;
	public int m_gridColumns = 400;
	public float m_progressionLevel;
	public float m_difficultyScale;

	public int m_numRooms = 5;
	public int m_numSpawnBlocks = 1;
	public int m_numCivilians;
	/// <summary>
	/// Prefabs to use for the civilians (or escortees) instead of the builder's own.
	/// </summary>
	public List<GameObject> m_specificCivilians = new List<GameObject>();
	public int m_numEscortees;
	public int m_numObjectsToRepair;
	public float m_objectiveDistance;
	/// <summary>
	/// Percentage chance per room of an explosive object.
	/// </summary>
	public int m_oddsOfSpawningExplosiveObject;

	public List<EnemyCreationSpec> m_enemies = new List<EnemyCreationSpec>();
	/// <summary>
	/// Types that come out of the enemy spawners (reinforcement waves, repair attacks).
	/// </summary>
	public List<EnemySpec> m_spawnEnemies = new List<EnemySpec>();
	/// <summary>
	/// Enemies per room as a share of the room's maximum (1 = full).
	/// </summary>
	public float m_enemyCoverage;
	public int m_numPodsToSpawn;
	/// <summary>
	/// 0 puts the pods in the farthest rooms, 1 spreads them over all rooms.
	/// </summary>
	public float m_podSpread;
	public float m_timeBetweenRespawns;
	public int m_maxNumRespawns;

	public List<PickupCreationSpec> m_pickups = new List<PickupCreationSpec>();
	public int m_numIntelDroppers;

	public int m_moneyForCompleteSuccess;
	public int m_moneyPerCivilian;
	public int m_moneyPerRepairedObject;
	public int m_moneyForNeutralization;

	/// <summary>
	/// The count is drawn here, between min and max inclusive (just min when max is not above it).
	/// value is what one pickup is worth to its caller; nothing reads it here.
	/// </summary>
	public void AddPickup(ePickupType type, GameObject prefab, int value, int minNumToCreate, int maxNumToCreate)
	{
		PickupCreationSpec spec = new PickupCreationSpec();
		spec.m_pickupType = type;
		spec.m_prefab = prefab;
		spec.m_numToCreate = maxNumToCreate > minNumToCreate ? UnityEngine.Random.Range(minNumToCreate, maxNumToCreate + 1) : minNumToCreate;
		m_pickups.Add(spec);
	}

	public void AddEnemyType(EnemySpec enemy, float coverage)
	{
		EnemyCreationSpec spec = new EnemyCreationSpec();
		spec.m_enemy = enemy;
		spec.m_coverage = coverage;
		m_enemies.Add(spec);
	}

	public void AddSpawnEnemyType(EnemySpec enemy)
	{
		m_spawnEnemies.Add(enemy);
	}
}
