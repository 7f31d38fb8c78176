using UnityEngine;

/// <summary>
/// The argument of the OnHurt message that Health sends when damage leaves the object alive.
/// </summary>
public struct OnHurtParams
{
	public float m_damage;
	public GameObject m_attacker;
	public float m_newHealth;
	public Vector3 m_hitPoint;
	public Vector3 m_hitNormal;
}
