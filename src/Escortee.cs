/*
 * Drives an escorted character that follows a transform, walks to a given path or point, or fights
 * the nearest visible enemy. While fighting is enabled, Update picks the enemy again every frame
 * with GetTarget. Callers read GetDesiredState and apply it with SetState, which turns the
 * character and pauses steering. Its damage scale falls with mission progression and falls again
 * as health drops.
 */
using UnityEngine;
using System.Collections.Generic;

public class Escortee : MonoBehaviour
{
    eState m_state;
    Vector3 m_targetPosition;
    CharacterSteering m_steering;
    CharacterFollowObject m_followObjectComponent;
    CanBeAttackedByEnemy m_canBeAttackedComponent;
    bool m_canFight;
    GameObject m_enemyToAttack;
    float m_maxDamageFactor = 0.5f;
    float m_minDamageFactor = 0.5f;

    void Awake()
	{
        m_steering = this.gameObject.GetComponent<CharacterSteering>();
        m_followObjectComponent = this.gameObject.GetComponent<CharacterFollowObject>();
		m_canBeAttackedComponent = this.gameObject.GetComponent<CanBeAttackedByEnemy>();

        m_followObjectComponent.m_followObjectDistance = 2.5f;

		HasFloatingHealthBar healthBar = this.gameObject.AddComponent<HasFloatingHealthBar>();
		healthBar.m_prefab = ((GameObject)Resources.Load("Extraction15/UI/CivilianHealthBar")).GetComponent<HudWidget_FloatingHealthBar>();
		healthBar.m_worldPosOffset = new Vector3(0.0f, 2.5f, 0.0f);
	}
	
	void Start()
	{        
		// At progression 0.5 the factor is 0.75, so the scale ranges from 0.525 at zero health to
		// 0.75 at full health.
		float damageFactor = Mathf.Lerp( 1.0f, 0.5f, CurrentMissionSetup.Instance().GetProgressionLevel() );
		m_maxDamageFactor = damageFactor * 1.0f;
		m_minDamageFactor = damageFactor * 0.7f;
		
		m_canBeAttackedComponent.m_damageScale = m_maxDamageFactor;
	}
	
	void OnKilled(bool causedByPlayer)
	{
        m_enemyToAttack = null;
	}
	
	void OnHurt(OnHurtParams info)
    {
        // Mathf.Lerp clamps m_newHealth to 0..1, so the scale stays between the two factors.
        m_canBeAttackedComponent.m_damageScale = Mathf.Lerp(m_minDamageFactor, m_maxDamageFactor, info.m_newHealth);
	}

	public void SetCanFight()
	{
		// Called from EscortGun.Start. Until then, Update never picks a target and GetDesiredState
		// always returns MOVING_ON.
		m_canFight = true;
	}

	public void Lead(List<Vector3> path)
	{
        m_state = eState.MOVING_ON;

        // Both Lead overloads drop any follow target and clear the old path before running, so
        // steering holds only the new route.
        m_followObjectComponent.StopFollowing();
        m_steering.ClearPath();
        m_steering.AddWayPoints(path);
        m_steering.Run();
    }

	public void Lead(Vector3 target)
	{
        m_state = eState.MOVING_ON;
        m_followObjectComponent.StopFollowing();
        m_steering.ClearPath();
        m_steering.SetTargetPosition( target );
        m_steering.Run();
    }

    public void Follow(Transform followTransform)
    {
        // Leaves m_state unchanged.
        m_followObjectComponent.FollowObject(followTransform);
    }

    public void OptimiseFollowPath()
    {
        m_steering.OptimisePath(LayerManager.m_solidWorldLayers, 0.5f);
    }

    public enum eState
    {
        IDLE,
        MOVING_ON,
        FIGHTING_WALKING,
        FIGHTING_STILL
	}

    public eState GetDesiredState()
    {
        // Fights only an active enemy: within 10 units it stands still, and farther away it keeps
        // walking.
        if (m_canFight && m_enemyToAttack != null && m_enemyToAttack.activeInHierarchy)
		{
            Vector3 displacement = m_enemyToAttack.transform.position - this.transform.position;
            float distSqr = displacement.sqrMagnitude;

            if( distSqr < 10.0f*10.0f )
            {
                return eState.FIGHTING_STILL;
            }
            else
            {
                return eState.FIGHTING_WALKING;
            }
		}
        else
        {
            return eState.MOVING_ON;
        }
    }

	public void SetState( eState newState )
	{
        m_state = newState;

        if (m_state == eState.MOVING_ON)
        {
            m_steering.LookInVelocityDirection();
        }
        else if (m_state == eState.FIGHTING_STILL)
        {
            if (m_enemyToAttack != null)
            {
                m_steering.LookAtPoint(m_enemyToAttack.transform.position);
            }
            // Standing fights and IDLE pause steering for 0.25 seconds, while walking fights only
            // turn toward the enemy.
            m_steering.PauseMovement(0.25f);
        }
        else if (m_state == eState.FIGHTING_WALKING)
        {
            if (m_enemyToAttack != null)
            {
                m_steering.LookAtPoint(m_enemyToAttack.transform.position);
            }
        }
        else
        {
            m_steering.PauseMovement(0.25f);
        }
	}

    public GameObject GetTarget()
    {
        // Searches a 20-unit sphere on the attackable layers and keeps the closest enabled Enemy
        // whose straight line from here hits nothing on the solid world layers; returns null if
        // there is none.
        Collider[] enemyColliders = Physics.OverlapSphere(this.transform.position, 20.0f, (int) LayerManager.m_playerAttackableLayers);
        
        GameObject closestEnemy = null;
        float closestDistanceSqr = 20.0f * 20.0f;

        foreach (Collider col in enemyColliders)
        {
            Vector3 displacement = col.transform.position - this.transform.position;
            float distSqr = displacement.sqrMagnitude;
            if (distSqr < closestDistanceSqr)
            {
                Enemy enemyComponent = col.GetComponent<Enemy>();
                if (enemyComponent != null && enemyComponent.enabled)
                {
                    ray.origin = this.transform.position;
                    ray.direction = displacement;
                    RaycastHit raycastHit;

                    // The ray length is the exact distance, so walls behind the enemy do not block
                    // it.
                    if (!Physics.Raycast(ray, out raycastHit, displacement.magnitude, (int)LayerManager.m_solidWorldLayers))
                    {
                        closestEnemy = col.gameObject;
                        closestDistanceSqr = displacement.sqrMagnitude;
                    }
                }
            }
        }

        return closestEnemy;
    }

	public GameObject GetObjectToAttack()
	{
		return m_enemyToAttack;
	}

    public void Update()
    {
        if (m_canFight)
        {
            m_enemyToAttack = GetTarget();
        }
    }

    /// <summary>
    /// A per-instance ray reused for each line-of-sight check.
    /// </summary>
    private Ray ray = new Ray();
}
