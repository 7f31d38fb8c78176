/*
 * Runs the save/load screen. On entry it reloads the save list, drops saves whose meta game state
 * is FINISHED, and hands the rest to a GridPopulator that builds the slots. Slots report clicks
 * through OnSlotSelected, which deselects every other slot and records the choice. The load, save
 * and delete handlers act on that selection, asking for confirmation or a name through dialogs
 * pushed on FEScreenManager and reporting failures in a ContinueDialog. A successful load or save
 * sends ON_MISSION_SCREEN.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages a grid of slots, each bound to a savegame.
/// </summary>
public class PauseWidget_SaveGameSelector : MonoBehaviour {
	private GridPopulator m_populator;
	private PauseWidget_SaveGameSlot m_selectedSlot;
	
	void Awake() {
		m_populator = GameObjectUtils.GetChildComponent<GridPopulator>(transform, "SaveGameSlots", true);
	}
	
	void OnTransitionInStarted() {
		RefreshSlots();
	}
	
	private void RefreshSlots() {
		if (SaveGameManager.Instance() != null) {
			SaveGameManager.Instance().Refresh();
			int numSlots = SaveGameManager.Instance().GetNumSlots();
			
			List<SaveGameManager.Descriptor> slots = new List<SaveGameManager.Descriptor>(numSlots);
			for (int i = 0; i < numSlots; ++i) {
				slots.Add(SaveGameManager.Instance().GetSlotDescriptorByIndex(i));
			}
			slots.RemoveAll(a => a.m_metaGameState == GameStateDataController.eMetaGameState.FINISHED);
			
			if (slots.Count > 0) {
				m_populator.Populate(slots.ToArray());
			}
			else {
				m_populator.Populate(null);
			}
		}
	}
	
	/// <summary>
	/// selectedSlot is null when a slot was clicked off; the other slots are deselected either way.
	/// </summary>
	public void OnSlotSelected(PauseWidget_SaveGameSlot selectedSlot) {
		PauseWidget_SaveGameSlot[] slots = gameObject.GetComponentsInChildren<PauseWidget_SaveGameSlot>();
		foreach (PauseWidget_SaveGameSlot slot in slots) {
			if (slot != selectedSlot) {
				slot.Deselect();
			}
		}
		
		m_selectedSlot = selectedSlot;	
	}
		
	private void OnLoadClicked() {
		if (m_selectedSlot != null) {
			if (!SaveGameManager.Instance().Load(m_selectedSlot.GetUID())) {
				// A failed load is treated as a corrupted save, and answering yes deletes it
				// through OnDeleteConfirmed.
				YesNoDialog.InitScreen(Localization.Get("TEXT_SaveGame_Corrupted"), OnDeleteConfirmed);
				FEScreenManager.Instance().PushScreen("YesNoDialog");
			} else {
				FlowController.Instance().LoadFrontEnd();
				m_selectedSlot.Deselect();
				m_selectedSlot = null;
				FEFlowController.Instance().SendFlowEvent("ON_MISSION_SCREEN");
			}
		}
	}
	
	private void OnSaveClicked() {
		if (m_selectedSlot != null) {
			// With a slot selected, saving overwrites it after a yes. With none selected, a new
			// save is named in a text dialog validated by ValidateSaveGameName.
			YesNoDialog.InitScreen(Localization.Get("TEXT_SaveGame_Overwrite"), OnOverwriteConfirmed);
			FEScreenManager.Instance().PushScreen("YesNoDialog");
		}
		else {
			TextEntryDialog.InitScreen(Localization.Get("TEXT_SaveGame_EnterName"), Localization.Get("TEXT_SaveLabel"), OnSaveNameEntered, NGUIUtils.ValidateSaveGameName);
			FEScreenManager.Instance().PushScreen("TextEntryDialog");
		}
	}
	
	private void OnSaveAutoName() {
		if (m_selectedSlot != null) {
			YesNoDialog.InitScreen(Localization.Get("TEXT_SaveGame_Overwrite"), OnOverwriteConfirmed);
			FEScreenManager.Instance().PushScreen("YesNoDialog");
		}
		else {
			if (SaveGameManager.Instance().ManualSave(string.Empty)) {
				FEFlowController.Instance().SendFlowEvent("ON_MISSION_SCREEN");
			}
			else {
				ContinueDialog.InitScreen(Localization.Get("TEXT_SaveGameError"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
		}
	}
	
	private void OnOverwriteConfirmed(bool yes) {
		if (yes) {
			if (m_selectedSlot != null) {
				// The new save takes the old slot's description, and the old save is deleted only
				// once the new one succeeds, so a failed write leaves the old save in place.
				if (SaveGameManager.Instance().ManualSave(m_selectedSlot.GetDescription())) {
					SaveGameManager.Instance().Delete(m_selectedSlot.GetUID());
					FEFlowController.Instance().SendFlowEvent("ON_MISSION_SCREEN");
				}
				else {
					ContinueDialog.InitScreen(Localization.Get("TEXT_SaveGameError"), null);
					FEScreenManager.Instance().PushScreen("ContinueDialog");
				}
			}
			else {
				// No slot is selected any more, so this falls back to asking for a name.
				OnSaveClicked();
			}
		}
	}
	
	private void OnSaveNameEntered(string name) {
		if (!string.IsNullOrEmpty(name)) {
			if (SaveGameManager.Instance().ManualSave(name)) {
				FEFlowController.Instance().SendFlowEvent("ON_MISSION_SCREEN");
			}
			else {
				ContinueDialog.InitScreen(Localization.Get("TEXT_SaveGameError"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
		}
		else {
			// An empty or null name saves nothing and shows an error instead.
			ContinueDialog.InitScreen(Localization.Get("TEXT_SaveGame_NoNameEntered"), null);
			FEScreenManager.Instance().PushScreen("ContinueDialog");
		}
	}
	
	private void OnDeleteClicked() {
		if (m_selectedSlot != null) {
			YesNoDialog.InitScreen(Localization.Get("TEXT_SaveGame_ConfirmDelete"), OnDeleteConfirmed);
			FEScreenManager.Instance().PushScreen("YesNoDialog");
		}
	}
	
	private void OnDeleteConfirmed(bool yes) {
		if (yes && m_selectedSlot != null) {
			if (!SaveGameManager.Instance().Delete(m_selectedSlot.GetUID())) {
				ContinueDialog.InitScreen(Localization.Get("TEXT_DeleteGameError"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
			
			// The grid is rebuilt whether or not the delete succeeded.
			RefreshSlots();
		}
	}
}
