/*
 * Runs the rescue mission mode. Awake adds extraction, game-state and timer components. The Start
 * coroutine waits for the local player, lands an Osprey with an intro message matched to the
 * level's civilian count, and enables the first spawn block's extraction area. Once the drop-off
 * has landed, Update checks the end conditions, reacts to civilians dying or being picked up,
 * tracks following civilians in the order they joined, and refreshes the objective widgets. Near
 * the time limit it calls the extraction itself; after finishing it waits out a results timer,
 * posts the results and disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SearchAndRescueMode : MonoBehaviour
{
	private GameModeTimer m_timer;
	private GameModeExtractionLogic m_extractionLogic;
	private GameState m_gameState;
	private OspreyDropOff m_dropOffSetPiece;
	private LevelSpec m_levelSpec;
	
	private float m_resultsTimer = 0.0f;
	private bool m_finished = false;
	private int m_numCiviliansKilled = 0;
	private int m_numRescued = 0;
	private bool m_helicopterTriggered = false;
	
	/// <summary>
	/// Living, active, following civilians in the order they joined; each one after the first is
	/// checked against the one before it.
	/// </summary>
	List<Civilian> m_civilianRescueOrder = new List<Civilian>();
	/// <summary>
	/// Forces the order check to run again next frame even if the following count has not changed.
	/// </summary>
	private bool m_reorderCiviliansNextFrame = false;
	
	/// <summary>
	/// Last objective cache key; the key is never negative, so -1 forces the first refresh.
	/// </summary>
	int m_lastPrimaryGoalValue = -1;
	
	void Awake()
	{
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
		// The mission's time limit: GameModeTimer's default of 5 minutes.
		m_timer = gameObject.AddComponent<GameModeTimer>();
		m_timer.SetTime(5.0f * 60.0f);
	}
	
	// Use this for initialization
	IEnumerator Start()
	{
		while(LocalPlayer.Instance()==null)
		{
			yield return 0;
		}
		
		LocalPlayer player = LocalPlayer.Instance();

		m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
		
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = GameObject.Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
		
		// Exactly one civilian gets the singular message; otherwise the count is formatted into
		// the plural one. The second argument is true for fewer than 2 plays.
		if( m_levelSpec.m_numCivilians == 1 )
		{
		    if( BuildSettings.UseLocalisedStrings() )
			    m_dropOffSetPiece.SetIntroMessage( Localization.Get( "TEXT_Intro_Rescue_Single" ), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2  );
			else
			    m_dropOffSetPiece.SetIntroMessage( "Find the stranded Scientist and get him back here to be extracted", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2  );
		}
		else
		{
		    if( BuildSettings.UseLocalisedStrings() )
			    m_dropOffSetPiece.SetIntroMessage( string.Format(Localization.Get( "TEXT_Intro_Rescue_Multi" ),m_levelSpec.m_numCivilians), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2  );
			else
			    m_dropOffSetPiece.SetIntroMessage( m_levelSpec.m_numCivilians + " Scientists are stranded in the area, find them and get them back safely", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2  );
		}
		
		// Grab the first extraction area.
		ExtractionArea extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>();
		// Retries each frame until the first spawn block has an ExtractionArea child.
		while(extractionArea==null) {
			yield return 0;
			extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>();
		}
		// Unlike repair mode, civilians delivered here are taken to a safe point.
		extractionArea.m_takeCiviliansToSafePoint = true;
		GameObjectUtils.SetActiveRecursively(extractionArea.gameObject, true);

		if(ObjectiveWidget.Instance() != null){
			ObjectiveWidget.Instance().SetIcon(eMode.RESCUE);
		}
		
		TrackedObject<HudWidget_MissionObjective>.ForEach(a=>a.SetObjective(Localization.Get("TEXT_ObjectiveRescue")));
		
		UpdateObjectiveWidget();
	}

	// Update is called once per frame
	void Update()
	{
		if(!m_gameState.HasStarted()) {
			if (m_dropOffSetPiece==null || !m_dropOffSetPiece.HasLanded()) {
				return;
			}
			
			m_gameState.SetStarted();
		}
				
		if(m_finished) {
			// Results wait for the timer (3 seconds for a wipe, 6 for everyone aboard, 5 for a
			// timeout) and, if the player was extracted, until the helicopter has been airborne
			// for over 2.5 seconds.
			if (m_resultsTimer < 0.0f){
				// Wait until player taken off
				if(!m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f)) {
					CurrentMissionResults results = CurrentMissionResults.Instance();
					// Rescued count comes from the extraction logic and is scored against the
					// level's configured civilian total.
					RescueResults rescueResults = new RescueResults(m_extractionLogic.GetCiviliansSaved(), m_levelSpec.m_numCivilians);
					results.MissionFinished(rescueResults, m_extractionLogic.IsPlayerExtracted()); // Hack dont count unless player extracted
					FEFlowController.Instance().SendFlowEvent("ON_RESULTS");

					// Stop this mode from running any more.
					enabled = false;
				}
			}
			m_resultsTimer -= Time.deltaTime;
			return;
		}

		if(LocalSoldierController.Instance().AreAllDeadAndNotRevivable()) {
			m_finished = true;
			m_resultsTimer = 3.0f;
		}
		if(m_extractionLogic.IsEveryoneInChopper()) {
			m_finished = true;
			m_resultsTimer = 6.0f;
			m_gameState.SetFinished();
		}
		
		// Check for timeout
		if(m_timer!=null && m_timer.GetTimeToExtraction()<0.0f) { // abort
			// Past the time limit, the mission ends as a timeout only when the player is outside
			// the area or no extraction was called. Otherwise it keeps running and can still end
			// with everyone boarding.
			if(!m_extractionLogic.IsPlayerInArea() || !m_extractionLogic.IsExtractionCalled()) {
				m_extractionLogic.OnTimeUp();
				m_finished = true;
				m_resultsTimer = 5.0f;
			}
		}
		
		if(!m_finished) {
			// Check for deaths
			int numCivilians = CivilianController.Instance().GetNumCivilians();
			int numCiviliansAlive = CivilianController.Instance().GetNumCiviliansAlive();
			int numCiviliansDead = numCivilians - numCiviliansAlive;
			int followingCivilians = CivilianController.Instance().GetNumFollowingCivilians();
			// Reacts once per change in the dead count, so several deaths in one frame give one
			// message. When all have died the objective is marked complete so the player can
			// extract.
			if( numCiviliansDead != m_numCiviliansKilled) {
				if( numCivilians == numCiviliansDead)
				{
					HudWidget_PopupMessage.Instance().AddPrimaryMessage(Localization.Get( "TEXT_Hud_Msg_They_Have_All_Been_Killed"), 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE );
					m_extractionLogic.SetObjectiveComplete();
				}
				else
				{
					HudWidget_PopupMessage.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_A_Client_Killed"), 3.0f, HudWidget_PopupMessage.MessageType.NEGATIVE);
				}

				m_numCiviliansKilled = numCiviliansDead;
			}
			// Check for pickups.
			if(followingCivilians != m_numRescued) {
				// When every living civilian is following, none are left to find and the objective
				// completes.
				if(numCiviliansAlive == followingCivilians) {
					m_extractionLogic.SetObjectiveComplete();
				}
				m_numRescued = followingCivilians;
			}
			
			// Rebuilt when the following count no longer matches the list or a recheck was
			// requested, and only before extraction is called.
			if(followingCivilians != m_civilianRescueOrder.Count || m_reorderCiviliansNextFrame)
			{
				if(!m_extractionLogic.IsExtractionCalled())
				{
					// update order
					for(int c = 0; c < numCivilians; ++c) {
						
						Civilian civilian = CivilianController.Instance().GetCivilian(c);
						// Newly qualifying civilians are appended and those that stopped
						// following, died or were deactivated are removed, so the list keeps join
						// order.
						bool shouldBeInOrderList = civilian.IsFollowing() &&
						!civilian.IsDead() &&
						civilian.gameObject.activeInHierarchy;
						
						if(shouldBeInOrderList != m_civilianRescueOrder.Contains(civilian))
						{
							if( shouldBeInOrderList )
							{
								m_civilianRescueOrder.Add(civilian);
							}
							else
							{
								m_civilianRescueOrder.Remove(civilian);
							}
						}
					}
					
					m_reorderCiviliansNextFrame = false;
					
					if( m_civilianRescueOrder.Count > 0 )
					{
						Civilian c0 = m_civilianRescueOrder[0];
						
						// The head of the line should follow the local player; if it follows
						// something else and cannot see the player, the check is repeated next
						// frame.
						if( c0.GetFollowObject().GetComponent<LocalPlayer>() == null &&
							!c0.CheckForVisiblePlayer( LocalPlayer.Instance().transform ) )
						{
							m_reorderCiviliansNextFrame = true;
						}
					}
					
					for( int civIndex = 1; civIndex < m_civilianRescueOrder.Count; civIndex++)
					{
						Civilian civilian = m_civilianRescueOrder[civIndex];
						Civilian civilianToFollow = m_civilianRescueOrder[civIndex-1];
						
						// Each later civilian should follow the one before it; one that does not
						// and cannot see it also requests a recheck.
						if( civilian.GetFollowObject() != civilianToFollow.transform &&
							!civilian.CheckForVisiblePlayer( civilianToFollow.transform ) )
						{
							m_reorderCiviliansNextFrame = true;
						}
					}
				}
			}
		}
		
		UpdateObjectiveWidget();
		
		if(m_timer!=null) {
			float timeToExtraction = m_timer.GetTimeToExtraction();
			
			// Fires on the frame that brings the remaining time to 30 seconds or below: e.g. 30.01
			// left with a 0.02 frame gives 29.99.
			if( timeToExtraction > 30.0f && timeToExtraction - Time.deltaTime <= 30.0f )
				if( MessageManager2d.Instance() != null )
				    MessageManager2d.Instance().AddPrimaryMessage(Localization.Get("TEXT_Hud_Msg_Extraction_In_30_Seconds"), 3.0f);
	
			// Below 30 seconds left, the mode calls for extraction on its own.
			if( timeToExtraction < 30.0f && !m_helicopterTriggered )
			{
				  m_extractionLogic.CallForExtraction(false, false);
			}
		}
	}

	void UpdateObjectiveWidget() {
		int civsFound = CivilianController.Instance().GetNumFollowingCivilians();
		int civsToFind = CivilianController.Instance().GetNumCiviliansAlive();
		
		// Cache key combining both counts, e.g. 2 found of 5 alive gives 5002; the widgets and
		// compass refresh only when it changes.
		int objectiveCacheValue = civsFound + civsToFind*1000;
		if(m_lastPrimaryGoalValue != objectiveCacheValue) {
			if(ObjectiveWidget.Instance() != null) ObjectiveWidget.Instance().SetPrimaryText(civsFound.ToString()+"/"+CivilianController.Instance().GetNumCiviliansAlive());
			
			TrackedObject<HudWidget_MissionObjective>.ForEach(a=>a.SetRemaining(civsFound, CivilianController.Instance().GetNumCiviliansAlive()));
			
			m_lastPrimaryGoalValue = objectiveCacheValue;
			CompassWidget.Instance().ClearObjectiveLocations();
			for( int i = 0; i < CivilianController.Instance().GetNumCivilians(); i++)
			{
				Civilian civilian = CivilianController.Instance().GetCivilian( i );
				// Compass markers go only to civilians not yet following.
				if( !civilian.IsFollowing() )
					CompassWidget.Instance().AddObjectiveLocation( civilian.transform.position );
			}
		}
	}
}
