/*
 * Controls a rescuable civilian that waits in place until a soldier comes into sight, then follows
 * that soldier, follows a path, or walks to a repair point and works on it. Awake sets up the
 * attack, door-opening, health-bar and visibility components, and keeps attack and door opening
 * disabled until FollowObject or FollowPath enables them. An outside caller drives discovery
 * through CheckForVisiblePlayer and TestForCameraPan. Update advances the state machine, and
 * UpdateAnimation turns rigidbody speed into an animation state that IsFixingObject reports. All
 * of these share m_state, and any value other than STILL counts as rescued.
 */
using UnityEngine;

public class Civilian : MonoBehaviour
{
    void Awake()
    {
        m_followObjectComponent = GetComponent<CharacterFollowObject>();
        m_canBeAttackedByEnemy = GetComponent<CanBeAttackedByEnemy>();
        // Enemies cannot target the civilian while it waits; FollowObject and FollowPath enable
        // this again.
        m_canBeAttackedByEnemy.enabled = false;

        // The damage scale shrinks as progression rises, and Mathf.Lerp clamps the level to 0..1.
        // At level 0.5 the factor is 0.65, which gives a max of 0.65 and a min of 0.455.
        float damageFactor = Mathf.Lerp(1.0f, 0.3f, CurrentMissionSetup.Instance().GetProgressionLevel());
        m_maxDamageFactor = damageFactor * 1.0f;
        m_minDamageFactor = damageFactor * 0.7f;

        m_canBeAttackedByEnemy.m_damageScale = m_maxDamageFactor;

		// The REPAIR reduction affects only this starting scale, because OnHurt recomputes the
		// scale from the unreduced min and max.
		if( CurrentMissionSetup.Instance().GetMode() == eMode.REPAIR )
		{
			m_canBeAttackedByEnemy.m_damageScale *= 0.75f;
		}

        // Door opening stays off while the civilian waits and is enabled once it starts following.
        GetComponent<CanOpenDoors>().enabled = false;

        m_animState = eAnimState.FOLLOWING;
        SwitchAnimation(eAnimState.IDLE);

        RelayVisibilityMessages relayVisMessages = GameObjectUtils.AddRelayVisibilityComponent(this.gameObject);
        relayVisMessages.m_visibleCallbacks.Add(new OnBecameVisibleCallback(this.OnBecameVisible));

		HasFloatingHealthBar healthBar = this.gameObject.AddComponent<HasFloatingHealthBar>();
		healthBar.m_prefab = ((GameObject)Resources.Load("Extraction15/UI/CivilianHealthBar")).GetComponent<HudWidget_FloatingHealthBar>();
		// Places the floating health bar 2.5 units above the civilian's origin.
		healthBar.m_worldPosOffset = new Vector3(0.0f, 2.5f, 0.0f);
    }

    void Start()
    {
        RelayVisibilityMessages relayVisMessages = this.gameObject.GetComponentInChildren<RelayVisibilityMessages>();
        relayVisMessages.m_visibleCallbacks.Add(new OnBecameVisibleCallback(this.OnBecameVisible));

        // The first-sighting camera pan and hint are offered only to players with fewer than 3
        // recorded plays of RESCUE mode.
        m_lookAtCivilianWhenNextSpotted = PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 3;
    }

    void OnEnable()
    {        
        SwitchAnimation(eAnimState.IDLE);
    }

    void OnKilled(bool causedByPlayer)
    {
    }		
	
	void OnHurt(OnHurtParams info)
	{
        // The scale falls from max to min as health drops, and Lerp clamps m_newHealth to 0..1.
        // For example, with max 0.65 and min 0.455, a health of 0.5 gives about 0.55.
        m_canBeAttackedByEnemy.m_damageScale = Mathf.Lerp(m_minDamageFactor, m_maxDamageFactor, info.m_newHealth);
	}

    public bool IsDead()
    {
        return m_canBeAttackedByEnemy.IsDead();
    }

    public void StopFollowing()
    {
        // Attack and door opening stay enabled; only the movement and the state are reset.
        m_state = eState.STILL;
        m_followObjectComponent.StopFollowing();
    }

    public void FollowObject(Transform player)
    {        
        m_followObjectComponent.FollowObject(player);
        m_followObjectComponent.GetSteering().LookInVelocityDirection();
        m_state = eState.FOLLOWING_TRANSFORM;

        m_canBeAttackedByEnemy.enabled = true;
        this.gameObject.GetComponent<CanOpenDoors>().enabled = true;
    }
	
    /// <summary>
    /// Drops the follow target and marks the state as following a path, so the civilian counts as
    /// rescued while IsFollowing stays false until a target is set.
    /// </summary>
    public void FollowPath()
    {
        m_followObjectComponent.StopFollowing();
        m_followObjectComponent.GetSteering().LookInVelocityDirection();
        m_state = eState.FOLLOWING_PATH;

        m_canBeAttackedByEnemy.enabled = true;
        this.gameObject.GetComponent<CanOpenDoors>().enabled = true;
    }

    public void FixObject(Transform objectToFix, Vector3 pointToFix)
    {
        // Stores the stand point and the object's position, so Update can keep steering to the
        // first and then turn to face the second.
        m_state = eState.FIXING_OBJECT;
        m_followObjectComponent.SetTargetPosition(pointToFix);
        m_objectToFixPosition = pointToFix;
        m_objectToFixLookAtPosition = objectToFix.transform.position;
    }

    public bool IsFollowingObject(Transform obj)
    {
        // Compares GameObjects, so any Transform on the same object as the followed one matches.
        return m_followObjectComponent.m_objectToFollow != null &&
               m_followObjectComponent.m_objectToFollow.gameObject == obj.gameObject;
    }

    public Transform GetFollowObject()
    {
        return m_followObjectComponent.m_objectToFollow;
    }

    public bool IsFollowing()
    {
        // Both checks are needed, because the state stays FOLLOWING_TRANSFORM after the target is
        // destroyed until Update drops it to STILL.
        return m_state == eState.FOLLOWING_TRANSFORM && GetFollowObject() != null;
    }

    public bool HasBeenSeen()
    {
        return m_hasBeenSeen;
    }

    public bool CheckForVisiblePlayer(Transform playerTransform)
    {
        Vector3 displacement = playerTransform.position - this.transform.position;

        RaycastHit hitInfo;
        ray.origin = this.transform.position;
        // The cast is capped at 10 units, so a soldier any farther away is never seen.
        ray.direction = displacement;

        // Succeeds only when the first thing hit on the sight layers is the soldier itself, so any
        // collider on those layers in between hides the soldier.
        if( Physics.Raycast(ray, out hitInfo, 10.0f, (int) LayerManager.m_civilianSightLayers) )
        {
            if( hitInfo.collider.gameObject == playerTransform.gameObject )
            {
                // Seeing a soldier starts following at once, which also enables enemy attacks and
                // door opening.
                FollowObject(playerTransform);
                return true;
            }                
        }
        return false;
    }

    public void TestForCameraPan(Vector3 playerPosition, string message)
    {
        // No pan happens in the first 15 seconds of the level, or within 5 seconds of the view
        // camera's last use.
        if (Time.timeSinceLevelLoad > 15.0f &&
            ViewObjectCamera.Instance().GetTimeSinceLastUsed() > 5.0f)
        {
            // Compares squared distance against 225, so the player must be within 15 units.
            if ((playerPosition - this.transform.position).sqrMagnitude < 15.0f * 15.0f * 1.0f)
            {
                // Set on every close sighting, even after the pan has been used.
                m_hasBeenSeen = true;

                if (m_lookAtCivilianWhenNextSpotted)
                {
                    if( HintBar.Instance() != null )
                    {
                        HintBar.Instance().ShowHelp(message, 5.0f);
                    }
                    else if ( HudWidget_HelpMessage.Instance() != null )
                    {
                        HudWidget_HelpMessage.Instance().ShowMessage(message, 5.0f);
                    }

                    ViewObjectCamera.Instance().ViewObject(this.gameObject);
                    // Cleared, so each civilian pans the camera at most once.
                    m_lookAtCivilianWhenNextSpotted = false;
                }
            }
        }
    }

    public void OptimiseFollowPath()
    {
        m_followObjectComponent.OptimisePath(LayerManager.m_solidWorldLayers);
    }

    public void Update()
    {
        if (m_state != eState.STILL)
        {
            UpdateAnimation();
        }

        if (m_state == eState.FOLLOWING_TRANSFORM)
        {
            // The Unity null check also catches a destroyed target, which returns the civilian to
            // STILL so it no longer counts as rescued.
            if (!m_followObjectComponent.m_objectToFollow)
            {
                m_state = eState.STILL;
            }
        }

        if (m_state == eState.FIXING_OBJECT)
        {
            // 0.1 squared is about 0.32 units. Outside that distance the civilian keeps walking to
            // the repair point and re-issues the target whenever steering has none.
            if ((this.transform.position - m_objectToFixPosition).sqrMagnitude > 0.1f)
            {
                if (!m_followObjectComponent.GetSteering().HasTarget())
                {
                    m_followObjectComponent.SetTargetPosition(m_objectToFixPosition);
                }

                m_followObjectComponent.GetSteering().LookInVelocityDirection();                
            }
            else
            {                
                // Holds the civilian in place and turns it toward the object being fixed.
                rigidbody.velocity = Vector3.zero;
                m_followObjectComponent.GetSteering().LookAtPoint(m_objectToFixLookAtPosition);
            }
        }
    }

    enum eState
    {
        STILL,
        FOLLOWING_TRANSFORM,
        FIXING_OBJECT,
        FOLLOWING_PATH
    }

    void SwitchAnimation(eAnimState animState)
    {
        m_animState = animState;
    }

    void UpdateAnimation()
    {
        if (rigidbody == null)
        {
            return;
        }

        // Below 0.2 squared speed (about 0.45 units per second) the civilian counts as stopped.
        // Only then does it switch to FIXING, so IsFixingObject becomes true once the civilian has
        // arrived and halted.
        if ( rigidbody.velocity.sqrMagnitude < 0.2f )
        {
            if (m_state == eState.FIXING_OBJECT)
            {
                SwitchAnimation(eAnimState.FIXING);
            }
            else if (m_animState != eAnimState.IDLE)
            {
                SwitchAnimation(eAnimState.IDLE);
            }
        }
        else
        {
            if (m_animState != eAnimState.FOLLOWING)
            {
                SwitchAnimation(eAnimState.FOLLOWING);
            }
        }
    }

    void OnBecameVisible()
    {
        // Only a waiting civilian turns toward the player camera when it comes into view, and the
        // camera position's height is set to zero first.
        if (m_state == eState.STILL)
        {              
            PlayerCamera cam = PlayerCamera.Instance();

            if( cam != null )
            {
                Vector3 lookAtAxis = cam.transform.position;
                lookAtAxis.y = 0.0f;
                transform.rotation = Quaternion.LookRotation(lookAtAxis - transform.position);
            }
            else
            {                               
                Debug.LogWarning("ERROR: Civilian.OnBecameVisible() - PlayerCamera is NULL");
            }
        }
    }

    public bool IsFixingObject()
    {
        // Reads the animation state rather than m_state, so it stays false while the civilian is
        // still walking to the repair point.
        return m_animState == eAnimState.FIXING;
    }

    public bool IsRescued()
    {
        // FOLLOWING_TRANSFORM, FIXING_OBJECT and FOLLOWING_PATH all count as rescued.
        return (m_state != eState.STILL);
    }

    eState m_state;
    Vector3 m_targetPosition;
    CharacterFollowObject m_followObjectComponent;
    CanBeAttackedByEnemy m_canBeAttackedByEnemy;

    eAnimState m_animState;

    enum eAnimState
    {
        IDLE,
        FOLLOWING,
        FIXING
    };

    bool m_hasBeenSeen;

    /// <summary>
    /// Starting values that Awake replaces with values from the mission progression level.
    /// </summary>
    float m_maxDamageFactor = 0.5f;
    float m_minDamageFactor = 0.5f;

    Vector3 m_objectToFixPosition = Vector3.zero;
    Vector3 m_objectToFixLookAtPosition = Vector3.zero;

    bool m_lookAtCivilianWhenNextSpotted = true;
    public float m_runSpeedToAnimationFactor = 0.33f;

	/// <summary>
	/// A single Ray shared by every civilian; its origin and direction are rewritten before each
	/// cast.
	/// </summary>
	private static Ray ray = new Ray();
}
