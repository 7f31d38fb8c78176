/*
 * Buy handler for a turret list item. If credits cover the stored tower's cost, it spends them,
 * builds the tower at once at the pending tower location, then sends "ON_BUY".
 */
using UnityEngine;

class GunTurretPurchaseListItem : MonoBehaviour
{
	private Equipment					m_towerEquipment;

	private void	OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower; 
	}

	private void	OnBuyClicked()
	{
		if (m_towerEquipment.m_cost <= PlayerData15.Instance().GetNumCredits())
		{
			PlayerData15.Instance().SpendCredits(m_towerEquipment.m_cost, "Buy turret");

			int		location	= FrontEndStateController.Instance().GetPotentialTowerLocation();

			// Instant build the tower
			TowerLocationDataController.Instance().InstantBuildTower(location, m_towerEquipment);

			FEFlowController.Instance().SendFlowEvent("ON_BUY");
		}
	}
}
