/*
 * Runs the repair mission mode. Awake adds extraction and game-state components and builds a
 * helper camera object. The Start coroutine waits for the world grid, an extraction area and the
 * local player, then lands an Osprey carrying an engineer and collects every RepairableObject in
 * the scene. Once the drop-off has landed, Update drives the engineer through following,
 * approaching and repairing, counts finished repairs and refreshes the HUD and compass.
 * UpdateCamera frames the object being repaired and holds the player inside a defend radius. The
 * mode finishes when all soldiers are down or the player is extracted, then posts results and
 * disables itself.
 */
using UnityEngine;
using System.Collections;

public class SearchAndRepairMode : MonoBehaviour
{
	private enum eEngineerState
	{
		FOLLOWING_PLAYER,
		MOVING_TO_OBJECT,
		UPDATING_FREE_SENTRY,
		ATTACK_COUNT_DOWN,
		REPAIRING_OBJECT,
		ENGINEER_DEAD
	}
	
	/// <summary>
	/// Squared distance, so the engineer only heads for an unrepaired object within 10 units (10 *
	/// 10 = 100), compared against sqrMagnitude.
	/// </summary>
	private const float DISTANCE_FOR_ENGINEER_TO_APPROACH_REPAIRABLE_SQ = 100.0f;
	/// <summary>
	/// Distance along the hit surface's normal at which the engineer's repair spot is placed, so he
	/// stands 0.65 units clear of the collider rather than on it.
	/// </summary>
	private const float ENGINEER_OFFSET_FROM_REPAIR_COLLIDER = 0.65f;

    private float m_repairIncrement = 0.0f;

    private GameModeExtractionLogic m_extractionLogic;
    private GameState m_gameState;
	/// <summary>
	/// Filled once in Start from every RepairableObject present then; its Count is the total shown
	/// as repaired/total on the HUD and passed to the results.
	/// </summary>
	private System.Collections.Generic.List<RepairableObject> m_objectsToRepair;
	private int m_numRepairedObjects;
    
    private float m_timeToRepairObject = 60.0f;
    
	private GameObject m_camera;
	private PlayerCamera m_playerCamera;
	private OspreyDropOff m_dropOffSetPiece;
	
	private Health				m_playerHealth;
	private Health				m_engineerHealth;
	private Civilian			m_engineer;
	
	private float m_resultsTimer = 0.0f;
	private bool m_finished = false;
	private bool m_giveFreeSentry = false;
	/// <summary>
	/// Set at the end of Start; Update will not start the game until it is true, since the
	/// engineer, health and drop-off references are null before then.
	/// </summary>
	private bool m_isReady = false;

	private MovementRotation m_movementRotation;
	/// <summary>
	/// True when any of three control schemes is present; UpdateCamera then jumps the look-at point
	/// every frame instead of easing it.
	/// </summary>
	private bool m_forceCameraSnap = false;
	
	private Vector3 m_lastPlayerPos;
	
	/// <summary>
	/// Height range picked by the player camera's zoom scale in UpdateCamera. The negative distance
	/// puts the camera on the far side of the object from the look-at point, and the look-at
	/// distance moves that point from the object toward the player.
	/// </summary>
	public float m_minCameraHeight = 18.0f;
	public float m_maxCameraHeight = 40.0f;
	public float m_cameraDistance  = -10.0f;
	public float m_lookAtDistance  = 3.0f;
	
	/// <summary>
	/// Smoothed look-at point carried between frames by UpdateCamera.
	/// </summary>
	private Vector3 m_currentLookAt = Vector3.zero;

	private eEngineerState m_engineerState;
	private RepairableObject m_currentObject;
	/// <summary>
	/// Squared defend radius: 15 * 15 = 225, i.e. 15 units from the repaired object.
	/// </summary>
	private float MAX_PLAYER_RADIUS_DURING_DEFEND_SQ = 15 * 15;
	private Ray ray = new Ray();
	
	void Awake()
	{
		// Added in Awake rather than Start so Update can query them on frames before the Start
		// coroutine has finished.
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
        // Repair amount per second: 1/60 with the default time, so a quarter step of 0.25 in
        // repair level takes 15 seconds of repairing.
        m_repairIncrement = 1.0f / m_timeToRepairObject;
		// Bare object whose transform UpdateCamera sets each frame; ViewObjectCamera returns to it
		// after showing an object.
		m_camera = new GameObject("RepairObjectCamera");
		m_movementRotation = m_camera.AddComponent<MovementRotation>();
	}
	
	// Use this for initialization
	IEnumerator Start()
	{
		m_forceCameraSnap = (PlayerControls.Instance().GetComponentInChildren<MouseAndKeysControlScheme>()!=null ||
			PlayerControls.Instance().GetComponentInChildren<GamePadControlScheme>()!=null ||
			PlayerControls.Instance().GetComponentInChildren<CompoundControlScheme>()!=null);
		
		// Each yield waits one frame; the world grid must exist and be ready before the extraction
		// area is searched for.
		while(WorldGrid.Instance()==null || !WorldGrid.Instance().IsReady())
		{
			yield return 0;
		}

		ExtractionArea extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea; // Warning this finds disabled areas - we should care about the start one from WorldGrid
		while(extractionArea==null) {
			yield return 0;
			extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea; // Warning this finds disabled areas - we should care about the start one from WorldGrid	
		}

		// In this mode civilians are not taken to a safe point; the area and all its children are
		// activated.
		extractionArea.m_takeCiviliansToSafePoint = false;
		GameObjectUtils.SetActiveRecursively(extractionArea.gameObject, true);

		// Get player reference.
		while(LocalPlayer.Instance()==null)
		{
			yield return 0;
		}
		
		LocalPlayer		player		= LocalPlayer.Instance();
		m_playerHealth		= player.gameObject.GetComponent<Health>();
		m_playerCamera		= PlayerCamera.Instance();
	
		// Snapshot of the repairables present now; objects appearing later are never added, so the
		// total stays fixed.
		RepairableObject[] repairableObjects = FindObjectsOfType(typeof(RepairableObject)) as RepairableObject[];
		m_objectsToRepair = new System.Collections.Generic.List<RepairableObject>(repairableObjects);
        
        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = GameObject.Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;

		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
		
		// The play count decides two things below: the intro message's second argument is true for
		// fewer than 3 plays, and with one repairable a count of exactly 1 sets m_giveFreeSentry.
		int numTimesModePlayed = PlayerData15.Instance().GetNumPlays(eMode.REPAIR);
		
		if( m_objectsToRepair.Count > 1 )
		{
		    if( BuildSettings.UseLocalisedStrings() )
    	        m_dropOffSetPiece.SetIntroMessage( Localization.Get( "TEXT_Intro_Repair_Multi" ), numTimesModePlayed < 3 );
		    else
    	        m_dropOffSetPiece.SetIntroMessage( "Take the engineer to the Weapon Installations and ensure he gets them fixed", numTimesModePlayed < 3 );
		}
		else
		{
			m_giveFreeSentry = numTimesModePlayed == 1;
		    if( BuildSettings.UseLocalisedStrings() )
			    m_dropOffSetPiece.SetIntroMessage( Localization.Get( "TEXT_Intro_Repair_Single" ), numTimesModePlayed < 3 );
		    else
			    m_dropOffSetPiece.SetIntroMessage( "Take the engineer to the Weapon Installation and ensure he gets it fixed", numTimesModePlayed < 3 );
		}

		GameObject civilianPrefab = Resources.Load("Characters/Engineer", typeof(GameObject)) as GameObject;
		GameObject engineerGO = GameObject.Instantiate(civilianPrefab, player.transform.position, player.transform.rotation) as GameObject;
		
		// The engineer spawns at the player's pose, is registered with the drop-off set piece and
		// starts out following the player.
		m_dropOffSetPiece.AddObjectToDropOff(engineerGO);
		
		m_engineer = engineerGO.GetComponent<Civilian>();
		m_engineer.FollowObject(player.transform);
		m_engineerHealth = engineerGO.GetComponent<Health>();

		CanBeAttackedByEnemy canBeAttacked = engineerGO.GetComponent<CanBeAttackedByEnemy>();
		// Mathf.Lerp clamps its factor to 0..1, so progression 0 keeps the scale and 1 halves it;
		// e.g. at 0.5 it is multiplied by 0.75, and hardcore mode halves that again to 0.375.
		canBeAttacked.m_damageScale *= Mathf.Lerp(1,0.5f,CurrentMissionSetup.Instance().GetProgressionLevel());
		
		if(InGameProgressionData.Instance().IsHardcoreMode())
		{
			canBeAttacked.m_damageScale *= 0.5f;
		}

		// Everything Update dereferences has been assigned above this point.
		m_isReady = true;
		InGameMapCamera.Instance().SetMapAllViewable(true);
		if(ObjectiveWidget.Instance() != null){
			ObjectiveWidget.Instance().SetIcon(eMode.REPAIR);
		}
		
		TrackedObject<HudWidget_MissionObjective>.ForEach(a=>a.SetObjective(Localization.Get("TEXT_ObjectiveRepair")));
        
		UpdateHudProgress();
	}

	void Update()
	{
		if(!m_gameState.HasStarted()) {

			// Until the drop-off has landed nothing else runs, neither the engineer state machine
			// nor the end checks.
			if (!m_isReady || m_dropOffSetPiece==null || !m_dropOffSetPiece.HasLanded()) {
				return;
			}
			
			m_gameState.SetStarted();
		}

		if(m_finished)
		{
			// The timer was set on finishing (3 seconds for a wipe, 7 for extraction). Results go
			// out only once it is negative and, if the player was extracted, only after the
			// helicopter has been airborne for over 2.5 seconds.
			if (m_resultsTimer < 0.0f)
			{
				// Wait until player taken off
				if(!m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f)) {
					CurrentMissionResults results = CurrentMissionResults.Instance();
					RepairResults repairResults = new RepairResults(m_numRepairedObjects, m_objectsToRepair.Count);
					results.MissionFinished(repairResults, m_extractionLogic.IsPlayerExtracted()); // Hack dont count unless player extracted
					FEFlowController.Instance().SendFlowEvent("ON_RESULTS");
					
					// Stop this mode from running any more.
					enabled = false;
				}
			}
			
			m_resultsTimer -= Time.deltaTime;

			return;
		}
		
		UpdateEngineer();
		
		if(LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
		{
			// Both checks run in the same frame; if both hold, extraction wins because it runs
			// second and overwrites the timer with 7 seconds.
			m_finished = true;
			m_resultsTimer = 3.0f;
		}
		
		if(m_extractionLogic.IsPlayerExtracted())
		{
			m_finished = true;
			m_resultsTimer = 7.0f;
			m_gameState.SetFinished();
		}
	    
	    UpdateHudProgress();
	    
	    m_engineer.OptimiseFollowPath();
	}
	
	void UpdateHudProgress()
	{
	    // Progress text is repaired over total, e.g. 1/3.
	    if (ObjectiveWidget.Instance()!=null) {
			ObjectiveWidget.Instance().SetPrimaryText(m_numRepairedObjects+"/"+m_objectsToRepair.Count);
		}
		
		TrackedObject<HudWidget_MissionObjective>.ForEach(a=>a.SetRemaining(m_numRepairedObjects, m_objectsToRepair.Count));
		
	   	// Markers are rebuilt every call: cleared, then one per unrepaired object. After the
	   	// engineer dies none are added back, so the compass stays empty.
	   	CompassWidget.Instance().ClearObjectiveLocations(); 

		if (m_engineerState != eEngineerState.ENGINEER_DEAD)
		{
	        foreach( RepairableObject obj in m_objectsToRepair )
		    {
			    if( !obj.IsRepaired() )
    			   	CompassWidget.Instance().AddObjectiveLocation( obj.transform.position );
		    }
		}
	}
	
	void ShowHelpMessage( string text, float duration )
	{
	    // Prefers the hint bar and falls back to the help-message widget; if neither exists the
	    // message is dropped.
	    if( HintBar.Instance() != null )
		    HintBar.Instance().ShowHelp( text, duration );
		else if( HudWidget_HelpMessage.Instance() != null )
		    HudWidget_HelpMessage.Instance().ShowMessage( text, duration );
	}
	
	
	/// <summary>
	/// Engineer state machine, run once per playing frame from Update. Death is checked before the
	/// current state. FOLLOWING_PLAYER looks for a reachable object, MOVING_TO_OBJECT waits for
	/// arrival, and REPAIRING_OBJECT adds progress until the object is done, then goes back to
	/// following.
	/// </summary>
	void UpdateEngineer()
	{
		if( m_engineerState != eEngineerState.ENGINEER_DEAD && m_engineerHealth.IsDead() )
		{
			// Hand the view back to the player camera if another target, such as the repair
			// camera, is active.
			if(InGameCamera.Instance().GetTarget() != m_playerCamera.gameObject)
			{
				InGameCamera.Instance().InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
			}
			
			m_engineerState = eEngineerState.ENGINEER_DEAD;
			
			if( m_numRepairedObjects != m_objectsToRepair.Count )
			    ShowHelpMessage( Localization.Get("TEXT_Hud_Msg_Engineer_Dead_Get_Out"), 4.0f );
			
			// Marked complete even with repairs left, so the player can still extract without the
			// engineer.
			m_extractionLogic.SetObjectiveComplete();
		}
		else if( m_engineerState == eEngineerState.FOLLOWING_PLAYER )
		{
			Transform followObject = m_engineer.GetFollowObject();
			
			// Re-follow the current local player when the followed transform is gone or that
			// player's soldier is dead.
			if( followObject == null || followObject.GetComponent<LocalPlayer>().GetSoldierData().IsDead() )
			{
				Debug.LogWarning( "Player dead - following new player" );
				m_engineer.FollowObject(LocalPlayer.Instance().transform);
			}
			
			Vector3 engineerWorldPos = m_engineer.transform.position;
			
			foreach( RepairableObject obj in m_objectsToRepair )
			{
				Vector3 offset = obj.transform.position - engineerWorldPos;
				
				// A candidate must be unrepaired and within 10 units, and the engineer must not
				// overlap solid world within 1 unit, since the casts below would start inside that
				// geometry.
				if( !obj.IsRepaired() && offset.sqrMagnitude < DISTANCE_FOR_ENGINEER_TO_APPROACH_REPAIRABLE_SQ && !Physics.CheckSphere(engineerWorldPos, 1.0f, LayerManager.m_solidWorldLayers))
				{
					ray.origin = engineerWorldPos;
					ray.direction = offset;
					// Unity normalises Ray.direction, so this dot product is the offset's length:
					// offset (6, 0, 8) gives direction (0.6, 0, 0.8) and length 10.
					float rayLength = Vector3.Dot(offset, ray.direction);
					
					RaycastHit hitInfo;
					// The 0.5-radius sweep must hit nothing solid or hit a collider parented to
					// the object itself, so nothing else blocks a half-unit-wide path.
					if( !Physics.SphereCast( ray, 0.5f, out hitInfo, rayLength, LayerManager.m_solidWorldLayers ) || hitInfo.transform.parent.gameObject == obj.gameObject)
					{
						// A thin ray then finds the exact surface point and normal on the object,
						// and the engineer is sent 0.65 units out from that point.
						if( Physics.Raycast( ray, out hitInfo, rayLength, LayerManager.m_solidWorldLayers ) )
						{
							if( hitInfo.transform.parent.gameObject == obj.gameObject)
							{
								m_engineer.FixObject(obj.transform, hitInfo.point + hitInfo.normal * ENGINEER_OFFSET_FROM_REPAIR_COLLIDER );
								// Must be set before UpdateCamera, which reads its position.
								m_currentObject = obj;
								ShowHelpMessage( Localization.Get("TEXT_Protect_Engineer"), 4.0f );	
								ViewObjectCamera.Options options = new ViewObjectCamera.Options();
								options.m_returnToCamera = m_camera;
								options.m_duration = 1.0f;
								// Snaps the helper camera into place so ViewObjectCamera has a
								// settled pose to return to after its 1-second view.
								UpdateCamera(true);
								ViewObjectCamera.Instance().ViewObject(obj.gameObject, options);
								if(m_giveFreeSentry)
								{
										m_engineerState = eEngineerState.MOVING_TO_OBJECT;
										Debug.LogError("RILEY: deprecated", gameObject);
								}
								else
								{
									m_engineerState = eEngineerState.MOVING_TO_OBJECT;
								}
							}
						}
					}
				}
			}
		}
		else if( m_engineerState == eEngineerState.MOVING_TO_OBJECT )
		{
			UpdateCamera(false);
			
			Vector3 offset = m_currentObject.transform.position - m_engineer.transform.position;
			// Arrival means within 4 units (16 squared).
			if (offset.sqrMagnitude < 4.0f * 4.0f )
			{
				m_engineerState = eEngineerState.REPAIRING_OBJECT;
				
				InGameMusicDirector.Instance().ForceHighIntensity();
			}
		}
		else if(m_engineerState == eEngineerState.ATTACK_COUNT_DOWN)
		{
		}
		else if( m_engineerState == eEngineerState.REPAIRING_OBJECT )
		{
			UpdateCamera(false);
			
			// Level before this frame's increment, used below to detect crossing a quarter mark.
			float prevLevel = m_currentObject.GetRepairLevel();
			m_currentObject.Repair( m_repairIncrement*Time.deltaTime );
				
			if( m_currentObject.IsRepaired() )
			{
				m_engineerState = eEngineerState.FOLLOWING_PLAYER;
				// Follows the player whose Health was captured in Start.
				m_engineer.FollowObject(m_playerHealth.transform);
				m_currentObject = null;
				m_numRepairedObjects++;
				InGameCamera.Instance().InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
			    
				if( m_numRepairedObjects == m_objectsToRepair.Count )
				{
				    ShowHelpMessage( Localization.Get("TEXT_All_Repaired"), 6.0f );
					m_extractionLogic.SetObjectiveComplete();
				}
				else
				{
					// e.g. 3 objects with 1 repaired leaves 2 for the message.
					int remaining = m_objectsToRepair.Count - m_numRepairedObjects;
				    ShowHelpMessage( Localization.Get("TEXT_Repair_More",remaining),6.0f);
				}
				
				// Add completion stat.
				StatsData.Instance().OnWeaponsInstallationFixed();
				StatsAndAchievements.Instance().OnWeaponsInstallationFixed();
			}
			else
			{
				float newLevel = m_currentObject.GetRepairLevel();
				float maxNumSteps = 0.25f; // Over full range.
				
				// True when the level crosses a multiple of 0.25: previous 0.49 and new 0.51 give
				// floors 1 and 2. At each quarter the engineer moves to a new spot on the object.
				if( Mathf.FloorToInt(newLevel/maxNumSteps) != Mathf.FloorToInt(prevLevel/maxNumSteps) )
				{
					Vector3 objectPos = m_currentObject.transform.position;
					Vector3 objectOffset = objectPos - m_engineer.transform.position;
					
					// The engineer-to-object offset is turned 90 degrees about the vertical axis.
					// The ray starts two such offsets out to the side and points back at the
					// object, tested only against the object's own collider. The hit point plus
					// 0.65 along its normal becomes the engineer's next spot.
					objectOffset = Quaternion.Euler( 0.0f, 90.0f, 0.0f ) * objectOffset;
					
					ray.origin = objectPos + objectOffset * 2.0f;
					ray.direction = -objectOffset;
					RaycastHit hitInfo;
					
					Collider collider = m_currentObject.GetComponentInChildren<Collider>();
					
					bool rayHit = collider.Raycast( ray, out hitInfo, objectOffset.magnitude * 2.0f );
				       
					if( rayHit )
					{
						m_engineer.FixObject(m_currentObject.transform, hitInfo.point + hitInfo.normal * ENGINEER_OFFSET_FROM_REPAIR_COLLIDER );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Places the helper camera and the movement rotation around m_currentObject, which must be
	/// non-null. When snap is set, the remembered player position and the look-at point are reset
	/// instead of eased.
	/// </summary>
	void UpdateCamera(bool snap)
	{	
		Transform target = LocalPlayer.Instance().transform;
		
		Vector3 playerWorldPos = target.position;
		
		if(snap)
		{
			m_lastPlayerPos = playerWorldPos;
		}
		
		Vector3 objectWorldPos = m_currentObject.transform.position;
		
		float focusRange = (playerWorldPos - m_currentLookAt).magnitude;
		
		// Easing speed grows with the player's distance from the current look-at point: 3 units or
		// less gives 0, 10 or more gives 0.75 per second; e.g. 6.5 units gives t = 0.5 and a =
		// 0.375 * deltaTime.
		float t = Mathf.InverseLerp(3.0f,10.0f,focusRange);
		
		float a = Mathf.Lerp(0.0f,0.75f,t) * Time.deltaTime;
		
		Vector3 lookAt = objectWorldPos + (playerWorldPos - objectWorldPos).normalized * m_lookAtDistance;
		
		if(snap || m_forceCameraSnap)
		{
			m_currentLookAt = lookAt;
			a = 1.0f;
		}
		else
		{
			m_currentLookAt = Vector3.Lerp(m_currentLookAt,lookAt,a);
		}	
		
		Vector3 cameraDir = m_currentLookAt - objectWorldPos;
		cameraDir.Normalize();
		
		// With the default distance of -10, the camera sits 10 units from the object on the side
		// away from the look-at point. Its height is then replaced by a zoom-based value between
		// 18 and 40.
		Vector3 cameraPos = objectWorldPos + cameraDir * m_cameraDistance;
		
		cameraPos.y = Mathf.Lerp(m_minCameraHeight,m_maxCameraHeight,m_playerCamera.GetZoomScale());
		
		m_camera.transform.position = cameraPos;
		m_camera.transform.rotation = Quaternion.LookRotation(m_currentLookAt - m_camera.transform.position);
		
		Vector3 forward = (playerWorldPos - objectWorldPos);
		forward.y = 0.0f;
		
		float playerMoveDistance = (m_lastPlayerPos - playerWorldPos).magnitude;
		// Half the angle the player's last move subtends around the object: moving 1 unit at 5
		// units out gives asin(0.1), about 5.7 degrees.
		float angle = Mathf.Asin(0.5f * playerMoveDistance/forward.magnitude) * Mathf.Rad2Deg;
		
		Vector3 side = Vector3.Cross(Vector3.up,forward.normalized);
	
		// The turn's sign and size come from how far the player faces sideways relative to the
		// object.
		float v = Vector3.Dot(target.forward,side);
		
		m_movementRotation.m_rotation = Quaternion.LookRotation(forward) * Quaternion.Euler(0.0f,angle * v,0.0f);

		// If the player moved further out than last frame and is beyond 15 units, they are put
		// back along the same horizontal direction at last frame's distance from the object.
		if(forward.sqrMagnitude > (m_lastPlayerPos - objectWorldPos).sqrMagnitude && forward.sqrMagnitude > MAX_PLAYER_RADIUS_DURING_DEFEND_SQ)
		{
			Vector3 newForward = forward.normalized * (m_lastPlayerPos - objectWorldPos).magnitude;
			playerWorldPos = objectWorldPos + newForward;
			target.position = playerWorldPos;
		}
		
		m_lastPlayerPos = playerWorldPos;
	}
	
	public int GetObjectsRepaired()
	{
		return m_numRepairedObjects;
	}

}
