/*
 * Shows a helicopter's squad name and fills its soldier slot widgets from the roster, in order,
 * one soldier per slot. Slots beyond capacity, or empty while the helicopter is away, are hidden.
 * Clicking opens the squad inventory flow for helicopters that carry soldiers.
 */
using UnityEngine;
using System.Collections.Generic;

class HelicopterSquadWidget : MonoBehaviour
{
	HelicopterData m_helicopter;
	HelicopterSquadSoldierWidget[] m_soldierWidgets;

	// Use this for initialization
	void Awake() 
	{
		// Inactive children are included so hidden slots can be found and switched back on later.
		m_soldierWidgets = gameObject.GetComponentsInChildren<HelicopterSquadSoldierWidget>(true);
	}

	public void OnSetHelicopter(HelicopterData helicopter)
	{
		m_helicopter = helicopter;
		UpdateView();

		if (m_soldierWidgets != null)
		{
			List<SoldierData> soldiers = new List<SoldierData>();
			SoldierRoster.Instance().GetSoldiersOnHelicopter(m_helicopter.GetID(), ref soldiers);

			for (int i = 0; i < m_soldierWidgets.Length; ++i)
			{
				if (m_soldierWidgets[i] != null)
				{
					// Example: capacity 4 with 2 soldiers away from base shows two slots; at base
					// it shows four, two of them unassigned.
					if (i < m_helicopter.m_capacity)
					{
						if (i < soldiers.Count) 
						{
							m_soldierWidgets[i].gameObject.SetActive(true);
							m_soldierWidgets[i].OnSetSoldier(soldiers[i]);
						}
						else if (m_helicopter.IsAtBase()) // show unassigned slots
						{
							m_soldierWidgets[i].gameObject.SetActive(true);
							m_soldierWidgets[i].OnSetSoldier(null);
						}
						else
						{
							m_soldierWidgets[i].gameObject.SetActive(false);
						}
					}
					else // hide widgets that are non-existing
					{
						m_soldierWidgets[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	private void UpdateView()
	{
		if (m_helicopter != null)
		{
			NGUIUtils.SetChildLabel(transform, "CODE_SquadName", m_helicopter.GetSquadName(), true);
		}
		else
		{
			NGUIUtils.SetChildLabel(transform, "CODE_SquadName", string.Empty, true);
		}
	}

	public void OnClick()
	{
		// Helicopters with zero capacity do not open the squad inventory flow.
		if (m_helicopter.m_capacity > 0)
		{
			FEFlowController.Instance().SendFlowEvent("ON_SQUAD_INVENTRY");
		}
	}
}
