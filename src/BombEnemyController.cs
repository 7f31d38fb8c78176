/*
 * Same pattern for BombEnemy: Awake sets the singleton, gathers the scene's BombEnemy objects
 * under this transform and lists them; Remove drops one and does nothing if it isn't listed.
 */
using UnityEngine ;
using System.Collections.Generic ;

class BombEnemyController : MonoBehaviour {
	private static BombEnemyController g_instance = null ;
	public static BombEnemyController Instance(){return g_instance ;}
	
	List<BombEnemy> m_enemies ;
	
	void Awake(){
		g_instance = this ;
		
		BombEnemy[] enemiesArray = FindObjectsOfType(typeof (BombEnemy)) as BombEnemy[]  ;
		m_enemies = new List<BombEnemy>( enemiesArray ) ;
		foreach( BombEnemy e in m_enemies ){
			e.transform.parent = transform ;
		}
	}
	
	public void Remove( BombEnemy enemy ){
		m_enemies.Remove( enemy ) ;
	}
}
