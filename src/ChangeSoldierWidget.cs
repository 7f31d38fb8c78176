using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the leading soldier's name and one health bar per squad member, ordered so the leader's
/// bar comes first. Sized for at most four soldiers.
/// </summary>
class ChangeSoldierWidget : MonoBehaviour
{
	LocalPlayer m_soldier = null;

	UILabel m_nameLabel;

	int m_numSoldiers = 0;

	Health[] m_soldiersHealth = new Health[4];
	List<LocalPlayer> m_soldierLoop = new List<LocalPlayer>(4);

	UISlider[] m_soldiersHealthBars = new UISlider[4];

	void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel", true);

		m_soldiersHealthBars[0] = GameObjectUtils.GetChildComponent<UISlider>(transform, "01HealthBar", true);
		m_soldiersHealthBars[1] = GameObjectUtils.GetChildComponent<UISlider>(transform, "02HealthBar", true);
		m_soldiersHealthBars[2] = GameObjectUtils.GetChildComponent<UISlider>(transform, "03HealthBar", true);
		m_soldiersHealthBars[3] = GameObjectUtils.GetChildComponent<UISlider>(transform, "04HealthBar", true);

		foreach (UISlider healthBar in m_soldiersHealthBars)
		{
			healthBar.value = 0.0f;
		}
	}

	void Start()
	{
		m_numSoldiers = LocalSoldierController.Instance().GetNumSoldiers();

		// Soldiers beyond four still join the switching loop but get no health bar.
		for (int i = 0; i < m_numSoldiers; ++i)
		{
			m_soldierLoop.Add(LocalSoldierController.Instance().GetSoldier(i));

			if (i < m_soldiersHealthBars.Length)
				m_soldiersHealthBars[i].value = LocalSoldierController.Instance().GetSoldierHealth(i).GetHealth();
		}
	}

	void Update()
	{
		// if our leader is different
		if (m_soldier != LocalPlayer.Instance())
		{
			// Rebuilt only when the leader changes, not every frame.
			m_soldier = LocalPlayer.Instance();

			int soldierIndex = GetCurrentLeaderIndex();

			int uiIndex = 0;

			// For soldiers with a higher index in the list than the leader, add them in first
			for (int i = soldierIndex; i < m_soldierLoop.Count; ++i)
			{
				m_soldiersHealth[uiIndex] = m_soldierLoop[i].GetComponent<Health>();
				uiIndex++;
			}

			// For soldiers with a lower index, add them in after
			for (int i = 0; i < soldierIndex; ++i)
			{
				m_soldiersHealth[uiIndex] = m_soldierLoop[i].GetComponent<Health>();
				uiIndex++;
			}

			UpdateView();
		}

		/// The below could be more efficient, but there are only 4 soldiers, 
		/// so don't worry too much about the efficiency, as it'll give the same result
		for (int i = 0; i < m_numSoldiers; ++i)
		{
			// Bars ease toward the real health at up to 1.0 per second instead of jumping.
			m_soldiersHealthBars[i].value = Mathf.MoveTowards(m_soldiersHealthBars[i].value, m_soldiersHealth[i].GetHealth(), Time.deltaTime);

		}
	}

	///\brief Passes the name of the leading soldier to the label.
	void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetSoldierData().GetName();
	}

	void OnChangeSoldierClicked()
	{
		// Remove any dead or missing soldiers from the control loop
		for (int i = m_soldierLoop.Count - 1; i >= 0; --i)
		{
			if (!m_soldierLoop[i].gameObject.activeInHierarchy)
			{
				m_soldierLoop.RemoveAt(i);
			}
		}

		// If empty, do nothing
		if (m_soldierLoop.Count == 0)
			return;

		int soldierIndex = GetCurrentLeaderIndex();
		// Advances to the next living soldier, wrapping from the last back to the first.
		++soldierIndex;

		// loop around
		if (soldierIndex >= m_soldierLoop.Count)
		{
			soldierIndex = 0;
		}

		// Passes the soldier's own index, which can differ from its position in the loop once dead
		// soldiers have been removed.
		LocalSoldierController.Instance().SetLeader(m_soldierLoop[soldierIndex].GetSoldierIndex());
	}

	///\brief Returns the index of the current leader.
	int GetCurrentLeaderIndex()
	{
		for (int i = 0; i < m_soldierLoop.Count; ++i)
		{
			if (m_soldierLoop[i] == m_soldier)
			{
				return i;
			}
		}

		// Falls back to 0 when the leader is not in the loop, for example after it was removed as
		// inactive.
		return 0;
	}
}
