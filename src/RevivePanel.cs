/*
 * Fills the revive dialog with a dead soldier's name, level and gold cost, then either revives
 * that soldier or reports it abandoned, closing the panel through HUDPanelController in both
 * cases.
 */
using UnityEngine;

class RevivePanel : MonoBehaviour
{
	UILabel m_goldLabel;
	UILabel m_levelLabel;
	UILabel m_nameLabel;

	/// <summary>
	/// Init must run before either button is used, because the index and health stay at -1 and null
	/// until it does.
	/// </summary>
	int m_soldierIndex = -1;
	Health m_soldierHealth;

	int m_goldCost = 0;

	void Awake()
	{
		m_goldLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ReviveButton", true);
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel", true);
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SoldierNameLabel", true);
	}

	///\fn void Init(int soldierIndex, LocalPlayer player, Health health)
	///\brief Applies the dead soldier's info to the panel to give the player more info.
	public void Init(int soldierIndex, LocalPlayer player, Health health)
	{
		SoldierData data = player.GetSoldierData();

		m_soldierHealth = health;
		m_soldierIndex = soldierIndex;

		// Premium soldiers cost a flat 1 gold; all others cost a level-based amount taken from the
		// game parameters.
		if (data.IsPremium())
		{
			m_goldCost = 1;
		}
		else
		{
			m_goldCost = ZomberryParams.Instance().GetKilledSoldierCost(data.GetLevel());
		}

		m_goldLabel.text = "" + m_goldCost;
		m_levelLabel.text = "" + data.GetLevel();
		m_nameLabel.text = data.GetName();
	}

	void OnReviveClicked()
	{
		m_soldierHealth.Revive();
		LocalSoldierController.Instance().SoldierRevived(m_soldierIndex);
		HUDPanelController.Instance().CloseRevivalPanel();
	}

	public void OnAbandonClicked()
	{
		LocalSoldierController.Instance().SoldierNotRevived(m_soldierIndex);
		HUDPanelController.Instance().CloseRevivalPanel();
	}
}
