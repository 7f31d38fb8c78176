/*
 * Holds tunable melee settings only; this class reads none of them itself.
 */
using UnityEngine;

class LocalPlayerMelee : MonoBehaviour {
	public float m_meleeTime = 0.5f;
	public float m_hitTime   = 0.25f;
	public float m_attackRadius = 0.7f;
	public float m_damage = 0.25f;
	public float m_knockBackForce = 1.0f;
	public float m_ownDamageFactor = 0.5f;
}
