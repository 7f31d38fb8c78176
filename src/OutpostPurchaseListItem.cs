/*
 * Buy handler for an outpost: it clears the selected helicopter, hands the pending tower location
 * and the outpost equipment to the helicopter purchase screen, then sends "ON_BUY_HELICOPTER".
 */
using UnityEngine;

class OutpostPurchaseListItem : MonoBehaviour
{
	private Equipment					m_towerEquipment;

	private void	OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower;
	}
	
	private void	OnBuyClicked()
	{
		int		location		= FrontEndStateController.Instance().GetPotentialTowerLocation();
		FrontEndStateController.Instance().SetSelectedHelicopter(null);
	
		HelicopterPurchaseScreen.InitScreen(location, m_towerEquipment);
		
		FEFlowController.Instance().SendFlowEvent("ON_BUY_HELICOPTER");
	}
}
