/*
 * Carries three public boolean flags, all false by default, with no behaviour.
 */
using UnityEngine;

public class TutorialEnemyMarker : MonoBehaviour {
	
	public bool m_melleeKill = false;
	public bool m_killRoomEnemy = false;
	public bool m_grenadeEnemy = false;
	
	public TutorialEnemyMarker()
	{
	}
}
