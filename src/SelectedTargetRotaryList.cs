using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The targets the player has picked, which his soldier shoots in turn: each is aimed at for
/// m_timePerTarget seconds, then the next. Dead or vanished targets drop out. The aim goes to the
/// PlayerControls on the same object.
/// </summary>
public class SelectedTargetRotaryList : MonoBehaviour
{
	class Target
	{
		public GameObject m_object;
		/// <summary>
		/// Where on the target it was picked, relative to its position.
		/// </summary>
		public Vector3 m_offset;
	}

	public float m_timePerTarget = 1.0f;

	List<Target> m_targets = new List<Target>();
	PlayerControls m_controls;
	int m_current = 0;
	float m_timeOnCurrent = 0.0f;

	void Awake()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
	}

	/// <summary>
	/// Adds the target unless it is already listed.
	/// </summary>
	public void ForceAddTarget(GameObject target, Vector3 position)
	{
		if (IsTarget(target))
		{
			return;
		}
		Target entry = new Target();
		entry.m_object = target;
		entry.m_offset = position - target.transform.position;
		m_targets.Add(entry);
	}

	public bool IsTarget(GameObject target)
	{
		return m_targets.Exists(t => t.m_object == target);
	}

	void Update()
	{
		bool hadTargets = m_targets.Count > 0;
		m_targets.RemoveAll(t => !IsAlive(t.m_object));
		if (m_targets.Count == 0)
		{
			if (hadTargets && m_controls != null)
			{
				m_controls.m_wantsToShoot = false;
			}
			return;
		}

		m_timeOnCurrent += Time.deltaTime;
		if (m_timeOnCurrent >= m_timePerTarget)
		{
			m_timeOnCurrent = 0.0f;
			m_current++;
		}
		m_current %= m_targets.Count;

		if (m_controls != null)
		{
			Target target = m_targets[m_current];
			m_controls.m_shootTargetPosition = target.m_object.transform.position + target.m_offset;
			m_controls.m_wantsToShoot = true;
		}
	}

	static bool IsAlive(GameObject target)
	{
		if (target == null || !target.activeInHierarchy)
		{
			return false;
		}
		Health health = target.GetComponent<Health>();
		return health == null || !health.IsDead();
	}
}
