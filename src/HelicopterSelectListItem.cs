/*
 * One row of the helicopter purchase list. SetHelicopter stores the data, works out the price and
 * sort score, then calls UpdateView. UpdateView draws the name, stats and owned count, and picks a
 * purchase state. OnBuyClicked spends the stored cost and tells the current screen which equipment
 * was bought.
 */
using UnityEngine;

class HelicopterSelectListItem : MonoBehaviour 
{
	HelicopterData m_helicopter;
	Equipment m_equipment;

	UILabel m_nameLabel;
	SimpleStateMachine m_buyState;
	HelicopterStatsWidget m_statsWidget;

	bool m_locked = false;
	int m_cost = 0;
	int m_sortScore = 0;

	// Use this for initialization
	void Awake() 
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel", true);
		m_statsWidget = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
	}
# region Setup
	public void SetHelicopter(HelicopterData helicopter, Equipment equipment, bool currentlyInstalled, bool locked)
	{
		m_helicopter = helicopter;
		m_equipment = equipment;
		m_locked = locked;

		// The price is the equipment's base cost plus a controller-wide extra cost, e.g. 1000 +
		// 250 = 1250.
		m_cost = m_equipment.m_cost + HelicopterDataController.Instance().GetExtraCost(); 
        m_sortScore = m_cost;

		if (locked)
			m_sortScore += 10000000;
		
		UpdateView();
	}
	
# endregion Setup

	public int GetSortScore()
	{
		return m_sortScore;
	}

	private void UpdateView()
	{		
		m_nameLabel.text = m_helicopter.GetNiceName();

		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment, true);

		// stats
		m_statsWidget.OnSetHelicopter(m_helicopter);
			
		int instancesAlreadyBought = HelicopterDataController.Instance().GetInstancesOfHelicopterType(m_equipment.name);
        int maxOwned = m_equipment.GetMaxAllowedInstances();

		// The denominator is never less than the owned count: owning 3 of a type with a max of 2
		// shows "3/3".
		NGUIUtils.SetChildLabel(transform, "CODE_NumOwnedLabel", instancesAlreadyBought + "/" + Mathf.Max(maxOwned, instancesAlreadyBought), true);
	
		m_buyState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_PurchaseState", true);

		// States are checked in priority order: locked, at the limit, too few credits, then
		// available. Only the last two fill in a cost label.
		if (m_locked)
		{
			m_buyState.SetState("LOCKED");
		}
		else if (instancesAlreadyBought >= maxOwned)
		{
			m_buyState.SetState("ALL_OWNED");
		}
		else if (m_cost > PlayerData15.Instance().GetNumCredits())
		{
			m_buyState.SetState("CANT_AFFORD");
			NGUIUtils.SetChildLabel(transform, "CODE_CantAffordCostLabel", NGUIUtils.GetNiceCredits(m_cost), true);
		}
		else
		{	
			m_buyState.SetState("AVAILABLE");
			NGUIUtils.SetChildLabel(transform, "CODE_CostLabel", NGUIUtils.GetNiceCredits(m_cost), true);
		}
	}

	void OnBuyClicked()
	{		
		PlayerData15.Instance().SpendCredits(m_cost, m_equipment.m_niceName);
		FEScreenManager.Instance().SendMessageToScreen("OnBuyHelicopter", m_equipment);
	}

	void OnHelpClicked()
	{
		DialogManager.Instance().ShowContinue("Play contract missions to unlock this aircraft.", null);
	}
}
