/*
 * Singleton that, in Awake, collects the BlenderEnemy objects present, parents them under itself
 * and lists them; enemies leave the list through Remove when disabled. Instance() is null before
 * Awake.
 */
using UnityEngine ;
using System.Collections.Generic ;

class BlenderEnemyController : MonoBehaviour {
	private static BlenderEnemyController g_instance = null ;
	public static BlenderEnemyController Instance(){return g_instance ;}

	List<BlenderEnemy> m_enemies ;

	void Awake(){
		g_instance = this ;

		BlenderEnemy[] enemiesArray = FindObjectsOfType(typeof (BlenderEnemy)) as BlenderEnemy[]  ;
		m_enemies = new List<BlenderEnemy>( enemiesArray ) ;
		foreach( BlenderEnemy e in m_enemies ){
			e.transform.parent = transform ;
		}
	}

	public void Remove( BlenderEnemy enemy ){
		m_enemies.Remove( enemy ) ;
	}
}
