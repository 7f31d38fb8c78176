/*
 * Shows the equipment that the finished mission unlocked on a results screen and grants it. On
 * enable it waits one frame and then reads the current mission's rewards. For an unlock mission it
 * shows the item panel and makes that equipment owned. Otherwise it shows the first inventory
 * unlock, in a panel chosen by helicopter type or "TOWER", and then awards the inventory unlocks.
 * Two state machines found in Awake pick the panels, and the second is nested under the first.
 */
using UnityEngine;

public class ResultsWidget_UnlockedEquipment : MonoBehaviour
{
	private SimpleStateMachine m_unlockTypeState;
	private SimpleStateMachine m_inventryUnlockState;
		
	private void Awake()
	{
		m_unlockTypeState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform,"UNLOCK_STATES",true);
		// The inventory state machine is looked up under the unlock-type node, so that node has to
		// be found first.
		m_inventryUnlockState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(m_unlockTypeState.transform,"UnlockState",true);
	}
	
	private void OnEnable()
	{
		StartCoroutine(Setup());
	}
	
	private System.Collections.IEnumerator Setup()
	{
		// Yields one frame, so the reward work runs after OnEnable has returned.
		yield return 0;

		if (CurrentMissionSetup.Instance() != null && 
			CurrentMissionResults.Instance() != null && 
			CurrentMissionResults.Instance().m_modeResults != null)
		{
			if (CurrentMissionSetup.Instance().IsUnlockMission())
			{
				Equipment unlockEquip = EquipmentDatabase.Instance().FindEquipment(CurrentMissionSetup.Instance().m_rewards.m_equipmentUnlock);

				SetupItemUnlock(unlockEquip);

				EquipmentDatabase.Instance().MakeOwned(unlockEquip);
			}
			else if (CurrentMissionSetup.Instance().m_rewards.GetInventoryUnlocks().Count > 0)
			{
				// Only the first inventory unlock is displayed here.
				MissionRewards.InventoryUnlock iu = CurrentMissionSetup.Instance().m_rewards.GetInventoryUnlocks()[0];
				Equipment unlockEquip = EquipmentDatabase.Instance().FindEquipment(iu.m_equipID);
			
				SetupInventryUnlock(
					unlockEquip,
					iu.m_instances);
					
				CurrentMissionSetup.Instance().m_rewards.AwardInventoryUnlocks();
			}
		}
		else if (EquipmentDatabase.Instance() != null && EquipmentDatabase.Instance().GetNumEquipment() > 0)
		{
			// Just for test purposes
			SetupInventryUnlock(EquipmentDatabase.Instance().FindEquipment("JetRanger"),1);
		}
	}
	
	private void SetupItemUnlock(Equipment equipment)
	{
		m_unlockTypeState.SetState("ITEM",false);
		
		Transform itemNode = GameObjectUtils.FindChildTransform(m_unlockTypeState.transform,"ITEM");
		
		NGUIUtils.SetChildLabel(itemNode,"CODE_UnlockedItem",equipment.GetNiceName(),true);
		
		EquipmentIconWidget iconWidget = GameObjectUtils.GetChildComponent<EquipmentIconWidget>(itemNode,"CODE_IconNode",true);
		
		iconWidget.OnSetEquipment(equipment);
	}
	
	private void SetupInventryUnlock(Equipment equipment, int count)
	{
		m_unlockTypeState.SetState("INVENTRY",false);
		
		string type = string.Empty;
		HelicopterEquipment heliEqupment = equipment.GetComponent<HelicopterEquipment>();
		if (heliEqupment != null)
		{
			// The name of the helicopter type enum value becomes the state name, and the child
			// node with that same name holds the label.
			type = heliEqupment.m_helicopterDataPrefab.GetComponent<HelicopterData>().GetHelicopterType().ToString();
		} else {
			// Defences
			type = "TOWER";
		}
	
		m_inventryUnlockState.SetState(type,false);
		
		Transform UnlockState = GameObjectUtils.FindChildTransform(m_inventryUnlockState.transform,type);
		
		// For a count of 1, the label reads "+1 " followed by the equipment's nice name.
		NGUIUtils.SetChildLabel(UnlockState,"CODE_InventoryLabel","+" + count + " " + equipment.GetNiceName(),true);
	}

}
