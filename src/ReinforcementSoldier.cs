/*
 * Drives a reinforcement soldier that holds a line from its spawn point to a fallback point 10
 * units behind. It picks enemies by distance and line of sight and positions itself along that
 * line according to how far forward the enemy is. Its current target is read by ReinforcementGun,
 * and GetTarget is also polled by the animator.
 */
using UnityEngine;

public class ReinforcementSoldier : MonoBehaviour
{
	Vector3 m_targetPosition;
	
	CharacterSteering m_steering;
	
	CanBeAttackedByEnemy m_canBeAttackedComponent;
		
	CanBeShotByPlayer m_enemyToAttack;
	
	Vector3 m_fallbackDirection = Vector3.zero;
	Vector3 m_startPosition = Vector3.zero;
	Vector3 m_fallBackPosition = Vector3.zero;
	
	Ray g_ray = new Ray();

	const float m_seekDistance = 40f;
	
	float m_changeTargetTimer = 5f;

	void Awake()
	{
		m_steering = gameObject.GetComponent<CharacterSteering>();
		
		m_canBeAttackedComponent = gameObject.GetComponent<CanBeAttackedByEnemy>();
		
		m_fallbackDirection = transform.forward;
		
		m_startPosition = transform.position;
		
		// The facing at spawn defines the fallback axis, so the soldier must be placed facing the
		// front.
		m_fallBackPosition = m_startPosition - m_fallbackDirection * 10f;
		
		HasFloatingHealthBar healthbar = gameObject.AddComponent<HasFloatingHealthBar>();
		healthbar.m_prefab = ((GameObject)Resources.Load("Extraction15/UI/CivilianHealthBar")).GetComponent<HudWidget_FloatingHealthBar>();
		healthbar.m_worldPosOffset = new Vector3(0f, 2.5f, 0f);
	}
	
	void Start()
	{
		// A damage scale from 0.75 to 1.25 with difficulty, multiplied into the existing value.
		m_canBeAttackedComponent.m_damageScale *= Mathf.Lerp(0.75f, 1.25f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
	}
	
	void OnKilled(bool causedByPlayer)
	{
		// Clearing the target makes GetObjectToAttack return null, so the gun stops firing.
		m_enemyToAttack = null;
	}
	
	public void OptimiseFollowPath()
	{
		m_steering.OptimisePath(LayerManager.m_solidWorldLayers, 0f);
	}
	
	public GameObject GetTarget()
	{
		Collider[] targets = Physics.OverlapSphere(transform.position, m_seekDistance, LayerManager.m_playerAttackableLayers);

		GameObject bestTarget = null;
		
		float bestDistanceCriteria = 0f;

		// Although the sphere query reaches 40 units, only enemies within 20 units (squared 400)
		// are scored.
		float maxDistanceSqrd = 400f;

		foreach (Collider target in targets)
		{
			Vector3 toTarget = target.transform.position - transform.position;
			
			float distanceSqrd = toTarget.sqrMagnitude;
			
			if (distanceSqrd < maxDistanceSqrd)
			{
				Enemy enemy = target.GetComponent<Enemy>();
				
				if (enemy != null && enemy.enabled)
				{
					g_ray.origin = transform.position;
					g_ray.direction = toTarget;
				
					RaycastHit hitInfo;
					
					// Favours nearer enemies and those farther back along the fallback axis. For
					// an enemy 10 units ahead the score is 400 − 100 − 10 = 290; directly behind
					// it is 310.
					float distance = (maxDistanceSqrd - distanceSqrd) - Vector3.Dot(m_fallbackDirection, toTarget);

					// The score must be positive and the line of sight clear of solid world
					// geometry.
					if (distance > bestDistanceCriteria && !Physics.Raycast(g_ray, out hitInfo, toTarget.magnitude, LayerManager.m_solidWorldLayers))
					{
						bestTarget = target.gameObject;
						bestDistanceCriteria = distance;
					}	
				}
			}
		}
		
		return bestTarget;
	}
	
	public GameObject GetObjectToAttack()
	{
		if (m_enemyToAttack == null)
		{
			return null;
		}
		else
		{
			return m_enemyToAttack.gameObject;
		}
	}
	
	void Update()
	{
		m_changeTargetTimer -= Time.deltaTime;
		
		// Re-targets every 5 seconds even if the current enemy is still valid.
		if (m_enemyToAttack == null || m_enemyToAttack.IsDead() || m_enemyToAttack.gameObject.activeInHierarchy == false || m_changeTargetTimer < 0f)
		{
			GameObject target = GetTarget();
			
			if (target != null)
			{
				m_enemyToAttack = target.GetComponent<CanBeShotByPlayer>();
			}
			else
			{
				m_enemyToAttack = null;
			}
	
			m_changeTargetTimer = 5f;
		}
		
		if (m_enemyToAttack != null)
		{
			m_steering.LookAtPoint(m_enemyToAttack.transform.position);
			
			float distanceAlongFallbackLine = Vector3.Dot(m_enemyToAttack.transform.position - m_fallBackPosition, m_fallbackDirection);
			
			float distanceLine = distanceAlongFallbackLine/20f;
			
			// Stands nearer the fallback point the closer the enemy comes. An enemy level with the
			// start gives 10/20 = 0.5, a spot 5 units back; anything behind the fallback point
			// clamps it there.
			Vector3 goalPosition = Vector3.Lerp(m_fallBackPosition, m_startPosition, distanceLine);
			
			// The steering target is only moved once the goal shifts by more than 2 units.
			if ((goalPosition - m_steering.GetTargetPosition()).sqrMagnitude > 4f)
			{
				m_steering.SetTargetPosition(goalPosition);
				
				m_steering.Run();
			}
		}
		else
		{
			if ((m_startPosition - m_steering.GetTargetPosition()).sqrMagnitude > 2f)
			{
				m_steering.SetTargetPosition(m_startPosition);
			}
		
			m_steering.LookInVelocityDirection();
			
			m_steering.Walk();
		}
	}
}
