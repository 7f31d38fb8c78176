using UnityEngine;

class TowerPurchaseListItem : MonoBehaviour 
{
	private Equipment					m_equipment;
	private TowerEquipment				m_towerEquipment;
	SimpleStateMachine					m_buyState;
	UILabel								m_nameLabel;

	private void	Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
	}

	public void		Init(Equipment tower, bool locked)
	{
		m_equipment = tower;
		m_towerEquipment = tower.GetComponent<TowerEquipment>();

		// Let any other components to get hold of the selected tower.
		gameObject.SendMessage("OnSetEquipment", m_equipment);
		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment);

		UpdateView(locked);
	}

	private void	UpdateView(bool locked)
	{
		m_nameLabel.text = m_equipment.GetNiceName();

		int		instances	= TowerLocationDataController.Instance().GetInstancesOfTowerType(m_equipment.name);

		// There are a few cases with different max instances.
		//
		// Standard weapons:		Cap towers at max instances.
		//
		// Outposts:				Capped at the sum of the max instances of all
		//							owned helicopters.
		int		maxInstances	= 0;
		EquipmentDatabase database = EquipmentDatabase.Instance();
		bool	isOutpost		= m_towerEquipment.m_towerType == TowerEquipment.eTowerType.OUTPOST;
		if (isOutpost)
		{
			// Outpost capacity is the sum of the max instances of every owned helicopter; with no
			// helicopters it is 0.
			for (int i = 0; i < database.GetNumOwnedEquipment(); i ++)
			{
				Equipment helicopter = database.GetOwnedEquipment(i);
				if (helicopter.m_type == Equipment.eType.HELICOPTER)
				{
					maxInstances += helicopter.GetMaxAllowedInstances();
				}
			}
		}
		else
		{
			maxInstances = m_equipment.GetMaxAllowedInstances();
		}

		NGUIUtils.SetChildLabel(transform,
								"CODE_NumOwnedLabel",
								instances + "/" + Mathf.Max(maxInstances, instances)
		);

		m_buyState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_PurchaseState");

		if (locked)
		{
			m_buyState.SetState("LOCKED");
		}
		else if (instances >= maxInstances)
		{
			m_buyState.SetState("ALL_OWNED");
		}
		else
		{
			int		cost			= m_equipment.m_cost;
			int		credits			= PlayerData15.Instance().GetNumCredits();
			if (cost > credits)
			{
				m_buyState.SetState("CANT_AFFORD");
				// A free or negative cost shows as " - " instead of a price.
				NGUIUtils.SetChildLabel(transform, "CODE_CantAffordCostLabel", (cost > 0) ? NGUIUtils.GetNiceCredits(cost) : " - ");
			}
			else
			{
				m_buyState.SetState("AVAILABLE");
				NGUIUtils.SetChildLabel(transform, "CODE_CostLabel", (cost > 0) ? NGUIUtils.GetNiceCredits(cost) : " - ");
			}
		}
	}

	private void	OnHelpClicked()
	{
		// Builds without localisation show fixed English text.
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowContinue(Localization.Get("TEXT_Installation_Available_In_Contracts"), null);
		}
		else
		{
			// No localization file exists, so we're not able to have a localised string. This is hardcoded english for devs/bundle testing without loca builds.
			DialogManager.Instance().ShowContinue("Play contract missions to unlock this installation.", null);
		}
	}
}
