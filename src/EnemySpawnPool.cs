/*
 * Keeps a pool of pre-created enemies, hands out the first inactive one and reactivates it at a
 * given position with a path. Enemy types are added with their movement speed. The slowest speed
 * over all types lets the delayed spawn stagger activation, so faster enemies reach sight range
 * together with the slowest. Handed-out enemies leave the list while being set up and are appended
 * again in InitEnemy, which moves reused enemies to the back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnPool : MonoBehaviour
{
    List<GameObject> m_enemies = new List<GameObject>(64);

    /// <summary>
    /// The slowest speed over all added types; it stays float.MaxValue until AddEnemyType is
    /// called.
    /// </summary>
    float m_minSpeed = float.MaxValue;
    Dictionary<GameObject, float> m_enemySpeeds = new Dictionary<GameObject, float>();

    void Start()
    {
        // Instances added before Start are switched off, so the pool begins with every enemy
        // inactive.
        foreach(var enemy in m_enemies)
        {
            GameObjectUtils.SetActiveRecursively(enemy, false);
        }
    }

    public void Randomise()
    {
        // Moves each element in turn to a random index; since handing out takes the first inactive
        // entry, this changes which type spawns next.
        for(int ii = 0; ii < m_enemies.Count; ++ii)
        {
            int swapix = Random.Range(0, m_enemies.Count);

            GameObject g1 = m_enemies[ii];

            m_enemies.RemoveAt(ii);
            m_enemies.Insert(swapix, g1);
        }
    }

    public void AddEnemyType(GameObject enemyPrefab, int count)
    {
        float moveSpeed = 1f;

        // Speed comes from the first of these components found on the prefab, falling back to 1
        // with an error.
        if(enemyPrefab.GetComponent<CharacterSteering>() != null)
        {
            moveSpeed = enemyPrefab.GetComponent<CharacterSteering>().m_runSpeed;
        }
        else if(enemyPrefab.GetComponent<BombEnemy>() != null)
        {
            moveSpeed = enemyPrefab.GetComponent<BombEnemy>().m_walkSpeed;
        }
        else if(enemyPrefab.GetComponent<BlenderEnemy>() != null)
        {
            moveSpeed = enemyPrefab.GetComponent<BlenderEnemy>().m_attackSpeed;
        }
        else
        {
            Debug.LogError("Unable to deduce spawn movement speed of " + enemyPrefab);
        }

        m_minSpeed = Mathf.Min(m_minSpeed, moveSpeed);

        for(int instance = 0; instance < count; ++instance)
        {
            var enemy = Object.Instantiate(enemyPrefab) as GameObject;
            enemy.name = enemy.name + "Spawned" + instance;
            Enemy eenemy = enemy.GetComponent< Enemy >();
            eenemy.m_allowRespawning = false; // Don't bother respawning disabled enemies
            m_enemies.Add(enemy);
            // Speed is recorded per instance for the delay in DoCreateEnemyTimeOffset.
            m_enemySpeeds[ enemy ] = moveSpeed;
        }
    }

    public GameObject CreateEnemy(Vector3 position, Quaternion rotation, List<Vector3> path)
    {
        foreach(var enemy in m_enemies)
        {
            if(!enemy.activeInHierarchy)
            {
                // The enemy leaves the list and InitEnemy appends it again, so later searches meet
                // other entries first.
                m_enemies.Remove(enemy);
                InitEnemy(enemy,position,rotation,path);
                return enemy;
            }
        }

        // Null when every pooled enemy is active.
        return null;
    }

    public GameObject CreateEnemyAfterTimeDelayForSpeed(Vector3 position, Quaternion rotation, List<Vector3> path, float sightRange)
    {
        foreach(var enemy in m_enemies)
        {
            if(!enemy.activeInHierarchy)
            {
                m_enemies.Remove(enemy);
                // Returned at once but activated later; until then it is out of the list, so it
                // cannot be handed out twice.
                StartCoroutine(DoCreateEnemyTimeOffset(enemy,position,rotation,path,sightRange));
                return enemy;
            }
        }

        return null;
    }

    IEnumerator DoCreateEnemyTimeOffset(GameObject enemy, Vector3 position, Quaternion rotation, List<Vector3> path, float sightRange)
    {
        // Only the path beyond sight range is timed. Path 30 and sight 10 give 20 units: 10 s at
        // the slowest speed of 2 and 5 s at this enemy's speed of 4, so it waits 5 s; the slowest
        // type waits 0.
        float distance = Mathf.Max(CalcPathDistance(position, path) - sightRange, 0.0f);

        float timeTakenMinSpeed = distance / m_minSpeed;
        float timeTaken = distance / m_enemySpeeds[enemy];

        float waitTime = timeTakenMinSpeed - timeTaken;

        yield return new WaitForSeconds(waitTime);

        InitEnemy(enemy, position, rotation, path);
    }

    float CalcPathDistance(Vector3 start, List<Vector3> path)
    {
        float distance = 0f;

        // Length runs from the spawn position to the first waypoint and then along each segment;
        // an empty path gives 0.
        if(path.Count > 0)
        {
            distance += (start - path[0]).magnitude;

        }
        for(int ii = 1; ii < path.Count; ++ii)
        {
            distance += (path[ii - 1] - path[ii]).magnitude;
        }

        return distance;
    }


    void InitEnemy(GameObject enemy, Vector3 position, Quaternion rotation, List<Vector3> path)
    {
        // Activated, placed, and its Rigidbody made dynamic and at rest before any component hears
        // of the spawn.
        GameObjectUtils.SetActiveRecursively(enemy, true);
        enemy.transform.position = position;
        enemy.transform.rotation = rotation;			
        enemy.rigidbody.isKinematic = false;
        enemy.rigidbody.velocity = Vector3.zero;
        enemy.rigidbody.angularVelocity = Vector3.zero;
 
        // Components receive the path through OnSpawn, then health is restored.
        enemy.SendMessage("OnSpawn", path);

        Health health = enemy.GetComponent<Health>();
        health.Revive();

        m_enemies.Add(enemy);
    }

    public float GetMinSpeed() {
        return m_minSpeed;
    }
}
