/*
 * Finds the nearest attackable object this sight origin can see, using an overlap sphere, a
 * visibility sphere cast and rules that spread enemies across targets. A static timestamp shared
 * by all instances limits how often any enemy without a target can pick up a new one, and a
 * per-target spot count makes recently spotted targets look farther away. It also offers a
 * world-only line-of-sight test and a defect message to the owning enemy.
 */
using UnityEngine;

public class EnemySight : MonoBehaviour
{
	private Transform	m_transform;
	private CanBeAttackedByEnemy m_canBeAtackedByEnemy;
	/// <summary>
	/// -1 selects every layer until Start or OnEnable sets the attackable mask.
	/// </summary>
	private LayerMask	m_attackLayer = -1;
	
	private float		m_minTimeBetweenSpots;
	public float		m_distance = 100.0f;
	public float		m_angle = 160.0f;
	public bool			m_canDefect = true;

	/// <summary>
	/// Shared by all instances: a new spot by one enemy delays new spots by the others.
	/// </summary>
	static float		g_newSpottedTime = -1000.0f;
	static Ray			g_ray;

	void Awake()
	{
		m_transform = transform;
	}

	void Start()
	{
		m_canBeAtackedByEnemy = (GameObjectUtils.FindComponentInParents(m_transform, typeof(CanBeAttackedByEnemy))) as CanBeAttackedByEnemy;
		// Moves the owning object onto the enemy layer.
		m_canBeAtackedByEnemy.gameObject.layer = LayerManager.m_enemyLayerBit;
		m_attackLayer = LayerManager.m_enemyAttackableLayers;

		// The gap between new spots grows with the difficulty scale from 0.2 to 0.9 s and is then
		// varied by ±20%; e.g. a scale of 0.5 gives 0.55, drawn from 0.44 to 0.66.
		m_minTimeBetweenSpots = Mathf.Lerp(0.2f, 0.9f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
		m_minTimeBetweenSpots = Random.Range(m_minTimeBetweenSpots * 0.8f, m_minTimeBetweenSpots * 1.2f);
	}
	
	void OnEnable()
	{
		m_attackLayer = LayerManager.m_enemyAttackableLayers;
	}
	
	public CanBeAttackedByEnemy GetClosestAttackableInSight(bool isAlreadyAttacking)
	{
		if(m_transform == null)
		{
			Debug.LogError("Null transform", gameObject);
		}
		Collider[] foundColliders = Physics.OverlapSphere(m_transform.position, m_distance, m_attackLayer.value);
				
		CanBeAttackedByEnemy closestObject = null;
		float closestHitSq = float.PositiveInfinity;
		
		foreach( Collider collider in foundColliders )
		{
			CanBeAttackedByEnemy canBeAttacked = collider.GetComponent<CanBeAttackedByEnemy>();
			
			// Skips non-attackable colliders, the enemy itself, and inactive, disabled or dead
			// targets.
			if( canBeAttacked == null ||
				canBeAttacked == m_canBeAtackedByEnemy ||
				!canBeAttacked.gameObject.activeInHierarchy ||
				!canBeAttacked.enabled ||
				canBeAttacked.IsDead() )
			{
				continue;
			}		
			
			// Until the shared gap has passed, an enemy without a target skips every candidate and
			// gets null.
			if(!isAlreadyAttacking &&
				(Time.time - g_newSpottedTime) < m_minTimeBetweenSpots)
			{
				continue;
			}
			
			Vector3 dirToAttackable = (collider.transform.position - m_transform.position);
			float distanceToAttackableSq = dirToAttackable.sqrMagnitude;
			
			if(!isAlreadyAttacking &&
				canBeAttacked.IsSpotted(0.3f))
			{
				// Recently spotted targets get 20% more squared distance per spot, capped at
				// double; 3 spots multiply it by 1.6, steering enemies without a target toward
				// others.
				distanceToAttackableSq = distanceToAttackableSq * (1.0f + Mathf.Min(0.2f * canBeAttacked.GetNumSpots(), 1.0f));
			}

			if( distanceToAttackableSq < closestHitSq )
			{
				g_ray.origin = m_transform.position;
				g_ray.direction = dirToAttackable;
				// Ray stores its direction normalised, so this dot product is the distance to the
				// candidate.
				float viewMaxDistance = Vector3.Dot(g_ray.direction, dirToAttackable);
				RaycastHit outHit;
							
				// Visible when the cast hits nothing on the way or its first hit is the
				// candidate's own collider.
				if( !Physics.SphereCast(g_ray, 0.25f, out outHit, viewMaxDistance, LayerManager.m_solidWorldLayers | m_attackLayer) ||
					outHit.collider == collider )
				{
					closestObject = canBeAttacked;
					closestHitSq = distanceToAttackableSq;
					// Every closer visible candidate is marked as spotted, not only the final
					// choice.
					canBeAttacked.OnSpotted(distanceToAttackableSq);
					// Only searches without a current target count as new spots and restart the
					// shared gap.
					if(!isAlreadyAttacking)
					{
						canBeAttacked.OnNewSpot();
						g_newSpottedTime = Time.time;
					}
				}
			}
		}

		return closestObject;
	}
	
	public bool IsPointInLineOfSight(Vector3 point)
	{
		Vector3 dirToPoint = point - m_transform.position;
		float distanceToPointSq = dirToPoint.sqrMagnitude;
		g_ray.origin = m_transform.position;
		g_ray.direction = dirToPoint;
		RaycastHit outHit;
						
		// Blocked only if a world hit lies no farther than the point; the ray stops at 50 units,
		// so farther points are reported as visible.
		if( Physics.Raycast(g_ray, out outHit, 50.0f, LayerManager.m_solidWorldLayers) &&
			outHit.distance * outHit.distance <= distanceToPointSq)
		{
			return false;
		}
		
		return true;
	}
	
	public void DefectToPlayersSide()
	{
		if(m_canDefect)
		{
			GameObjectUtils.SendMessageToChildren(m_canBeAtackedByEnemy.transform, "OnDefectedToPlayersSide", true);
		}
	}
}
