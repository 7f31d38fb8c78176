using UnityEngine;

/// <summary>
/// The roster screen's actions for the selected soldier: hire a recruit for credits, and assign a
/// soldier at HQ to the helicopter the screen was opened for while it has a free seat. Its state
/// machine shows HIRE, CANT_AFFORD, ASSIGN, ASSIGNED, SQUAD_FULL or NONE; the buttons call
/// OnHireClicked and OnAssignClicked.
/// </summary>
class RosterSoldierActionsWidget : MonoBehaviour
{
	SoldierData m_soldier;
	/// <summary>
	/// -1 when the screen was not opened for a helicopter.
	/// </summary>
	int m_helicopterID = -1;
	SimpleStateMachine m_state;

	void Awake()
	{
		m_state = gameObject.GetComponentInChildren<SimpleStateMachine>();
	}

	/// <summary>
	/// Hidden when no soldier is selected.
	/// </summary>
	public void Init(SoldierData soldier, int helicopterID)
	{
		m_soldier = soldier;
		m_helicopterID = helicopterID;

		gameObject.SetActive(m_soldier != null);
		if (m_soldier != null)
		{
			UpdateView();
		}
	}

	int GetHireCost()
	{
		return SoldierRoster.Instance().GetCostToRecruitLevel(m_soldier.GetLevel());
	}

	bool HasFreeSeat()
	{
		HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(m_helicopterID, false);
		return helicopter != null && SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopterID) < helicopter.m_capacity;
	}

	void UpdateView()
	{
		string state = "NONE";
		if (m_soldier.IsRecruit())
		{
			int cost = GetHireCost();
			NGUIUtils.SetChildLabel(transform, "CODE_HireCost", NGUIUtils.GetNiceCredits(cost), true);
			state = PlayerData15.Instance().GetNumCredits() >= cost ? "HIRE" : "CANT_AFFORD";
		}
		else if (m_helicopterID >= 0)
		{
			if (m_soldier.GetHelicopterID() == m_helicopterID)
			{
				state = "ASSIGNED";
			}
			else if (!m_soldier.IsAssigned())
			{
				state = HasFreeSeat() ? "ASSIGN" : "SQUAD_FULL";
			}
		}
		if (m_state != null)
		{
			m_state.SetState(state, false);
		}
	}

	public void OnHireClicked()
	{
		if (m_soldier == null || !m_soldier.IsRecruit())
		{
			return;
		}
		int cost = GetHireCost();
		if (PlayerData15.Instance().GetNumCredits() < cost)
		{
			return;
		}
		PlayerData15.Instance().SpendCredits(cost, "recruit");
		m_soldier.HireRecruit();
		OnSoldierChanged();
	}

	public void OnAssignClicked()
	{
		if (m_soldier == null || m_soldier.IsRecruit() || m_soldier.IsAssigned() || m_helicopterID < 0 || !HasFreeSeat())
		{
			return;
		}
		m_soldier.AssignToHelicopter(m_helicopterID);
		OnSoldierChanged();
	}

	/// <summary>
	/// The roster screen rebuilds its list on OnSoldierStatusChange.
	/// </summary>
	void OnSoldierChanged()
	{
		UpdateView();
		FEScreenManager.Instance().SendMessageToActiveScreensAndLayers("OnSoldierStatusChange", m_soldier);
	}
}
