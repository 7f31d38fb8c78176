/*
 * Shows one squad slot. It switches between an assigned view, with a soldier's name, level, health
 * percent and bar, and an empty unassigned view. Update polls health each frame and redraws only
 * when the rounded-up percent changes.
 */
using UnityEngine;

class HelicopterSquadSoldierWidget : MonoBehaviour
{
	SoldierData m_soldier;
	GameObject m_assignedState;
	GameObject m_unassignedState;
	int m_lastHealth;

	// Use this for initialization
	void Awake() 
	{
		m_assignedState = GameObjectUtils.FindChildGameObject(transform, "AssignedState");
		m_unassignedState = GameObjectUtils.FindChildGameObject(transform, "UnAssignedState");
	}

	public void OnSetSoldier(SoldierData soldier)
	{
		m_soldier = soldier;
		UpdateView();
	}

	private void UpdateView()
	{
		if (m_soldier != null)
		{
			m_assignedState.SetActive(true);
			m_unassignedState.SetActive(false);
			// Health is a 0 to 1 fraction rounded up, so 0.001 shows "1%" and only exactly zero
			// reads "0%".
			m_lastHealth = Mathf.CeilToInt(m_soldier.GetHealth() * 100);
			NGUIUtils.SetChildLabel(m_assignedState.transform, "CODE_NameLabel", m_soldier.GetName(), true);
			// The level is shown one-based: a stored 0 displays "1".
			NGUIUtils.SetChildLabel(m_assignedState.transform, "CODE_LevelLabel", (m_soldier.GetLevel() + 1).ToString(), true);
			NGUIUtils.SetChildLabel(m_assignedState.transform, "CODE_HealthPercent", m_lastHealth + "%", true);
			NGUIUtils.SetSliderValue(m_assignedState.transform, "HealthBar", m_soldier.GetHealth(), true);
		}
		else
		{
			m_assignedState.SetActive(false);
			m_unassignedState.SetActive(true);
		}
	}

	void Update()
	{
		if (m_soldier != null)
		{
			int health = Mathf.CeilToInt(m_soldier.GetHealth() * 100);

			// Comparing whole percents skips relabelling for changes smaller than one percent.
			if (health != m_lastHealth)
			{
				UpdateView();
			}
		}
	}
}
