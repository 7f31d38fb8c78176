/*
 * Gathers every BullEnemy in the scene at Awake and reparents them under this object; Start and
 * Update do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BullEnemyController : MonoBehaviour
{
	private List<BullEnemy> m_enemies;

	void Awake()
	{
		var enemies = FindObjectsOfType(typeof(BullEnemy)) as BullEnemy[];
			
		foreach( var enemy in enemies )
		{
			enemy.transform.parent = transform;
		}
	}

	void Start()
	{

	}
	
	void Update()
	{

	}
}
