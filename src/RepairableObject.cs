/*
 * Tracks how far an object has been repaired, from 0 to 1, steps through staged effects as the
 * repair rises, and spawns enemies toward the object while repair is under way. Spawners arrive
 * through AddSpawner. Start then waits for AIController, builds up to three approach paths per
 * spawner and drops spawners that have none. Repair raises the condition, and Update starts
 * spawning on the first progress. After full repair it spawns up to ten more enemies at intervals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RepairableObject :MonoBehaviour {

	/// <summary>
	/// Ordered world points that an enemy follows from its spawner to the object.
	/// </summary>
	private class PathToObject {
		public List<Vector3> m_pathNodes = new List<Vector3>(8);
	}

	public Vector3 m_effectOffset = new Vector3(0.0f, 2.0f, 0.0f);

	public GameObject[] m_effects;
	float m_conditionBetweenEffects;
	int m_currentEffectIndex;

	int m_numEnemiesToSpawn = 10;
	float m_conditionPerEnemy = 0.1f;

	int m_waveNumber = 0;
	bool m_started = false;
	int m_numSpawnedAtEnd = 0;
	float m_spawnAtEndTimer = 5.0f;	

	float m_condition = 0.0f;	

	float m_runningTotal = 0.0f;

	List<EnemySpawner> m_availableSpawners = new List<EnemySpawner>(8);
	IntLinearProgression m_numEnemiesSquadHealthBias;

	/// <summary>
	/// Slot i holds the paths for m_availableSpawners[i]. When Start removes a spawner, later
	/// spawners shift down and their paths are rebuilt into the same slots, which leaves trailing
	/// slots null.
	/// </summary>
	List<PathToObject>[] m_spawnerIndexToTargetPaths = null;	

	float m_enemySpawnRateGradient = 0.3f;

	void Awake() {

		for (int i=0; i<m_effects.Length; i++) {
			// Each prefab entry is replaced by its instance, placed at the effect offset above the
			// object; element 0 is then shown, so at least one effect is required.
			m_effects[i] = Instantiate(m_effects[i], transform.position + m_effectOffset, Quaternion.identity) as GameObject;
			GameObjectUtils.SetActiveRecursively(m_effects[i], false);
		}

		GameObjectUtils.SetActiveRecursively(m_effects[0], true);

		// The effects split the repair range evenly; with four effects, each covers 0.25.
		m_conditionBetweenEffects = 1.0f / m_effects.Length;
	}
	
	IEnumerator Start() {

		while (AIController.Instance() == null) {
			yield return 0;
		}

		// One more frame passes after AIController appears before the mission spec is read.
		yield return 0;		

		SearchAndRepairModeSpec spec = FindObjectOfType(typeof(SearchAndRepairModeSpec)) as SearchAndRepairModeSpec;

		float playerProgression = CurrentMissionSetup.Instance().GetProgressionLevel();
		m_numEnemiesToSpawn = spec.m_numOfEnemiesToSpawn.Evaluate(playerProgression);
		// Adds five enemies per ammo above one, up to ten: 1 ammo adds 0, 2 adds 5, and 3 or more
		// adds 10.
		m_numEnemiesToSpawn += 5 * Mathf.Clamp(Drone.Instance().GetTotalAmmo() - 1, 0, 2);
		
		m_numEnemiesSquadHealthBias = spec.m_numEnemiesSquadHealthBias;
		m_enemySpawnRateGradient = spec.m_enemySpawnRateGradient;

		if (InGameProgressionData.Instance().IsHardcoreMode()) {
			// Hardcore mode scales the count by 0.8 to 0.9 according to difficulty and truncates
			// it; 20 at scale 0.5 becomes 17.
			m_numEnemiesToSpawn = (int)(m_numEnemiesToSpawn * Mathf.Lerp(0.8f, 0.9f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale));
		}

		Collider sentryCollider = gameObject.GetComponentInChildren<Collider>();

		m_spawnerIndexToTargetPaths = new List<PathToObject>[m_availableSpawners.Count];
		for (int i=0; i<m_availableSpawners.Count; i++) {

			m_spawnerIndexToTargetPaths[i] = new List<PathToObject>(3);

			EnemySpawner spawner = m_availableSpawners[i];
			// Nearest waypoint to a point four units out along the spawner's direction.
			AIWayPoint wayPoint = AIController.Instance().GetClosestWayPoint(spawner.transform.position + spawner.GetDirection() * 4.0f);

			//there is direct LOS to sentry gun, add spawner direction
			if (spawner.m_inOpenSpace && AIController.Instance().IsLineOfSightClear(spawner.transform.position, sentryCollider)) {
				PathToObject path = new PathToObject();				
				Vector3 dif = transform.position - spawner.transform.position;				
				// The path starts 0.1 units from the spawner, toward the object.
				path.m_pathNodes.Add(spawner.transform.position + dif.normalized * 0.1f);

				AddDestinationPointsToPath(path);
				m_spawnerIndexToTargetPaths[i].Add(path);
			}
			//try waypoint to sentry gun
			else if (AIController.Instance().IsLineOfSightClear(wayPoint.transform.position, sentryCollider)) {
				PathToObject path = new PathToObject();
				path.m_pathNodes.Add(wayPoint.transform.position);

				AddDestinationPointsToPath(path);
				m_spawnerIndexToTargetPaths[i].Add(path);				
			}
			//try waypoint links to sentry gun
			else {
				Vector3 objectJoin = transform.position - wayPoint.transform.position;								
				foreach (AIWayPointLink link in wayPoint.m_links) {					
					Vector3 linkEndPosition = link.m_end.transform.position;
					// Only links heading toward the object count, judged by a positive dot
					// product, and at most three paths are kept.
					if (Vector3.Dot(link.m_direction, objectJoin) > 0.0f) {
						
						if (AIController.Instance().IsLineOfSightClear(linkEndPosition, sentryCollider)) {					

							PathToObject path = new PathToObject();
							path.m_pathNodes.Add(wayPoint.transform.position);					
							path.m_pathNodes.Add(linkEndPosition);								

							AddDestinationPointsToPath(path);
							m_spawnerIndexToTargetPaths[i].Add(path);

							if (m_spawnerIndexToTargetPaths[i].Count == 3) {
								break;
							}
						}
					}
				}

				if (m_spawnerIndexToTargetPaths[i].Count == 0) {
					m_availableSpawners.RemoveAt(i);
					// Steps back so the spawner that shifted into slot i is processed next.
					i--;
				}
			}				
		}
	}

	void AddDestinationPointsToPath(PathToObject path) {
		
		// Appends four points five units from the object, forming a loop around it: the near side
		// facing the last node, a randomly chosen side, the far side and the opposite side. With
		// the last node at (0,0,-10) and the object at the origin, they are (0,0,-5), (±5,0,0),
		// (0,0,5) and the mirrored side.
		Vector3 dirToDestination = transform.position - path.m_pathNodes[path.m_pathNodes.Count - 1];
		Vector3 normToDestination = dirToDestination.normalized;

		Vector3 backPos = transform.position - normToDestination * 5.0f;
		path.m_pathNodes.Add(backPos);
			
		Vector3 mid = Vector3.Cross(Vector3.up, normToDestination);
		// Range(0,2) returns 0 or 1, so each side is picked half the time.
		if (Random.Range(0,2) == 0) {
			mid = mid * -1.0f;
		}

		Vector3 sidePos = transform.position + mid * 5.0f;

		path.m_pathNodes.Add(sidePos);		

		Vector3 frontPos = transform.position + normToDestination * 5.0f;
		path.m_pathNodes.Add(frontPos);

		Vector3 sidePos2 = transform.position - mid * 5.0f;
		path.m_pathNodes.Add(sidePos2);
	}
	
	void OnDrawGizmosSelected() {
		
		if (AIController.Instance() == null || m_spawnerIndexToTargetPaths == null)
			return;		

		for (int i=0; i<m_spawnerIndexToTargetPaths.Length; i++) {
			if (m_spawnerIndexToTargetPaths[i] == null) {
				continue;
			}
			
			for (int j=0; j<m_spawnerIndexToTargetPaths[i].Count; j++) {			
			
				PathToObject path = m_spawnerIndexToTargetPaths[i][j];				
				Gizmos.DrawSphere(path.m_pathNodes[0], 0.25f);

				for (int k=1; k<path.m_pathNodes.Count; k++) {
					Debug.DrawLine(path.m_pathNodes[k - 1], path.m_pathNodes[k]);
				}
			}
		}	
	}	

	/// <summary>
	/// Only spawners added before Start builds paths get a path slot.
	/// </summary>
	public void AddSpawner(EnemySpawner spawner, Vector3 direction) {
		spawner.SetDirection(direction);
		m_availableSpawners.Add(spawner);
	}

	public int GetNumSpawners() {
		return m_availableSpawners.Count;
	}

	public bool IsRepaired() {
		return m_condition >= 1.0f;
	}

	public float GetRepairLevel() {
		return m_condition;
	}

	/// <summary>
	/// Clamps at 1, so any repair past full stops exactly at full.
	/// </summary>
	public void Repair(float amount) {
		m_condition = Mathf.Min(m_condition + amount, 1.0f);
	}

	void Update () {

		if (!m_started && m_condition > 0.0f) {

			m_started = true;

			float totalSoldierHealth = LocalSoldierController.Instance().GetTotalSoldierHealth();
			int numBias = m_numEnemiesSquadHealthBias.Evaluate(totalSoldierHealth);		
			int totalEnemyCount = m_numEnemiesToSpawn + numBias;		
			// Each enemy accounts for an equal slice of the repair; 20 enemies plus a bias of 5
			// gives 0.04.
			m_conditionPerEnemy = 1.0f / (float)totalEnemyCount;
		}
		
		// With four effects, the index advances at 0.25, 0.5 and 0.75, at most one step per frame.
		if (m_currentEffectIndex != -1 && m_currentEffectIndex < m_effects.Length - 1 && m_condition >= m_conditionBetweenEffects * (1 + m_currentEffectIndex)) {
			GameObjectUtils.SetActiveRecursively(m_effects[m_currentEffectIndex], false);
			m_currentEffectIndex++;
			GameObjectUtils.SetActiveRecursively(m_effects[m_currentEffectIndex], true);					
		}

		if (m_currentEffectIndex != -1 && m_condition >= 1.0f) {
			for (int i=0; i<m_effects.Length; i++) {						
				GameObjectUtils.SetActiveRecursively(m_effects[i], false);
			}
		
			// -1 marks the effects as finished, so neither check runs again.
			m_currentEffectIndex = -1;
		}

		if (m_started) {

			if (!IsRepaired()) {

				// Wave 0 has a threshold of 0, so the first wave fires on the first progress; at
				// most one wave starts per frame.
				float conditionForNextWave = m_waveNumber * m_conditionPerEnemy;

				if (m_condition >= conditionForNextWave) {

					m_waveNumber++;
				
					// The rate rises by the gradient for each full quarter of repair. With a
					// gradient of 0.3 it is 0.55 below 0.25, 0.85 up to 0.5, 1.15 up to 0.75 and
					// 1.45 above that. Fractions carry over in m_runningTotal, so at 0.55 per
					// wave, roughly one enemy spawns every other wave.
					float spawnChancePerFrame = 1.0f + -1.5f * m_enemySpawnRateGradient + Mathf.Floor(m_condition / 0.25f) * m_enemySpawnRateGradient;
					m_runningTotal += spawnChancePerFrame;

					while (m_runningTotal >= 1.0f) {
						m_runningTotal--;
						SpawnEnemy();
					}
				}			
			}
			else {
				m_spawnAtEndTimer -= Time.deltaTime;

				// The first extra enemy comes five seconds after full repair, then one every two
				// seconds, ten in all.
				if (m_spawnAtEndTimer < 0.0f && m_numSpawnedAtEnd < 10) {
					SpawnEnemy();
					m_spawnAtEndTimer = 2.0f;

					m_numSpawnedAtEnd++;
				}
			}
		}
	}

	void SpawnEnemy() {
		// The same index picks both the spawner and its path list, which relies on the slot
		// alignment kept in Start.
		int spawnIndex = Random.Range(0, m_availableSpawners.Count);								
		int pathIndex = Random.Range(0, m_spawnerIndexToTargetPaths[spawnIndex].Count);				
	
		PathToObject path = m_spawnerIndexToTargetPaths[spawnIndex][pathIndex];
		m_availableSpawners[spawnIndex].Spawn(path.m_pathNodes);		
	}
}
