/*
 * Runs an escort mission. Start waits for the world grid and local player, spawns the drop-off
 * Osprey, builds a waypoint route through each block join to the extraction safe point, then
 * spawns the civilians and chains them so one leads and the rest follow. Update does nothing until
 * the drop-off has landed. After that, each frame it refreshes the compass and HUD, recounts dead
 * and saved civilians, chooses a state for the leader from where the player stands, and passes
 * that state on to followers. The mission ends when every soldier is dead, or when every civilian
 * is inactive and the player is near the target. A countdown then reports the results. m_civilians
 * and m_civilianHealth are parallel lists, matched index for index.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EscortMode : MonoBehaviour 
{
	/// <summary>
	/// The leader walks with the squad only while the player is within 20 units of it and ahead of
	/// it, toward its next waypoint.
	/// </summary>
	private const float	DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD	=		20.0f;
	/// <summary>
	/// Once the leader is within 12 units of the final path point, it keeps moving on wherever the
	/// player is.
	/// </summary>
	private const float	DISTANCE_LEADER_AUTO_GO_TO_EXIT				=		12.0f;
	/// <summary>
	/// Once all civilians are inactive, the player must get within this radius of m_targetLocation
	/// to finish. The gizmo circle around the target uses the same radius.
	/// </summary>
	private const float	DISTANCE_SQUAD_AUTO_GO_TO_EXIT				=		6.0f;

	/// <summary>
	/// The public default is replaced in Start by the level spec's escortee count, clamped to at
	/// least 1.
	/// </summary>
	public	int										m_numCivilians						=		2;
	
	private	GameObject								m_Osprey;
	private	OspreyDropOff							m_dropOffSetPiece;
	
	private	GameState 								m_gameState;

	/// <summary>
	/// SetFollowingChain replaces this with the first civilian that is still active and alive.
	/// </summary>
	private	Escortee								m_leaderCivilian;
	/// <summary>
	/// Index 0 holds the first civilian spawned, who starts as leader. Each entry's Health sits at
	/// the same index in m_civilianHealth.
	/// </summary>
	private	List<Escortee>							m_civilians							=	new List<Escortee>(6);
	private	List<Health>							m_civilianHealth					=	new List<Health>(6);

	/// <summary>
	/// Inactive civilians include both the dead and the saved, where saved means deactivated while
	/// still alive. UpdateCivilianStatusCounts refreshes all three counts.
	/// </summary>
	private	int										m_numInactiveCivilians				=		0;
	private	int										m_numSavedCivilians					=		0;
	private	int										m_numDeadCivilians					=		0;

	/// <summary>
	/// The last element is always the extraction safe point. Update, the compass and
	/// SendSoldiersToSafehouse all read it as the finish.
	/// </summary>
	private	List<Vector3>							m_path;

	private	Health									m_playerHealth;
	
	/// <summary>
	/// Seconds left before results are posted once m_finished is set: 3 when all soldiers died, 5
	/// on a successful finish.
	/// </summary>
	private	float									m_resultsTimer						=		0.0f;
	private	bool									m_finished							=		false;

	/// <summary>
	/// Set once Start has spawned everything. Update will not start the game state before this.
	/// </summary>
	private	bool									m_isReady;
	
	/// <summary>
	/// The rescue flare's position if one exists; otherwise the path's last point from before the
	/// safe point was appended.
	/// </summary>
	private	Vector3									m_targetLocation;

	public	bool									logcompass;

	void Awake()
	{
		// Added in Awake so that Update, which checks it every frame, always finds a GameState,
		// even while the Start coroutine is still waiting.
		m_gameState	=	gameObject.AddComponent<GameState>();
	}
	
	// Use this for initialization
	IEnumerator Start () 
	{
		// Start is a coroutine and polls once per frame until the world grid and the local player
		// exist.
		while (WorldGrid.Instance() == null || WorldGrid.Instance().IsReady() == false)
		{
			yield return 0;
		}
		
		while (LocalPlayer.Instance() == null)
		{
			yield return 0;
		}

		LocalPlayer	player		=	LocalPlayer.Instance();
		m_playerHealth			=	player.gameObject.GetComponent<Health>();
		
		// Create and set up the Osprey.
		GameObject	landingOspreyPrefab			=	Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		m_Osprey								=	Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece						=	m_Osprey.GetComponentInChildren<OspreyDropOff>();
		
		if (BuildSettings.UseLocalisedStrings() == true)
		{
			// The second argument is true while escort mode has been played fewer than two times.
			m_dropOffSetPiece.SetIntroMessage(Localization.Get("TEXT_Intro_Escort"), (PlayerData15.Instance().GetNumPlays(eMode.ESCORT) < 2));
		}
		else
		{
			m_dropOffSetPiece.SetIntroMessage("Escort the Soldiers to the bunker", (PlayerData15.Instance().GetNumPlays(eMode.ESCORT) < 2));
		}

		WorldGrid	worldGrid		=	FindObjectOfType(typeof(WorldGrid)) as WorldGrid;

		// Generate our path.
		m_path				=	new List<Vector3>(64);

		// For each join, the path goes to a point 2 units inside block A's exit, then 2 units past
		// the door. For example, a door at (10,0,0) facing (1,0,0) adds (8,0,0) and then (12,0,0).
		// If the line of sight from the previous point is blocked, an A* route is inserted first.
		// If A* fails, an error is logged and the two points are still added.
		foreach (BlockJoin block in worldGrid.m_blockJoins)
		{
			Vector3		doorPosition			=	block.m_blockA.GetWorldSpaceExitPosition(block.m_exitIndexA);
			Vector3		doorDirection			=	block.m_blockA.GetExitDirectionVector(block.m_exitIndexA);
			Vector3		nextPos					=	doorPosition + (doorDirection * 2.0f);
			// The first block is entered from the player's spawn position; later blocks start from
			// the last point added.
			Vector3		blockEntrance			=	m_path.Count > 0 ? m_path[m_path.Count - 1] : player.transform.position;
			Vector3		blockExit				=	doorPosition - (doorDirection * 2.0f);

			if (AIController.Instance().IsLineOfSightClear(blockEntrance, blockExit) == false)
			{
				List<Vector3>	intermediatePath	=	AIController.Instance().AstarRouteBetween(blockEntrance, blockExit, 25.0f);

				if (intermediatePath != null)
				{
					m_path.AddRange(intermediatePath);
				}
				else
				{
					Debug.LogError("Failed to generate path between points on escort route. Check waypoint coverage of level around " + block.m_blockA.name, block.m_blockA);
				}
			}

			m_path.Add(blockExit);
			m_path.Add(nextPos);
		}

		// Add the safe point as the finish.
		RescueFlare		foundFlare				=	FindObjectOfType(typeof(RescueFlare)) as RescueFlare;
		
		if (foundFlare != null)
		{
			m_targetLocation					=	foundFlare.transform.position;
		}
		else
		{
			// This fallback runs before the safe point is appended, so it picks the outer point of
			// the last door. It needs at least one block join to index into.
			m_targetLocation					=	m_path[m_path.Count - 1];
		}

		// Only the first escort end block is used. Its ExtractionArea's safe point becomes the
		// path's final element.
		ExtractionArea	extractionArea			=	worldGrid.m_escortEndBlocks[0].GetComponentInChildren<ExtractionArea>();
		m_path.Add(extractionArea.m_safePoint.position);

		// Find and setup our Escortee.
		LevelSpec	levelSpec			=	CurrentMissionSetup.Instance().GetLevelSpec();

		// Clamped so there is always a leader at index 0.
		m_numCivilians					=	Mathf.Max(levelSpec.m_numEscortees, 1);

		GameObject[]	escortPrefabs	=	new GameObject[m_numCivilians];

		// Civilians beyond the list's length reuse its first entry. For example, two specific
		// prefabs A and B with four civilians gives A, B, A, A.
		if (levelSpec.m_specificCivilians != null &&
			levelSpec.m_specificCivilians.Count > 0)
		{
			// Civilians past the list's length reuse its first prefab.
			for (int i = 0; i < m_numCivilians; ++i)
			{
				if (i < levelSpec.m_specificCivilians.Count)
				{
					escortPrefabs[i]	=	levelSpec.m_specificCivilians[i]; 
				}
				else
				{
					escortPrefabs[i]	=	levelSpec.m_specificCivilians[0];
				}
			}
		}
		else
		{
			GameObject	escorteePrefab		=	Resources.Load("Characters/Escortee", typeof(GameObject)) as GameObject;

			for (int i = 0; i < m_numCivilians; ++i)
			{
				escortPrefabs[i]			=	escorteePrefab;
			}
		}

		// The leader spawns on the player and is handed to the Osprey so it arrives with the
		// drop-off.
		GameObject		leaderCivilian			=	Instantiate(escortPrefabs[0], player.transform.position, player.transform.rotation) as GameObject;

		m_dropOffSetPiece.AddObjectToDropOff(leaderCivilian.gameObject);

		m_leaderCivilian						=	leaderCivilian.GetComponent<Escortee>();

		// Now add it to the state and the forward list.
		Health			leaderHealth			=	leaderCivilian.GetComponent<Health>();

		m_civilians.Add(m_leaderCivilian);
		m_civilianHealth.Add(leaderHealth);

		// Create an array of followers. As a temp measure.
		Vector3			firstWayPointDirection	=	(m_path[0] - player.transform.position).normalized;

		for (int i = 1; i < m_numCivilians; ++i)
		{
			// Followers line up behind the player, away from the first waypoint: follower i sits
			// i+1 units back, so 2 units for the first and 3 for the second.
			GameObject	civilianGO			=	Instantiate(escortPrefabs[i], player.transform.position - (firstWayPointDirection * (i + 1.0f)), player.transform.rotation) as GameObject;
			// Appends the index to the clone's name.
			civilianGO.name					+=	i;

			m_dropOffSetPiece.AddObjectToDropOff(civilianGO);

			Escortee	civilianComponent	=	civilianGO.GetComponent<Escortee>();

			m_civilians.Add(civilianComponent);
			m_civilianHealth.Add(civilianGO.GetComponent<Health>());
		}

		// Every civilian is still active here, so this only links each follower to the one in
		// front.
		SetFollowingChain();

		// Setup the in-game map now, which will give hints to where our data is.
		InGameMapCamera.Instance().SetMapAllViewable(true);

		EnemyUpdateController.Instance().DisableRespawning();

		m_isReady			=	true;

		if (ObjectiveWidget.Instance() != null)
		{
			ObjectiveWidget.Instance().SetIcon(eMode.ESCORT);
		}

		TrackedObject<HudWidget_MissionObjective>.ForEach(a => a.SetObjective(Localization.Get("TEXT_ObjectiveEscort")));

		UpdateHudStatus();

		// Wait for the player to move.
		while (m_playerHealth.rigidbody.velocity.sqrMagnitude < 0.2f)
		{
			yield return 0;
		}

		// The leader is given the route only after the player's rigidbody speed squared reaches
		// 0.2, so the escort does not set off before the player moves.
		m_leaderCivilian.Lead(m_path);
	}

	/// <summary>
	/// Finds the first civilian that is active and alive. If there is none, nothing changes. If
	/// that civilian is not the current leader, it takes over the old leader's remaining waypoints,
	/// or the old leader's position when no waypoint is set. Each later active, living civilian
	/// then follows the nearest such civilian before it, skipping the dead and the deactivated.
	/// </summary>
	private void SetFollowingChain()
	{
		int		firstActive		=	0;

		for (; firstActive < m_civilians.Count; ++firstActive)
		{
			if (m_civilians[firstActive].gameObject.activeInHierarchy && m_civilianHealth[firstActive].IsDead() == false)
			{
				break;
			}
		}

		if (firstActive == m_civilians.Count)
		{
			return;
		}

		// Hand the lead over to the first civilian still in play.
		if (m_civilians[firstActive] != m_leaderCivilian)
		{
			Escortee			newLeader		=	m_civilians[firstActive];
			CharacterSteering	oldSteering		=	m_leaderCivilian.GetComponent<CharacterSteering>();

			if (oldSteering.HasTarget())
			{
				newLeader.Lead(oldSteering.GetWayPointList());
			}
			else
			{
				newLeader.Lead(oldSteering.transform.position);
			}

			m_leaderCivilian	=	newLeader;
		}

		// Everyone else in play follows the one in front.
		Escortee	previous	=	m_civilians[firstActive];

		for (int i = firstActive + 1; i < m_civilians.Count; ++i)
		{
			if (m_civilians[i].gameObject.activeInHierarchy && m_civilianHealth[i].IsDead() == false)
			{
				m_civilians[i].Follow(previous.transform);
				previous	=	m_civilians[i];
			}
		}
	}
	
	// Update is called once per frame
	void Update() 
	{
		// The game state starts only after Start has finished and the Osprey has landed. Until
		// then Update returns early, so nothing below runs.
		if (m_gameState.HasStarted() == false)
		{
			if (m_isReady &&
				m_dropOffSetPiece != null &&
				m_dropOffSetPiece.HasLanded() == true)
			{
				m_gameState.SetStarted();
			}
			else
			{
				return;
			}
		}
		
		if (m_finished == true)
		{
			// This fires on exactly one frame: the one where the timer crosses from positive to
			// zero or below. For example, a timer of 0.01 with deltaTime 0.016 fires, and the next
			// frame sees a negative timer and does not fire again.
			if (m_resultsTimer > 0.0f && m_resultsTimer - Time.deltaTime <= 0.0f)
			{
				StatsData.Instance().OnSoldiersEscorted(m_numSavedCivilians);
				StatsAndAchievements.Instance().OnSoldiersEscorted(m_numSavedCivilians);
				
				CurrentMissionResults	results	=	CurrentMissionResults.Instance();
				RescueResults			rescue	=	new RescueResults(m_numSavedCivilians, m_numCivilians);
				
				results.MissionFinished(rescue, true);
				
				FEFlowController.Instance().SendFlowEvent("ON_RESULTS");
			}	
			
			m_resultsTimer	-=	Time.deltaTime;
			
			// While the countdown runs after a success, soldiers within 1 unit of the safe point
			// are deactivated, and the others keep re-optimising their steering paths.
			if (m_numSavedCivilians > 0)
			{
				Vector3		safePoint	=	m_path[m_path.Count - 1];
				
				for (int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); ++i)
				{
					LocalSoldierController.ManagedSoldier	managedSoldier	=	LocalSoldierController.Instance().GetManagedSoldier(i);
					
					if (managedSoldier.IsDead() == true)
					{
						continue;
					}
					
					LocalPlayer								soldier			=	managedSoldier.soldier;
					
					if (soldier.gameObject.activeSelf == false)
					{
						continue;
					}
					
					Vector3		delta	=	soldier.transform.position - safePoint;
					
					float		distSqrd	=	delta.sqrMagnitude;
					
					if (distSqrd < 1.0f)
					{
						soldier.gameObject.SetActive(false);
					}
					else
					{
						CharacterSteering	steering	=	soldier.GetComponent<CharacterSteering>();

						if (steering != null)
						{
							steering.OptimisePath(LayerManager.m_solidWorldLayers, 0.0f);
						}
					}
				}
			}
			
			return;
		}

		UpdateCompassTarget();

		UpdateHudStatus();

		LocalPlayer	player	=	LocalPlayer.Instance();

		// Fetched again every frame from the current LocalPlayer rather than kept from Start.
		m_playerHealth			=	player.gameObject.GetComponent<Health>();
		
		// A total squad wipe ends the mission with a 3-second timer but without calling
		// m_gameState.SetFinished.
		if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable() == true)
		{			
			m_finished			=	true;
			
			m_resultsTimer		=	3.0f;
			
			return;
		}

		// The civilian logic runs once the drop-off has landed or its object is inactive.
		if (	m_dropOffSetPiece.gameObject.activeInHierarchy == false ||
				m_dropOffSetPiece.HasLanded() == true)
		{
			UpdateCivilianStatusCounts();

			// Check to see if we have all made it to safety.
			if (m_numInactiveCivilians == m_numCivilians)
			{
				Vector3		playerPos		=	m_playerHealth.transform.position;
				Vector3		delta			=	playerPos - m_targetLocation;

				float		distSqrd		=	delta.sqrMagnitude;

				// The squared distance is compared against 6 squared, which is 36.
				if (distSqrd < (DISTANCE_SQUAD_AUTO_GO_TO_EXIT * DISTANCE_SQUAD_AUTO_GO_TO_EXIT))
				{
					// Send the soldiers to the carrier.
					SendSoldiersToSafehouse();

					m_finished		=	true;

					m_gameState.SetFinished();
	
					m_resultsTimer	=	5.0f;
					
					return;
				}
			}

			// -1 means the leader has no reason to move. Any other value is the player's lead over
			// the leader, and it decides between fighting while walking and moving on.
			float					shortestDistToLeaderFromPlayer	=	-1.0f;

			// Is the leader near the extraction point?
			CharacterSteering		leaderSteering					=	m_leaderCivilian.GetComponent<CharacterSteering>();
			float					distFromFinish					=	(m_leaderCivilian.transform.position - m_path[m_path.Count - 1]).sqrMagnitude;
			
			if (distFromFinish < (DISTANCE_LEADER_AUTO_GO_TO_EXIT * DISTANCE_LEADER_AUTO_GO_TO_EXIT))
			{
				// 10 is above the 3.0 fight threshold below, so a leader near the finish moves on
				// even while civilians are shooting.
				shortestDistToLeaderFromPlayer				=	10.0f;
			}
			else if (leaderSteering.HasTarget())
			{
				Vector3				playerPos				=	m_playerHealth.transform.position;
				Vector3				leaderPosition			=	m_leaderCivilian.transform.position;

				List<Vector3>		wayPointList			=	leaderSteering.GetWayPointList();

				// Skips waypoints within 1 unit of the leader. If every waypoint is that close, it
				// falls back to the steering's next waypoint.
				int					nextWayPointIndex		=	wayPointList.FindIndex(a => (a - leaderPosition).sqrMagnitude > 1.0f);
				
				Vector3				waypointPos		=	nextWayPointIndex == -1 ? leaderSteering.GetNextWayPointPosition() : wayPointList[nextWayPointIndex];
				
				Vector3				leaderWaypoint	=	waypointPos - leaderPosition;
				Vector3				leaderPlayer	=	playerPos - leaderPosition;

				// A waypoint within about 0.7 units (squared 0.5) counts as reached and gives 1.0.
				// That yields fighting while walking if anyone is shooting.
				if (leaderWaypoint.sqrMagnitude <= 0.5f)
				{
					shortestDistToLeaderFromPlayer		=	1.0f;
				}
				else if (Vector3.Dot(leaderWaypoint, leaderPlayer) > 0.0f && leaderPlayer.sqrMagnitude < (DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD * DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD))
				{
					// This is how far the player stands ahead of the leader along the waypoint
					// direction. For example, with direction (1,0,0), a player offset of (2,0,5)
					// gives 2, which is under 3, so fighting while walking if shooting. An offset
					// of (4,0,1) gives 4, so moving on.
					shortestDistToLeaderFromPlayer		=	Vector3.Dot(leaderWaypoint.normalized, leaderPlayer);
				}
			}

			// True if any civilian, the leader included, currently has a target.
			bool								shootingEscortee				=	false;

			foreach (Escortee civilian in m_civilians)
			{
				if (civilian.GetTarget() != null)
				{
					shootingEscortee				=	true;
				}
			}

			// If the leader should move: fighting while walking when shooting and the value is
			// under 3, otherwise moving on. If not: fighting in place when shooting, otherwise
			// idle.
			Escortee.eState	leaderDesiredState	=	Escortee.eState.IDLE;

			if (shortestDistToLeaderFromPlayer > -1.0f)
			{
				if (shootingEscortee && shortestDistToLeaderFromPlayer < 3.0f)
				{
					leaderDesiredState			=	Escortee.eState.FIGHTING_WALKING;
				}
				else
				{
					leaderDesiredState			=	Escortee.eState.MOVING_ON;
				}
			}
			else
			{
				if (shootingEscortee)
				{
					leaderDesiredState			=	Escortee.eState.FIGHTING_STILL;
				}
				else
				{
					leaderDesiredState			=	Escortee.eState.IDLE;
				}
			}

			m_leaderCivilian.SetState(leaderDesiredState);

			foreach (Escortee civilian in m_civilians)
			{
				if (civilian != m_leaderCivilian)
				{
					// Followers within 7 units of the leader copy its state. Those further back
					// keep moving to catch up: fighting states become fighting while walking, and
					// everything else becomes moving on.
					if ((civilian.transform.position - m_leaderCivilian.transform.position).sqrMagnitude < 7.0f * 7.0f)
					{
						civilian.SetState(leaderDesiredState);
					}
					else
					{
						Escortee.eState	desiredState		=	civilian.GetDesiredState();
						
						if (desiredState == Escortee.eState.FIGHTING_STILL || desiredState == Escortee.eState.FIGHTING_WALKING)
						{
							civilian.SetState(Escortee.eState.FIGHTING_WALKING);
						}
						else
						{
							civilian.SetState(Escortee.eState.MOVING_ON);
						}
					}
				}
			}
		}

		// This runs every frame after the game state starts, including before the drop-off has
		// landed.
		foreach (Escortee civilian in m_civilians)
		{
			if (civilian.gameObject.activeInHierarchy)
			{
				civilian.OptimiseFollowPath();
			}
		}
	}

	/// <summary>
	/// Recounts from health each call. Dead civilians count as inactive. Deactivated living
	/// civilians count as both inactive and saved.
	/// </summary>
	private void UpdateCivilianStatusCounts()
	{
		m_numSavedCivilians				=	0;

		int		numInactiveCivilians	=	0;
		int		numDeadCivilians		=	0;

		foreach (Health health in m_civilianHealth)
		{
			if (health.IsDead() == true)
			{
				++numDeadCivilians;
				++numInactiveCivilians;
			}
			else if (health.gameObject.activeInHierarchy == false)
			{
				++numInactiveCivilians;
				++m_numSavedCivilians;
			}
		}

		// The follow chain is rebuilt and messages shown only when the inactive count changes. Any
		// death or rescue changes it, so this reacts once per event rather than every frame.
		if (m_numInactiveCivilians != numInactiveCivilians)
		{
			SetFollowingChain();

			m_numInactiveCivilians		=	numInactiveCivilians;

			// Check to see if we have all made it to safety.
			if (m_numInactiveCivilians == m_numCivilians)
			{
				if (m_numSavedCivilians == m_numCivilians)
				{
					ShowHelpMessage(Localization.Get("TEXT_Hud_Msg_Escort_EveryoneSaved"), 7.0f);
				}
				else if (m_numSavedCivilians > 0)
				{
					ShowHelpMessage(Localization.Get("TEXT_Hud_Msg_Escort_SomeSaved"), 7.0f);
				}
				else
				{
					ShowHelpMessage(Localization.Get("TEXT_Hud_Msg_Escort_EveryoneDead"), 7.0f);
				}

				// Kept in step here as well, so the death-popup branch does not fire later for
				// deaths already covered by the final message.
				m_numDeadCivilians		=	numDeadCivilians;
			}
			else if (numDeadCivilians != m_numDeadCivilians)
			{
				if (m_numCivilians == numDeadCivilians)
				{
					HudWidget_PopupMessage.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_All_Clients_Killed"), 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE);
				}
				else
				{
					HudWidget_PopupMessage.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_A_Client_Killed"), 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE);
				}

				m_numDeadCivilians		=	numDeadCivilians;
			}
		}
	}

	private void UpdateHudStatus()
	{
		if (ObjectiveWidget.Instance() != null)
		{
			// Shows living-or-saved civilians out of the total. For example, one death out of
			// three reads "2/3".
			ObjectiveWidget.Instance().SetPrimaryText((m_numCivilians - m_numDeadCivilians) + ("/" + m_numCivilians));
		}

		TrackedObject<HudWidget_MissionObjective>.ForEach(a => a.SetRemaining(m_numCivilians - m_numDeadCivilians, m_numCivilians));
	}

	void UpdateCompassTarget()
	{
		// The compass is cleared and given exactly one objective per call.
		CompassWidget.Instance().ClearObjectiveLocations();

		// Once every civilian is inactive, the compass points at the finish target.
		if (m_numCivilians == m_numInactiveCivilians)
		{
			CompassWidget.Instance().AddObjectiveLocation(m_targetLocation);
			return;
		}
		
		// We're still working, so use the lead escort target position rather than the finish point.
		Camera	cam					=	InGameCamera.Instance().camera;
		
		Vector3	currentLocation		=	m_leaderCivilian.transform.position;
		Vector3	viewPortPoint		=	cam.WorldToViewportPoint(currentLocation);
		
		// A viewport coordinate outside -0.05 to 1.05 counts as offscreen. A clamp that changes
		// either value marks the point as off the screen.
		float	xClampResult		=	Mathf.Clamp(viewPortPoint.x, -0.05f, 1.05f);
		float	yClampResult		=	Mathf.Clamp(viewPortPoint.y, -0.05f, 1.05f);
		
		if (viewPortPoint.x != xClampResult || viewPortPoint.y != yClampResult)
		{
			// The leader is offscreen so just get a nice vector to them.
			CompassWidget.Instance().AddObjectiveLocation(currentLocation);
			return;
		}
		
		CharacterSteering	steering			=	m_leaderCivilian.GetComponent<CharacterSteering>();
		List<Vector3>		wayPoints			=	steering.GetWayPointList();
		
		if (wayPoints.Count == 0)
		{
			Debug.LogWarning("Escort leader has no path");
			CompassWidget.Instance().AddObjectiveLocation(m_path[m_path.Count - 1]);
			return;
		}

		if (wayPoints.Count == 1)
		{
			// We're there, so use the nav target.
			CompassWidget.Instance().AddObjectiveLocation(wayPoints[0]);
			return;
		}
		
		// Walk along the path to find where it first leaves the screen.
		Vector3	prevLoc		=	currentLocation;
		Vector3	prevViewPortPoint	=	viewPortPoint;
	
		// Steps along the leader's waypoints and stops at the first segment that leaves the
		// screen.
		for (int i = 0; i < wayPoints.Count; ++i)
		{
			Vector3	nextLoc		=	wayPoints[i];
			
			Vector3	nextViewPortPoint		=	cam.WorldToViewportPoint(nextLoc);
			
			// A negative viewport z means the waypoint is behind the camera. The segment is cut
			// where it crosses the near clip plane, and the cut point is used instead.
			if (nextViewPortPoint.z < 0.0f)
			{
				Vector3		nearPos				=	cam.transform.position + (cam.nearClipPlane * cam.transform.forward);
				
				Vector3		wayPointPos			=	prevLoc - nextLoc;
				Vector3		cameraNearPlanePos	=	prevLoc - nearPos;

				float		dotWayCam			=	Vector3.Dot(wayPointPos, cam.transform.forward);
				float		dotDeltaCam			=	Vector3.Dot(cameraNearPlanePos, cam.transform.forward);

				// Alpha is the fraction of the way from prev to next where the near plane lies.
				// For example, prev 5 units in front of the plane along forward and next 5 behind
				// gives 5/10 = 0.5, the midpoint.
				float		alpha				=	dotDeltaCam / dotWayCam;

				Vector3		screenSpaceNextLoc	=	prevLoc + (-wayPointPos * alpha);
				
				nextLoc				=	screenSpaceNextLoc;
				nextViewPortPoint	=	cam.WorldToViewportPoint(nextLoc);
			}
			
			xClampResult		=	Mathf.Clamp(nextViewPortPoint.x, -0.05f, 1.05f);
			yClampResult		=	Mathf.Clamp(nextViewPortPoint.y, -0.05f, 1.05f);
			
			if (nextViewPortPoint.x != xClampResult || nextViewPortPoint.y != yClampResult)
			{
				// This is offscreen.
				
				// Ok, so here we will wede between the two points. We need to figure out the first point they cross the screen edge.
				float		smallestScale		=	float.MaxValue;
				
				if (nextViewPortPoint.x != xClampResult)
				{
					// Fraction along the segment, in viewport x, where the clamp bound is hit. For
					// example, prev x 0.5 and next x 1.55 against bound 1.05 gives about 0.476.
					float	scale				=	Mathf.InverseLerp(prevViewPortPoint.x, nextViewPortPoint.x, xClampResult);
					
					smallestScale				=	Mathf.Min(scale, smallestScale);
				}
				
				if (nextViewPortPoint.y != yClampResult)
				{
					float	scale				=	Mathf.InverseLerp(prevViewPortPoint.y, nextViewPortPoint.y, yClampResult);
					
					// Taking the smaller of the x and y fractions picks whichever screen edge the
					// segment crosses first.
					smallestScale				=	Mathf.Min(scale, smallestScale);
				}
				
				// Interpolated in viewport space, depth included, then converted back into a world
				// point on the screen edge.
				Vector3		clampCameraSpacePos		=	Vector3.Lerp(prevViewPortPoint, nextViewPortPoint, smallestScale);
				Vector3		clampWorldSpace			=	cam.ViewportToWorldPoint(clampCameraSpacePos);
				
				CompassWidget.Instance().AddObjectiveLocation(clampWorldSpace);
				return;
			}
			
			prevLoc				=	nextLoc;
			prevViewPortPoint	=	nextViewPortPoint;
		}
		
		// Ok, so all points were onscreen, so fall back to the last one as we don't know what's around the corner.
		CompassWidget.Instance().AddObjectiveLocation(wayPoints[wayPoints.Count - 1]);
	}

	public int GetNumCiviliansSaved()
	{
		return m_numSavedCivilians;
	}

	public int GetMaxCivilians()
	{
		return m_numCivilians;
	}

	public Escortee GetLeader()
	{
		return m_leaderCivilian;
	}

	void OnDrawGizmosSelected()
	{
		if (m_path == null)
		{
			return;
		}

		// Draws each path segment with a sphere at its start point. The final point gets a line
		// but no sphere.
		for (int i = 1; i < m_path.Count; ++i)
		{
			Gizmos.color	=	Color.red;

			Gizmos.DrawWireSphere(m_path[i - 1], 1.0f);

			Gizmos.DrawLine(m_path[i - 1], m_path[i]);
		}

		Gizmos.color		=	Color.green;
		Gizmos.DrawWireSphere(m_targetLocation, DISTANCE_SQUAD_AUTO_GO_TO_EXIT);
	}

	private void SendSoldiersToSafehouse()
	{
		// Hands the soldiers over to AI for the walk out. This disables formation keeping and
		// player movement, zeroes the enemy and explosion damage scales, and adds steering at run
		// speed.
		MaintainSoldierFormation	mainForm	=	FindObjectOfType(typeof(MaintainSoldierFormation)) as MaintainSoldierFormation;
		mainForm.enabled						=	false;

		Transform	prevTransform				=	null;

		for (int i = 0; i < LocalSoldierController.Instance().GetNumSoldiers(); ++i)
		{			
			LocalSoldierController.ManagedSoldier	managedSoldier	=	LocalSoldierController.Instance().GetManagedSoldier(i);
			
			if (managedSoldier.IsDead() == true)
			{
				continue;
			}
			
			LocalPlayer								soldier			=	managedSoldier.soldier;
		
			LocalPlayerMovement						movement		=	soldier.GetComponent<LocalPlayerMovement>();
			movement.enabled										=	false;

			CanBeAttackedByEnemy					canAttacked		=	soldier.GetComponent<CanBeAttackedByEnemy>();
			canAttacked.m_damageScale								=	0.0f;

			CanBeDamagedByExplosion					damageExplosion	=	soldier.GetComponent<CanBeDamagedByExplosion>();
			damageExplosion.m_damagedByEnemyScale					=	0.0f;
			damageExplosion.m_damagedByPlayerScale					=	0.0f;

			CharacterSteering						steering		=	soldier.gameObject.AddComponent<CharacterSteering>();
			steering.SetSpeed(movement.m_runSpeed);
			steering.m_runSpeed										=	movement.m_runSpeed;
			steering.m_walkSpeed									=	movement.m_runSpeed;

			soldier.gameObject.AddComponent<AutoUpdateCharacterSteering>();
			
			// Only the first living soldier gets a route: the A* points, if any, followed by the
			// safe point itself. Every later soldier follows the previous living soldier at 1.5
			// units.
			if (prevTransform == null)
			{
				Vector3	safePoint	=	m_path[m_path.Count - 1];

				List<Vector3>	wayPoints	=	AIController.Instance().AstarRouteBetweenLOS(
					soldier.transform.position, safePoint, 25.0f);

				if (wayPoints != null)
				{
					steering.AddWayPoints(wayPoints);
				}

				steering.AddWayPoint(safePoint);
			}
			else
			{
				CharacterFollowObject	follow	=	soldier.gameObject.AddComponent<CharacterFollowObject>();
				follow.m_followObjectDistance	=	1.5f;
				follow.FollowObject(prevTransform);
			}

			prevTransform							=	soldier.transform;
		}
	}

	/// <summary>
	/// Prefers the hint bar, then the help-message widget. If neither exists, the message is
	/// dropped.
	/// </summary>
	private void ShowHelpMessage(string text, float duration)
	{
		if (HintBar.Instance() != null)
		{
			HintBar.Instance().ShowHelp(text, duration);
		}
		else if (HudWidget_HelpMessage.Instance() != null)
		{
			HudWidget_HelpMessage.Instance().ShowMessage(text, duration);
		}
	}
}
