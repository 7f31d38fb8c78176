/*
 * Each frame, this reads one player's bindings from ButtonConfig and turns them into orders for
 * soldier 0 of LocalSoldierController: move target, shooting target, aim, grenade launcher, weapon
 * choice, leader cycling, reload, map and extraction. While the in-game map is showing, the same
 * input scrolls and zooms the map camera instead, and the frame returns early; it also returns
 * early while time is paused. Start adds the formation and auto-target components that Update
 * relies on. Asking for extraction before the objective is complete pauses the game and shows a
 * yes/no dialog, whose answer comes back through ConfirmExtraction.
 */
using System;
using UnityEngine;

/// <summary>
/// This script controls how the soldiers act in response to input. This allows us to quickly change control schemes. 
/// This script grabs the RelativeSoldierInput (joystick movement aim+shoot) and then send that to the map
/// </summary>
public class CompoundControlScheme : MonoBehaviour {
	
	/// <summary>
	/// Passed to every ButtonConfig query, so it picks whose bindings are read.
	/// </summary>
	public int playerId = 0;
	
	LocalSoldierController m_soldierController;
	GameModeExtractionLogic m_extractionLogic;
    SecondarySoldiersAutoTargetEnemies m_autoTarget;
    
    /// <summary>
    /// Shared by all instances; AutoAim overwrites its origin and direction before each cast.
    /// </summary>
    static Ray ray = new Ray();

    Vector3 m_relativeAim;
	
	public float m_moveScale = 1.6f;
    public float manualAimRange = 10.0f;

    /// <summary>
    /// Tracks which device aims: true means the mouse position is the target, false means the aim
    /// stick direction.
    /// </summary>
    bool m_mouseAim = true;
	
	float mapScrollScale = 1.5f;
	float mapZoomScale = 0.1f;
	
	/// <summary>
	/// Set only when the grenade modifier turned the launcher on, so releasing the modifier turns
	/// off only a launcher it turned on itself.
	/// </summary>
	bool m_grenadeHold = false;
	
	void Awake() {
	}

	void Start(){
		
		m_soldierController = LocalSoldierController.Instance();
        
        gameObject.AddComponent<MaintainSoldierFormation>();
        // Kept because Update calls UpdateTargets on it every frame in which all-shoot is not
        // held.
        m_autoTarget = gameObject.AddComponent<SecondarySoldiersAutoTargetEnemies>();
	}
	
	void Update(){
		
		ButtonConfig config = ButtonConfig.Instance();
        
        Quaternion rotation = InGameCamera.Instance().GetMovementRotation();
        
        // Map input rotates by the same camera rotation as movement, so the scroll direction
        // matches the view.
        if ( InGameMap.Instance().IsShowing() ) {
            Vector2 globeScroll = config.GetGlobeRotate();
			
			Vector3 scrollDir = (rotation * new Vector3( globeScroll.x, 0.0f, globeScroll.y ));
			InGameMapCamera.Instance().Scroll( scrollDir * mapScrollScale );
			InGameMapCamera.Instance().Zoom( config.GetGlobeZoom() * mapZoomScale );
            
            // close the map screen.
            if ( config.IsPressed( ButtonConfig.ControlOperation.Map, playerId ) ) {
                FEFlowController.Instance().SendFlowEvent( "ON_RESUMED" );
            }
            return;
        }
        
        // Unpaused only.
        if ( Time.timeScale == 0.0f ) {
            return;
        }
        
		LocalSoldierController.ManagedSoldier manSoldier = m_soldierController.GetManagedSoldier(0);
		PlayerState soldier = manSoldier.soldierState;

        if ( manSoldier.IsDead() || ( !manSoldier.IsActive() ) ) {
			return;
		}
		
		Vector3 moveDir = config.GetMoveDirection( playerId );
		moveDir = rotation * moveDir;
		// The target is a point ahead of the soldier, not a velocity: with an input of (1,0,0) and
		// no rotation, it lies 1.6 units along +X.
		soldier.m_targetMovePosition = manSoldier.transform.position + (moveDir * m_moveScale);
        
        m_relativeAim = ButtonConfig.Instance().GetAimDirection( playerId );
        
        if( m_mouseAim )
        {
            // The mode changes to whichever device was used last: stick aim without mouse movement
            // selects the stick, and any mouse movement goes back to the mouse.
            if( !ButtonConfig.Instance().HasMouseMoved() && ( m_relativeAim != Vector3.zero ) ) {
                m_mouseAim = false;
            }
        }
        else
        {
            if( ButtonConfig.Instance().HasMouseMoved() ) {
                m_mouseAim = true;
            }
        }

		// Handle aiming actions
		bool grenadeModifier = config.IsHeld( ButtonConfig.ControlOperation.GrenadeAimModifier, playerId );
		
		// We test for a mismatch between the hold state and the launcher state to
		// determine if we should toggle.
		if (grenadeModifier != soldier.IsLaunchingGrenade()) {
			
			// The launcher is toggled only when its state differs from the modifier. Holding the
			// modifier turns it on; releasing turns it off only when m_grenadeHold shows the hold
			// started it.
			if (grenadeModifier) {
				// Entering state
				m_grenadeHold = true;
				soldier.ToggleGrenadeLauncher();
			} else if (m_grenadeHold) {
				// Leaving state
				m_grenadeHold = false;
				soldier.ToggleGrenadeLauncher();
			}
		}

        bool isCurrentlyAGrenadier = soldier.IsLaunchingGrenade();
        // The grenade launcher fires once per press, while guns keep firing as long as the button
        // is held.
        bool shootOperation = isCurrentlyAGrenadier
        	? config.IsPressed( ButtonConfig.ControlOperation.Shoot, playerId )
        	: config.IsHeld( ButtonConfig.ControlOperation.Shoot, playerId );

        bool allShoot = config.IsHeld( ButtonConfig.ControlOperation.AllShoot, playerId );

        if( m_mouseAim )
        {
            if( m_soldierController.IsTargetingEnabled() ) {
                soldier.SetShoot( shootOperation || allShoot );
                if ( Time.timeScale != 0.0f ) {
                    soldier.m_desiredShootingTarget = InputUtils.GetScreenPositionOnXZPlane( ButtonConfig.Instance().GetMousePos(), 1.5f );
                    soldier.m_desiredShootingTarget.y = 0.0f;
                }
            } else {
                soldier.SetShoot( false );
            }
        }
        else
        {      
            soldier.SetShoot( shootOperation || allShoot );
            if( m_relativeAim != Vector3.zero ){
                
                Vector3 aim = rotation * m_relativeAim;
                soldier.m_desiredShootingTarget = AutoAim( soldier.transform.position, aim);
                
            }
            else if( shootOperation || allShoot ) {
                soldier.m_desiredShootingTarget = AutoAim( soldier.transform.position, manSoldier.transform.forward);
            }
            else{
                // With no stick aim and no shooting, the target is placed one unit ahead of the
                // soldier and 10000 units straight up.
                soldier.m_desiredShootingTarget = soldier.transform.position + 
                manSoldier.transform.forward + 
                    (Vector3.up * 10000.0f);
            }
        }

		if ( m_soldierController.IsTargetingEnabled() ) {
			bool aimOperation = config.IsHeld( ButtonConfig.ControlOperation.Aim, playerId );
			soldier.SetAim( aimOperation && !isCurrentlyAGrenadier );
		} else {
			soldier.SetAim( false );
		}

		// All-shoot copies the leader's target to the squad; otherwise the auto-target component
		// picks targets.
		if( allShoot ) {
			m_soldierController.CopyLeaderShootingTarget();
		} else {
            m_autoTarget.UpdateTargets();
        }

        // Handle weapon changing
        if ( !grenadeModifier ) { // Only do when the grenade aim modifier isnt held
            // Primary, secondary and fallback map to indices 0, 1 and 2, checked in that order.
            // Picking a weapon also cancels the grenade launcher, even when that weapon is already
            // armed.
            int newWeaponIndex = -1;
            
            if ( config.IsPressed( ButtonConfig.ControlOperation.PrimaryWeapon, playerId ) ) {
                newWeaponIndex = 0;
            } else if ( config.IsPressed( ButtonConfig.ControlOperation.SecondaryWeapon, playerId ) ) {
                newWeaponIndex = 1;
            } else if ( config.IsPressed( ButtonConfig.ControlOperation.FallbackWeapon, playerId ) ) {
                newWeaponIndex = 2;
            }

            if ( newWeaponIndex >= 0 ) {
                if ( newWeaponIndex != manSoldier.gunManager.GetArmedIndex() ) {
                    manSoldier.gunManager.ArmGun( newWeaponIndex, true );
                }
                soldier.CancelGrenadeLauncher();
            } else if ( config.IsPressed( ButtonConfig.ControlOperation.Grenades, playerId ) ) {
                soldier.ToggleGrenadeLauncher();
            }
        }

        if ( config.IsPressed( ButtonConfig.ControlOperation.CycleSoldier, playerId ) ) {
                m_soldierController.CycleLeader();
        }
        
        if ( config.IsPressed( ButtonConfig.ControlOperation.Reload, playerId ) ) {
            manSoldier.gunManager.Reload();
        }
        
        if ( config.IsPressed( ButtonConfig.ControlOperation.Map, playerId ) ) {
            FEFlowController.Instance().SendFlowEvent( "ON_MAP_ENTER" );
        }
        
		if ( config.IsPressed( ButtonConfig.ControlOperation.RequestExtraction, playerId ) ) {
			
			// The extraction logic is looked up on the first request and cached. If none exists,
			// the request does nothing.
			if ( m_extractionLogic == null ) {
				m_extractionLogic = 
					FindObjectOfType( typeof( GameModeExtractionLogic ) ) as GameModeExtractionLogic;
			}
			
			if ( m_extractionLogic != null ) {
				// Trigger extraction 
				if ( m_extractionLogic.IsPlayerInArea() && 
					 !m_extractionLogic.IsExtractionCalled() ) {
				
					if ( m_extractionLogic.IsObjectiveComplete() ) {
						CallForExtraction();
					} else {
						// The pause request is keyed by this gameObject, and ConfirmExtraction
						// removes it with the same key.
						TimeScaleController.Instance().AddPauseRequest( gameObject, 0.0f );
						YesNoDialog.InitScreen( Localization.Get("TEXT_ConfirmExtractEarly"), ConfirmExtraction );
                        FEScreenManager.Instance().PushScreen( "YesNoDialog" );
					}
				}
			}
		}
	}
	
	// The callback for the yesno dialog
	void ConfirmExtraction( bool confirm ) {
		// The pause is removed before the answer is checked, so both yes and no resume the game.
		TimeScaleController.Instance().RemovePauseRequest( gameObject );
		
		if ( !confirm ) {
			return;
		}
		
		CallForExtraction();
	}
	
	void CallForExtraction() {
		m_extractionLogic.CallForExtraction( true, true ); 
	}

    public Vector3 AutoAim( Vector3 pos, Vector3 direction ) {

		ray.origin = pos;
		ray.direction = direction;

        // Put a spherecast
        RaycastHit hit;
        // This casts a 1.5-radius sphere up to 100 units. If it hits something shootable, the aim
        // bends to a point a quarter of the way from the object's position toward the hit point on
        // the ray. Example: pos (0,0,0), object at (10,0,0), ray point (8,0,2) give a lerp point
        // (9.5,0,0.5), a direction of about (0.999,0,0.053) and a result of about (9.99,0,0.53).
        if ( Physics.SphereCast( ray, 1.5f, out hit,100.0f, LayerManager.m_playerBulletCollisionLayers ) ) {
            
            CanBeShotByPlayer shootable = hit.collider.GetComponent<CanBeShotByPlayer>();
            if ( shootable != null ) {
                direction = ( Vector3.Lerp(
                hit.transform.position,
                ray.GetPoint( hit.distance ),
				0.25f )
				- pos );
                direction.Normalize();
            }
        }

		return pos + (direction*10.0f );
	}
}
