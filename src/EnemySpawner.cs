/*
 * Spawn point that asks the scene's EnemySpawnPool for an enemy at its own position, facing the
 * direction given to SetDirection. When marked as open space it refuses to spawn and returns null
 * while its position lies inside the camera viewport.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    private EnemySpawnPool m_pool;
	public bool	m_inOpenSpace;
	
	private Vector3 m_direction = Vector3.forward;
	/// <summary>
	/// Identity until SetDirection is called, so spawns face world forward by default.
	/// </summary>
	private Quaternion m_directionQuat = Quaternion.identity;

    void Start()
    {
        m_pool = FindObjectOfType(typeof(EnemySpawnPool)) as EnemySpawnPool;
    }

    public GameObject Spawn(List<Vector3> path)
    {
		if( m_inOpenSpace )
		{
			Vector3 posInCamera = InGameCamera.Instance().GetCamera().WorldToViewportPoint(transform.position);
			
			// On screen means viewport x and y strictly between 0 and 1; depth is not checked.
			if( posInCamera.x > 0.0f && posInCamera.x < 1.0f &&
				posInCamera.y > 0.0f && posInCamera.y < 1.0f )
			{
				return null;
			}
		}
        
        // Also null when the pool has no inactive enemy.
        return m_pool.CreateEnemy( transform.position, m_directionQuat, path);
    }

    public GameObject CreateEnemyAfterTimeDelayForSpeed(List<Vector3> path, float sightRange)
    {
		if( m_inOpenSpace )
		{
			Vector3 posInCamera = InGameCamera.Instance().GetCamera().WorldToViewportPoint(transform.position);

			if( posInCamera.x > 0.0f && posInCamera.x < 1.0f &&
			   posInCamera.y > 0.0f && posInCamera.y < 1.0f )
			{
				Debug.LogWarning("Earlying out of spawning enemy due to being inside viewport", this);
				return null;
			}
		}

        // The enemy is returned at once, while the pool delays its activation according to its
        // speed.
        return m_pool.CreateEnemyAfterTimeDelayForSpeed(transform.position, m_directionQuat, path, sightRange);
    }

    public float GetMinMoveSpeed()
    {
        return m_pool.GetMinSpeed();
    }
	
	public void SetDirection(Vector3 direction)
	{
		m_direction = direction;
		// LookRotation turns the stored direction into the spawn rotation.
		m_directionQuat = Quaternion.LookRotation(m_direction);
	}
	
	public Vector3 GetDirection()
	{
		return m_direction;
	}
}
