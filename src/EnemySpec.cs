/*
 * Holds two inspector flags for whether this enemy may be spawned and may appear in small rooms.
 */
using UnityEngine;

public class EnemySpec : MonoBehaviour
{
	public bool	m_allowSpawning = true;
	public bool	m_allowInSmallRooms = true;
}
