using UnityEngine;

/// <summary>
/// An enemy soldier: its guns ask it what to shoot at. It picks the nearest living target that
/// enemies may attack within its attack range (the guns set the range from their bullets).
/// </summary>
public class SoldierEnemy : MonoBehaviour
{
	float m_attackRange = 20.0f;

	public void SetAttackRange(float range)
	{
		m_attackRange = range;
	}

	public CanBeAttackedByEnemy GetObjectToAttack()
	{
		CanBeAttackedByEnemy best = null;
		float bestDistSq = m_attackRange * m_attackRange;
		foreach (CanBeAttackedByEnemy target in FindObjectsOfType(typeof(CanBeAttackedByEnemy)))
		{
			if (!target.enabled || target.IsDead())
			{
				continue;
			}
			float distSq = (target.transform.position - transform.position).sqrMagnitude;
			if (distSq < bestDistSq)
			{
				best = target;
				bestDistSq = distSq;
			}
		}
		return best;
	}
}
