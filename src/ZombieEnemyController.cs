/*
 * Singleton registry of the ZombieEnemy objects found when it wakes. It reparents them under
 * itself, removes a zombie when that zombie is disabled, and keeps the longest chase time
 * reported, passing each new maximum to StatsAndAchievements.
 */
using UnityEngine;
using System.Collections.Generic;


internal class ZombieEnemyController : MonoBehaviour 
{
	private static ZombieEnemyController g_instance = null;
	
	public static ZombieEnemyController Instance()
	{
		return g_instance;
	}

	private List<ZombieEnemy> m_enemies = null;
	private float m_maxChaseTime = 0f;
	
	private void Awake()
	{
		g_instance = this;

		ZombieEnemy[] allEnemies = FindObjectsOfType(typeof(ZombieEnemy)) as ZombieEnemy[];
		m_enemies = new List<ZombieEnemy>(allEnemies);
		foreach (ZombieEnemy enemy in m_enemies)
		{
			enemy.transform.parent = transform;;
		}
	}

	public void Remove(ZombieEnemy enemy)
	{
		m_enemies.Remove(enemy);
	}

	public ZombieEnemy GetZombie(int i)
	{
		return m_enemies[i];
	}
	
	public int GetNumZombies()
	{
		return m_enemies.Count;
	}

	public void AddChaseTime(float chaseTime)
	{
		// Only a new maximum is forwarded: reports of 3, 5 and 4 send 3 and 5.
		if (chaseTime > m_maxChaseTime)
		{
			m_maxChaseTime = chaseTime;
			StatsAndAchievements.Instance().AddZombieChaseTime(m_maxChaseTime);
		}
	}
}
