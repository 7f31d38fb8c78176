/*
 * Runs the reinforcement game mode. Start waits for the world and the local player, reads the mode
 * spec to size the squad and the waves, places soldiers on random markers and estimates how long
 * enemies take to reach the player. Update holds play until the drop-off set piece lands, then
 * drives UpdateWave. UpdateWave counts down between waves, picks a wave type other than the last
 * one, and spawns enemies through the spawners at a rising rate. Each wave is tracked by a
 * WaveInProgress, and once all of them are acknowledged, extraction is called and results are
 * reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**********************************************************
 * ReinforcementMode.cs
 * Collection of conditions and effects for the reinforcement mode
***********************************************************/
public class ReinforcementMode : MonoBehaviour
{
	private const float MIN_TIME_BETWEEN_SPAWNS = 0.2f;
	private const float DIFFICULTY_MULTIPLIER_THREE_SOLDIERS = 1.2f;
	/// <summary>
	/// Squared so it can be compared with sqrMagnitude directly. Enemies farther than 30 units from
	/// the centre no longer hold a timed-out wave open.
	/// </summary>
	private const float DISTANCE_TO_IGNORE_ENEMIES_FOR_WAVE_TIMEOUT_SQ = 30f * 30f;
	private const float SPAWN_DELAY_SIGHT_DISTANCE = 25f;
	/// <summary>
	/// Radius around the player's start position that CapPlayerMovement clamps the player back
	/// inside.
	/// </summary>
	private const float MAX_PLAYER_RADIUS_FROM_CENTRE = 27f;

	// Mode times:
	private const float START_END_FREQUENCY_RATIO = 1.5f;
	/// <summary>
	/// Also reused as the results delay after the player is extracted.
	/// </summary>
	private const float TIME_BETWEEN_WAVES = 7f;
	private const float TIME_FROM_START_TO_FIRST_ENCOUNTER = 20f;

	// Objects in the scene/resources
	private OspreyDropOff m_dropOffSetPiece;
	private GameState m_gameState;
	private GameModeExtractionLogic m_extractionLogic;
	private EnemySpawner[] m_spawners;

	// Mode data from the spec
	public int m_numSoldiers = 4;
	private int m_totalNumWaves = 4;
	private int m_numEnemiesPerWave = 10;
	private float m_timeBetweenSpawns = 1f;

	// Mode state
	private int m_wave;
	private bool m_finished;
	private bool m_shownResults;
	private bool m_forceCameraToPlayer;
	private bool m_isReady;
	private Vector3 m_playerStartPosition = Vector3.zero;
	private float m_resultsTimer = 3f;

	/// <summary>
	/// Current phase of the wave loop; the switch in UpdateWave dispatches on it.
	/// </summary>
	private eWaveState m_waveState;
	/// <summary>
	/// Countdown in seconds until the next wave starts. It is set in Start and in FinishWave.
	/// </summary>
	private float m_waveStartTimer;
	private float m_timeSinceLevelStarted;
	/// <summary>
	/// Average time an enemy needs to walk from beyond sight distance to the player. It is computed
	/// once in Start and shapes wave timers and message delays.
	/// </summary>
	private float m_expectedTimeFromSpawnToTarget;
	private float m_timeInWave;

	/// <summary>
	/// Wave types the next wave may use. It is rebuilt after every pick so that the type just
	/// chosen is left out.
	/// </summary>
	private List<eWaveState> m_nextPossibleWaveTypes = new List<eWaveState>();
	private float m_storedGroupSize; // Used for small groups, need it as it going to be a decimal when scaled

	/// <summary>
	/// Filled in parallel with m_soldiersHealth, one entry per spawned soldier.
	/// </summary>
	private List<ReinforcementSoldier> m_soldiers = new List<ReinforcementSoldier>(6);
	private List<Health> m_soldiersHealth = new List<Health>(6);

	private Transform m_lastPlayerTransform;

	// Moved out of spawning wave logic:
	private List<WaveInProgress> m_waveData = new List<WaveInProgress>();

	// Member variables used for computation:
	private List<GameObject> m_spawnedEnemies = new List<GameObject>(32);
	/// <summary>
	/// Enemies created by a spawner but not yet active in the hierarchy. A wave cannot finish while
	/// this list holds any.
	/// </summary>
	private List<GameObject> m_pendingEnemies = new List<GameObject>();
	private int m_numOfEnemiesToSpawn = 10;
	private List<Transform> m_spawnParents = new List<Transform>();
	private float m_nextSpawnTime;
	private float m_currentSpawnFrequency;
	private float m_frequencyDeltaPerEnemy;
	/// <summary>
	/// Indices into m_spawners for the current direction, filled by SetSpawnersForParent.
	/// </summary>
	private List<int> m_availableSpawners = new List<int>(8);
	/// <summary>
	/// Round-robin cursor for all-directions waves. It carries over between waves.
	/// </summary>
	private int m_currentSpawnerIndex;
	private List<Vector3> m_spawnPath = new List<Vector3>(2);
	/// <summary>
	/// Directions not yet used by a one-direction wave. It is refilled with every parent once it
	/// runs empty.
	/// </summary>
	private List<Transform> m_directionsAvailableForOneSpawnerWave = new List<Transform>();

	/// <summary>
	/// STARTING_NEW_WAVE counts down to the next wave and COMPLETE means every wave is
	/// acknowledged. The last three are the active spawning patterns.
	/// </summary>
	private enum eWaveState
	{
		STARTING_NEW_WAVE = 0,
		COMPLETE,
		
		SMALL_GROUPS,
		ONE_DIRECTION,		
		ALL_DIRECTIONS
	}

	private void Awake()
	{		
		// Added here rather than in Start because Update reads m_gameState every frame, even while
		// Start is still yielding.
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
	}
	
	private IEnumerator Start()
	{
		while (WorldGrid.Instance() == null || WorldGrid.Instance().IsReady()==false)
		{
			// Yielding 0 waits one frame before checking again.
			yield return 0;
		}

		while (LocalPlayer.Instance() == null)
		{
			yield return 0;
		}

		LocalPlayer player = LocalPlayer.Instance();

		var landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();

		if (BuildSettings.UseLocalisedStrings())
		{
			// The second argument is true only for the player's first two plays of this mode.
			m_dropOffSetPiece.SetIntroMessage(Localization.Get("TEXT_Intro_Reinforcement"), (PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT) < 2));
		}
		else
		{
			m_dropOffSetPiece.SetIntroMessage("Keep the soldiers safe and don't let them enter the base!", (PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT) < 2));
		}

		float playerProgression = CurrentMissionSetup.Instance().GetProgressionLevel();
		float difficulty = CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale;

		ReinforcementModeSpec modeSpec = MissionSpecController.Instance().GetSpecForMode(eMode.REINFORCEMENT).GetComponentInChildren<ReinforcementModeSpec>();
		// At least two soldiers, though the count may drop lower later if there are too few
		// markers.
		m_numSoldiers = Mathf.Max(modeSpec.m_numOfSoldiers.Evaluate(playerProgression), 2);
		m_totalNumWaves = Mathf.Max(2, modeSpec.m_numOfWaves.Evaluate(playerProgression));
		m_numEnemiesPerWave = modeSpec.m_numEnemiesPerWaves.Evaluate(playerProgression);
		// Mathf.Lerp clamps difficulty to 0..1. For example, 10 enemies at difficulty 0.5 gives 10
		// * 1.1 = 11.
		m_numEnemiesPerWave = (int)(m_numEnemiesPerWave * Mathf.Lerp(1, DIFFICULTY_MULTIPLIER_THREE_SOLDIERS, difficulty));
		m_timeBetweenSpawns = modeSpec.m_timeBetweenSpawns.Evaluate(playerProgression);
		if (LocalSoldierController.Instance().GetNumSoldiers() == 3)
		{
			// With three soldiers the count rises again, for example floor(11 * 1.2) = 13.
			m_numEnemiesPerWave = Mathf.FloorToInt((float)m_numEnemiesPerWave * DIFFICULTY_MULTIPLIER_THREE_SOLDIERS);
		}

		// InverseLerp clamps to 0..1, so ammo of 1 or less adds nothing and 4 or more adds 15.
		// With an ammo of 2 the scale is 1/3, which adds 5.
		float specialWeaponScale = Mathf.InverseLerp(
										1f,
			                            4f,
										(float)Drone.Instance().GetTotalAmmo());
		m_numEnemiesPerWave += (int)(15f * specialWeaponScale);

		List<GameObject> soldierPrefabs = new List<GameObject>();
		for (int soldierPrefab = 0; soldierPrefab < 4; soldierPrefab++)
		{
			var prefab = Resources.Load("Characters/Reinforcement_Soldier_" + (soldierPrefab + 1), typeof(GameObject)) as GameObject;
			soldierPrefabs.Add(prefab);
		}

		// Prepare the position of the soldiers
		List<ReinforcementSoldierMarker> soldierMarkers = new List<ReinforcementSoldierMarker>(WorldGrid.Instance().GetComponentsInChildren<ReinforcementSoldierMarker>());
		InGameMapCamera.Instance().SetMapAllViewable(true);

		EnemyUpdateController.Instance().DisableRespawning();
		EnemyUpdateController.Instance().SetEnemyUpdateRadius(2000f); // Set the radius to something uber big

		// Make sure we have the marker for the spawns, in there case on the first click
		m_spawnPath.Clear();
		// Requires at least one marker. Enemies already alive get a one-point path to the first
		// marker.
		m_spawnPath.Add(soldierMarkers[0].transform.position);
		for (int enemies = 0; enemies < EnemyUpdateController.Instance().GetNumEnemiesAlive(); enemies++)
		{
			EnemyUpdateController.Instance().GetAliveEnemy(enemies).SendMessage("OnSpawn", m_spawnPath);
		}

		m_spawners = WorldGrid.Instance().GetComponentsInChildren<EnemySpawner>();

		// Create enough soldier:
		if (m_numSoldiers > soldierMarkers.Count)
		{
			Debug.LogWarning("Not enough markers for soldiers " + soldierMarkers.Count + "/" + m_numSoldiers);
			m_numSoldiers = soldierMarkers.Count;
		}

		for (int soldier = 0; soldier < m_numSoldiers; soldier++)
		{
			// Each chosen marker is removed afterwards, so no two soldiers share a marker.
			int markerIndex = Random.Range(0, soldierMarkers.Count);

			// The four prefabs are reused in turn: soldiers 0 to 3 take prefabs 1 to 4, and
			// soldier 4 takes prefab 1 again.
			GameObject prefab = soldierPrefabs[soldier % soldierPrefabs.Count];
			GameObject civilianGO = Instantiate(prefab, soldierMarkers[markerIndex].transform.position, soldierMarkers[markerIndex].transform.rotation) as GameObject;
			civilianGO.name += soldier;

			ReinforcementSoldier civilianComponent = civilianGO.GetComponent<ReinforcementSoldier>();
			m_soldiers.Add(civilianComponent);

			m_soldiersHealth.Add(civilianGO.GetComponent<Health>());

			soldierMarkers.RemoveAt(markerIndex);
		}

		m_playerStartPosition = player.transform.position;

		// Setup all the camera options
		LimitCamera cameraLimits = PlayerCamera.Instance().gameObject.AddComponent<LimitCamera>();
		// The box is lopsided: it reaches 22 units toward +x and -z but only 4 units toward -x and
		// +z.
		cameraLimits.m_minExtents = m_playerStartPosition - new Vector3(4f, 250f, 22f);
		cameraLimits.m_maxExtents = m_playerStartPosition + new Vector3(22f, 250f, 4f);

		RewardWhenKilled[] xpRewarders = WorldGrid.Instance().GetComponentsInChildren<RewardWhenKilled>(true);
		foreach (RewardWhenKilled xp in xpRewarders)
		{
			// Includes inactive rewarders, since true is passed above. Each kill value is
			// quartered, so 100 becomes 25.
			xp.m_killXPValue = (int)((float)xp.m_killXPValue * 0.25f);
		}

		if (ObjectiveWidget.Instance() != null)
		{
			ObjectiveWidget.Instance().SetIcon(eMode.REINFORCEMENT);
		}

		TrackedObject<HudWidget_MissionObjective>.ForEach((a) => a.SetObjective(Localization.Get("TEXT_ObjectiveReinforcement")));
		TrackedObject<HudWidget_MissionObjective>.ForEach((a) => a.SetRemaining(m_totalNumWaves));

		for (int i=0; i < 1; i++)
		{
			// Start the player off with some ammo
			LocalSoldierController.Instance().PickupAmmo();
		}

		float avgDistanceFromSpawner = 0;
		foreach (EnemySpawner spawner in m_spawners)
		{
			// Only distance beyond the sight distance counts. For spawners 45 and 65 units away
			// this gives 20 and 40, an average of 30.
			avgDistanceFromSpawner += Mathf.Max((spawner.transform.position - m_playerStartPosition).magnitude - SPAWN_DELAY_SIGHT_DISTANCE, 0f);
		}
		avgDistanceFromSpawner /= m_spawners.Length;

		// Uses the first spawner's speed, so at least one spawner must exist. An average of 30 at
		// speed 3 gives 10 s, and the first wave starts after 20 - 10 = 10 s.
		m_expectedTimeFromSpawnToTarget = avgDistanceFromSpawner / m_spawners[0].GetMinMoveSpeed();
		m_waveStartTimer = TIME_FROM_START_TO_FIRST_ENCOUNTER - m_expectedTimeFromSpawnToTarget;
		foreach (EnemySpawner spawner in m_spawners)
		{
			// Spawner parents are the distinct directions enemies can come from.
			if (!m_spawnParents.Contains(spawner.transform.parent))
			{
				m_spawnParents.Add(spawner.transform.parent);
			}
		}

		m_nextPossibleWaveTypes.Add(eWaveState.ONE_DIRECTION);
		m_nextPossibleWaveTypes.Add(eWaveState.SMALL_GROUPS);
		// All-directions waves are offered only when there is more than one direction.
		if (m_spawnParents.Count > 1)
		{
			m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
		}

		// Update will not start the level until this flag is set.
		m_isReady = true;
	}

	private void ShowHelpMessage(string text, float duration)
	{
		// Prefers the hint bar and falls back to the help message widget. If neither exists,
		// nothing is shown.
		if (HintBar.Instance() != null)
		{
			HintBar.Instance().ShowHelp(text, duration);
		}
		else if (HudWidget_HelpMessage.Instance() != null)
		{
			HudWidget_HelpMessage.Instance().ShowMessage(text, duration);
		}
	}

	public int GetTotalNumSoldiers()
	{
		return m_numSoldiers;
	}
	
	public int GetNumSoldiersAlive()
	{
		int alive = 0;
		foreach (Health soldier in m_soldiersHealth)
		{
			if (!soldier.IsDead())
			{
				alive += 1;
			}
		}
		return alive;
	}

	public int GetWaveNum()
	{
		return m_wave;
	}
	public int GetTotalNumOfWaves()
	{
		return m_totalNumWaves;
	}

	private void Update()
	{
		if (m_gameState.HasStarted() == false)
		{
			// The level starts only after Start has finished and the drop-off has landed.
			if (m_isReady && m_dropOffSetPiece!=null && m_dropOffSetPiece.HasLanded())
			{
					// Start the level
					m_gameState.SetStarted();				
			}

			return;
		}

		m_timeSinceLevelStarted += Time.deltaTime;

		// During the whole first wave, until FinishWave increments m_wave, soldier health is reset
		// to 1 every frame.
		if (m_wave==0)
		{
			foreach(Health soldier in m_soldiersHealth)
			{
				soldier.SetHealth (1f);
			}
		}

		// This latches: once the camera targets the player camera, it is held on the player camera
		// from then on.
		if (m_forceCameraToPlayer)
		{
			InGameCamera.Instance().SetTarget(PlayerCamera.Instance().gameObject);
		}
		else
		{
			m_forceCameraToPlayer = InGameCamera.Instance().GetTarget() == PlayerCamera.Instance().gameObject;
		}

		if (m_finished == true)
		{
			m_resultsTimer -= Time.deltaTime;

			// Results are sent once, after the timer runs out and either the helicopter left more
			// than 2.5 s ago or the whole squad is down for good.
			if (m_shownResults == false && m_resultsTimer < 0.0f)
			{
				if ((m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f) 
				    || LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
				{
					int waves = m_waveData.FindAll((a) => a.m_state == WaveInProgress.State.Acknowledged).Count;
					// For example, 3 of 4 waves acknowledged gives a score of 1 - 3/4 = 0.25.
					float waveScore = 1.0f - (float)waves / (float)m_totalNumWaves;
					ExterminationResults results = new ExterminationResults(CurrentMissionSetup.Instance().GetProgressionLevel(),
					                                                        waveScore * CurrentMissionSetup.Instance().GetProgressionLevel());
					results.m_progress = waves;
					results.m_target = m_totalNumWaves;
					
					CurrentMissionResults.Instance().MissionFinished(results, m_extractionLogic.IsPlayerExtracted());
					FEFlowController.Instance().SendFlowEvent("ON_RESULTS");
					m_shownResults = true;
				}
			}
			
			// After finishing, waves and movement clamping stop updating.
			return;
		}

		UpdateWave();

		if (m_extractionLogic.IsPlayerExtracted())
		{
			m_finished = true;
			m_resultsTimer = TIME_BETWEEN_WAVES;
			m_gameState.SetFinished();
		}
		else if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
		{
			m_finished = true;
			m_resultsTimer = 3f;
		}
		else if (m_waveState == eWaveState.COMPLETE && m_extractionLogic.IsExtractionCalled() == false)
		{
			m_finished = true;
			StartCoroutine(CallForExtraction());
		}

		// Stop the player doing silly things
		CapPlayerMovement();
	}

	// Checks to make sure that the player hasn't broken lose from the start position
	private void CapPlayerMovement()
	{
		// The cached transform is refreshed whenever the local player's transform changes.
		if (m_lastPlayerTransform != LocalPlayer.Instance().transform)
		{
			m_lastPlayerTransform = LocalPlayer.Instance().transform;
		}

		if (m_lastPlayerTransform != null)
		{
			Vector3 centre = m_playerStartPosition;
			Vector3 currentPosition = m_lastPlayerTransform.position;
			Vector3 dif = currentPosition - centre;

			// The full 3D offset is clamped. A player 30 units out is pulled back to 27 units
			// along the same direction.
			if (dif.sqrMagnitude > MAX_PLAYER_RADIUS_FROM_CENTRE*MAX_PLAYER_RADIUS_FROM_CENTRE)
			{
				m_lastPlayerTransform.position = centre + dif.normalized * MAX_PLAYER_RADIUS_FROM_CENTRE;
			}
		}
	}


	private IEnumerator CallForExtraction()
	{
		ShowHelpMessage(Localization.Get("TEXT_Hud_Msg_Reinforcement_Complete"), 5f);
		// Wait after the last reinforcements have killed the last of them off
		yield return new WaitForSeconds(3f);
		// Skips the call if extraction was called during the wait.
		if (m_extractionLogic.IsExtractionCalled() == true)
		{
			yield break; // Get out of this function
		}
		
		m_extractionLogic.CallForExtraction(true, true);
		m_resultsTimer = 3f;
		
	}

	private IEnumerator ShowWaveStartMessage(string message)
	{
		// For example, an expected travel time of 10 s gives a 5 s delay. m_wave is read after the
		// delay, not when the coroutine starts.
		yield return new WaitForSeconds(Mathf.Max(0f, m_expectedTimeFromSpawnToTarget-5f));
		
		string popupMessage = string.Empty;		
		if (m_wave == m_totalNumWaves - 1)
		{			
			popupMessage = Localization.Get("TEXT_Hud_Msg_Reinforcement_FinalWave");			
		}
		else
		{			
			popupMessage = Localization.Get("TEXT_Hud_Msg_Attack_Wave", m_wave + 1, m_totalNumWaves);			
		}
		HudWidget_PopupMessage.Instance().AddPrimaryMessage(popupMessage, 2f, HudWidget_PopupMessage.MessageType.NEUTRAL);
		yield return new WaitForSeconds(2f);
		

		ShowHelpMessage(message, 5f);
		if (MessageManager2d.Instance() != null)
		{
			MessageManager2d.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_Attack_Wave", m_wave, m_totalNumWaves), 3f);
		}

		if (ObjectiveWidget.Instance() != null)
		{
			ObjectiveWidget.Instance().SetPrimaryText(m_wave + "/" + m_totalNumWaves);
		}
	}

	private void UpdateWave()
	{
		m_timeInWave += Time.deltaTime;

		// Each wave that has just completed is acknowledged once, and the HUD shows how many waves
		// remain.
		foreach (WaveInProgress wave in m_waveData)
		{
			wave.Update(m_playerStartPosition);

			if (wave.m_state == WaveInProgress.State.Complete)
			{
				wave.m_state = WaveInProgress.State.Acknowledged;

				int numComplete = m_waveData.FindAll((a) => a.m_state == WaveInProgress.State.Acknowledged).Count;
				TrackedObject<HudWidget_MissionObjective>.ForEach((a) =>
				{
					a.SetRemaining(m_totalNumWaves - numComplete);
				});

				// COMPLETE needs every wave to have been created and acknowledged. The switch
				// below has no case for it, so spawning stops.
				if (m_waveData.Count == m_totalNumWaves &&
				    m_waveData.TrueForAll((a) => a.m_state == WaveInProgress.State.Acknowledged))
				{
					m_waveState = eWaveState.COMPLETE;
				}
			}
		}

		

		// Enemies that have become active move from pending to spawned. Spawned entries that are
		// gone or inactive are dropped.
		List<GameObject> spawnedThisFrame = m_pendingEnemies.FindAll((a) => a.activeInHierarchy);
		m_pendingEnemies.RemoveAll((a) => spawnedThisFrame.Contains(a));
		m_spawnedEnemies.AddRange(spawnedThisFrame);
		m_spawnedEnemies.RemoveAll((a) => a == null || !a.activeInHierarchy);

		switch(m_waveState) 
		{
			case eWaveState.STARTING_NEW_WAVE:
			{
				// Update the timer
				m_waveStartTimer -= Time.deltaTime;

				if (m_waveStartTimer < 0f)
				{
					// After the last wave is spawned this state just idles until the waves
					// complete.
					if (m_wave < m_totalNumWaves)
					{		
						// Setup the spawn rate for the wave
						m_numOfEnemiesToSpawn = GetNumOfEnemiesToSpawnInWave();

						// For example, a spacing of 1 s at wave 2 gives 1 + 2 * 0.2 = 1.4 spawns
						// per second.
						float averageFrequency = 1f / m_timeBetweenSpawns + m_wave * MIN_TIME_BETWEEN_SPAWNS;
						// Half of the spread around the average: (1.5 * 1.4 - 1.4) / 2.5 = 0.28.
						// The rate starts 0.28 below the average.
						float startFrequency = (START_END_FREQUENCY_RATIO*averageFrequency - averageFrequency)/2.5f;
						m_currentSpawnFrequency = averageFrequency - startFrequency;

						// Spread across the wave, the rate climbs linearly. With 10 enemies it
						// rises by 0.056 each, from 1.12 to 1.68.
						m_frequencyDeltaPerEnemy = startFrequency*2/m_numOfEnemiesToSpawn; 

						m_nextSpawnTime = Time.time + 1.0f / m_currentSpawnFrequency;

						// Setup this waves data:
						m_waveData.Add(new WaveInProgress());

						// Each case below refills the candidates with the other types only, so a
						// wave type never follows itself.
						eWaveState nextWaveType = m_nextPossibleWaveTypes.GetRandomElement();
						m_nextPossibleWaveTypes.Clear();

						switch(nextWaveType)
						{
							case eWaveState.SMALL_GROUPS:
							{
								m_nextPossibleWaveTypes.Add(eWaveState.ONE_DIRECTION);
								if (m_spawnParents.Count > 1)
								{
									m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
								}

								StartCoroutine(ShowWaveStartMessage(Localization.Get("TEXT_ReinforcementWave_Groups")));
								StartRandomSpawningWave();
								break;
							}

							case eWaveState.ONE_DIRECTION:
							{
								m_nextPossibleWaveTypes.Add(eWaveState.SMALL_GROUPS);
								if (m_spawnParents.Count > 1)
								{
									m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
								}

								StartCoroutine(ShowWaveStartMessage(Localization.Get("TEXT_ReinforcementWave_OneDirection")));
								StartOneSpawnerWave();
								break;
							}

							case eWaveState.ALL_DIRECTIONS:
							{
								m_nextPossibleWaveTypes.Add(eWaveState.ONE_DIRECTION);
								m_nextPossibleWaveTypes.Add(eWaveState.SMALL_GROUPS);

								StartCoroutine(ShowWaveStartMessage(Localization.Get("TEXT_ReinforcementWave_AllDirections")));
								StartAllDirectionsWave();
								break;
							}
						}
					}
				}
				break;
			}

			case eWaveState.SMALL_GROUPS:
			{
				UpdateRandomSpawningWave();
				break;
			}

			case eWaveState.ONE_DIRECTION:
			{
				UpdateOneSpawnerWave();
				break;
			}
			case eWaveState.ALL_DIRECTIONS:
			{
				UpdateAllDirectionsWave();
				break;
			}
				

		}
	}

	/// <summary>
	/// True when any active soldier has an active target.
	/// </summary>
	private bool IsEnemyTargeted()
	{
		foreach (ReinforcementSoldier soldier in m_soldiers)
		{
			if (soldier.gameObject.activeInHierarchy
			    && soldier.GetTarget() != null
			    && soldier.GetTarget().activeInHierarchy)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Tracks one wave's enemies so the wave can be judged done once they are dead or stay far from
	/// the centre.
	/// </summary>
	private class WaveInProgress
	{
		/// <summary>
		/// Time after which far-away enemies no longer keep the wave open. It is set by FinishWave.
		/// </summary>
		public float m_checkTime = 0f;

		public List<Health> m_pendingEnemies = new List<Health>();
		private List<Health> m_spawnedEnemies = new List<Health>();

		public State m_state = State.InProgress;

		public enum State
		{
			InProgress,
			AllSpawned,
			Complete,
			Acknowledged
		}

		public void Update(Vector3 centrePos)
		{
			List<Health> spawnedThisFrame = m_pendingEnemies.FindAll((a) => a.gameObject.activeInHierarchy);
			m_pendingEnemies.RemoveAll((a) => spawnedThisFrame.Contains(a));
			m_spawnedEnemies.AddRange(spawnedThisFrame);
			m_spawnedEnemies.RemoveAll((a) => a == null || a.IsDead() || !a.gameObject.activeInHierarchy);

			// A wave still spawning can never complete.
			if (m_state != State.AllSpawned)
			{
				return;
			}

			if (m_pendingEnemies.Count == 0 && m_spawnedEnemies.Count == 0)
			{
				m_state = State.Complete;
				return;
			}

			// After the check time, the wave counts as done if every remaining enemy is more than
			// 30 units from the centre.
			if (Time.time > m_checkTime)
			{
				if (m_spawnedEnemies.TrueForAll((a) => (a.transform.position - centrePos).sqrMagnitude > DISTANCE_TO_IGNORE_ENEMIES_FOR_WAVE_TIMEOUT_SQ))
				{
					m_state = State.Complete;
				}
			}
		}
	}

	private void FinishWave()
	{
		// Must run before m_wave increments, since it marks the wave that just finished spawning.
		m_waveData[m_wave].m_state = WaveInProgress.State.AllSpawned;
		m_waveData[m_wave].m_checkTime = Time.time + m_expectedTimeFromSpawnToTarget;
	
		m_wave++;
		m_waveState = eWaveState.STARTING_NEW_WAVE;
		// For example, a travel time of 10 s gives 7 + (10 - 7) = 10 s. A travel time of 20 s
		// gives only 3 s.
		m_waveStartTimer = TIME_BETWEEN_WAVES + (10f - 0.7f * m_expectedTimeFromSpawnToTarget);
	}

	private void StartRandomSpawningWave()
	{
		m_waveState = eWaveState.SMALL_GROUPS;
	}

	private void UpdateRandomSpawningWave()
	{
		// The spawn time advances by the interval rather than from now, so a long frame catches up
		// with several ticks.
		while(m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			// Each tick adds one enemy to the stored group instead of spawning it right away.
			m_storedGroupSize += 1;

			m_numOfEnemiesToSpawn -= 1;
			IncrementNextSpawnTime();

			bool spawnGroup = false;
			// A group is released on the last enemy, at 9 stored, or from 5 stored with a 20%
			// chance per tick.
			if (m_numOfEnemiesToSpawn==0)
			{
				spawnGroup = true;
			}
			else if (m_storedGroupSize >= 9)
			{
				spawnGroup = true;
			}			
			else if (m_storedGroupSize >= 5 && Random.value > 0.8f)
			{
				spawnGroup = true;
			}

			if (spawnGroup==true)
			{
				// Do the set up for this group:
				if (m_spawnParents.Count > 1)
				{
					// The previous direction is taken from the last SetSpawnersForParent call,
					// which may date from an earlier wave. The new group comes from a different
					// direction.
					Transform lastDirection = m_availableSpawners.Count > 0 ? m_spawners[m_availableSpawners[0]].transform.parent : null;
					List<Transform> newDirection = m_spawnParents.FindAll(a => a != lastDirection);
					Transform parent = newDirection.GetRandomElement();
					SetSpawnersForParent(parent);
				}
				else
				{
					SetSpawnersForParent(m_spawnParents[0]);
				}

				// Now spawn the group:
				for (int i = 0; i < m_storedGroupSize; i++)
				{
					// The group cycles through that direction's spawners. Seven enemies on three
					// spawners spawn at indices 0,1,2,0,1,2,0.
					int choice = m_availableSpawners[i % m_availableSpawners.Count];
					CreateEnemyAtSpawner(choice);
				}

				m_storedGroupSize = 0;
			}
		}

		if (IsWaveFinished())
		{
			FinishWave();
		}
	}

	private void StartOneSpawnerWave()
	{
		if (m_directionsAvailableForOneSpawnerWave.Count == 0)
		{
			m_directionsAvailableForOneSpawnerWave.AddRange(m_spawnParents);
		}

		// Each direction is used once before any repeats.
		Transform parent = m_directionsAvailableForOneSpawnerWave.PopRandomElement();

		SetSpawnersForParent(parent);

		m_waveState = eWaveState.ONE_DIRECTION;
	}

	private void SetSpawnersForParent(Transform parent)
	{
		m_availableSpawners.Clear();
		for (int i = 0; i < m_spawners.Length; i++)
		{
			if (m_spawners[i].transform.parent == parent)
			{
				m_availableSpawners.Add(i);
			}
		}
	}

	private void UpdateOneSpawnerWave()
	{
		while (m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			// Checked before the count drops, so with 25 left the counts 20 and 10 spawn from any
			// spawner in the world.
			if (m_numOfEnemiesToSpawn % 10 == 0)
			{
				// 10% of the time spawn from a different direction
				int spawnerIndex = Random.Range(0, m_spawners.Length);
				SpawnEnemy(spawnerIndex);
			}
			else
			{
				int spawnerIndex = Random.Range(0, m_availableSpawners.Count);
				SpawnEnemy(m_availableSpawners[spawnerIndex]);
			}
		}

		if (IsWaveFinished())
		{
			FinishWave();
		}
	}

	private int GetNumOfEnemiesToSpawnInWave()
	{
		// The expected survivor count falls from all soldiers to half over the waves. With 4
		// soldiers at wave 2 of 4, Lerp(4, 2, 0.5) = 3.
		float percentProgress = (float)m_wave/(float)m_totalNumWaves;
		int numSoldiersForPercent = (int)(Mathf.Lerp((float)m_numSoldiers, m_numSoldiers * 0.5f, percentProgress));
		int deadSoldierDiff = Mathf.Max(GetNumSoldiersAlive() - numSoldiersForPercent, 0);

		// Each soldier alive above that count adds 5 enemies. Four alive against 3 expected adds
		// 5.
		return m_numEnemiesPerWave + deadSoldierDiff*5;
	}

	private void StartAllDirectionsWave()
	{
		m_waveState = eWaveState.ALL_DIRECTIONS;
	}

	private void UpdateAllDirectionsWave()
	{
		while (m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			SpawnEnemy(m_currentSpawnerIndex);
			m_currentSpawnerIndex++;
			
			if (m_currentSpawnerIndex >= m_spawners.Length)
			{
				m_currentSpawnerIndex = 0;
			}
		}

		if (IsWaveFinished())
		{
			FinishWave();
		}
	}


	private bool IsWaveFinished()
	{
		// Finished only when every enemy has been created and become active.
		return (m_numOfEnemiesToSpawn <= 0 && m_pendingEnemies.Count==0);
	}

	private void SpawnEnemy(int spawnerIndex)
	{
		CreateEnemyAtSpawner(spawnerIndex);
		
		IncrementNextSpawnTime();
		m_numOfEnemiesToSpawn--;
	}

	private void CreateEnemyAtSpawner(int spawnerIndex)
	{
		m_spawnPath.Clear();
		m_spawnPath.Add(m_playerStartPosition);
		// Enemies walk a one-point path to the player's start position. A null result is not
		// counted in any list.
		GameObject newEnemy = m_spawners[spawnerIndex].CreateEnemyAfterTimeDelayForSpeed(m_spawnPath, SPAWN_DELAY_SIGHT_DISTANCE); 
		if (newEnemy != null)
		{
			m_pendingEnemies.Add(newEnemy);
			// Also recorded on the current wave so that WaveInProgress can track when it is
			// cleared.
			m_waveData[m_wave].m_pendingEnemies.Add(newEnemy.GetComponent<Health>());
		}
	}

	private void IncrementNextSpawnTime()
	{
		// The rate rises before the interval is taken, so each spawn comes slightly sooner than
		// the last.
		m_currentSpawnFrequency += m_frequencyDeltaPerEnemy;
		m_nextSpawnTime += 1 / m_currentSpawnFrequency;
	}		
}
