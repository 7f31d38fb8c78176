/*
 * One save slot in the grid. OnInitItem fills both its SELECTED and UNSELECTED visual states from
 * a save descriptor and stores the save's uid and description. Clicking toggles the selection,
 * switches the state machine and tells the parent PauseWidget_SaveGameSelector, which calls
 * Deselect on the other slots.
 */
using UnityEngine;

public class PauseWidget_SaveGameSlot : MonoBehaviour {
	private Transform m_selectedState;
	private Transform m_unselectedState;
	private SimpleStateMachine m_state;
	private PauseWidget_SaveGameSelector m_slotSelector;
	
	/// <summary>
	/// Stays -1 until OnInitItem assigns a save.
	/// </summary>
	private int m_uid = -1;
	private string m_desc;
	
	private bool m_selected;
	
	void Awake() {
		m_selectedState = GameObjectUtils.FindChildTransform(transform, "SELECTED");
		m_unselectedState = GameObjectUtils.FindChildTransform(transform, "UNSELECTED");
		m_state = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "STATES", true);
	}
	
	void OnInitItem(SaveGameManager.Descriptor saveGameDesc) {
		// Check type of savegame
		string saveTypeKey = null;
		// Auto-save is tested first, so a descriptor flagged as both auto-save and checkpoint is
		// labelled as an auto-save.
		if ( saveGameDesc.isAutoSave ){
			saveTypeKey = Localization.Get("TEXT_AutoSaveLabel");
		}
		else if ( saveGameDesc.isCheckpoint) {
			saveTypeKey = Localization.Get("TEXT_CheckPointLabel");
		}
		else {
			saveTypeKey = Localization.Get("TEXT_ManualSaveLabel");
		}
		
		// m_date is shifted by the local UTC offset in effect on that date, e.g. 10:00 with a +2
		// hour summer offset displays as 12:00.
		System.DateTime localTime = saveGameDesc.m_date.Add(System.TimeZone.CurrentTimeZone.GetUtcOffset(saveGameDesc.m_date));
		// Both visual states get the same text, so switching state never shows stale details.
		NGUIUtils.SetChildLabel(m_selectedState, "CODE_DetailsLabel", saveGameDesc.m_desc, true);
		NGUIUtils.SetChildLabel(m_selectedState, "CODE_Date", localTime.ToShortDateString(), true);
		NGUIUtils.SetChildLabel(m_selectedState, "CODE_Time", localTime.ToShortTimeString(), true);
		
		// Display type label
		GameObject typeLabel = GameObjectUtils.FindChildGameObject(m_selectedState, "AutoSaveLabel");
		typeLabel.SetActive(true);
		NGUIUtils.SetChildLabel(m_selectedState, "AutoSaveLabel", saveTypeKey, true);
		
		NGUIUtils.SetChildLabel(m_unselectedState, "CODE_DetailsLabel", saveGameDesc.m_desc, true);
		NGUIUtils.SetChildLabel(m_unselectedState, "CODE_Date", localTime.ToShortDateString(), true);
		NGUIUtils.SetChildLabel(m_unselectedState, "CODE_Time", localTime.ToShortTimeString(), true);
		
		typeLabel = GameObjectUtils.FindChildGameObject(m_unselectedState, "AutoSaveLabel");
		typeLabel.SetActive(true);
		NGUIUtils.SetChildLabel(m_unselectedState, "AutoSaveLabel", saveTypeKey, true);
		
		m_uid = saveGameDesc.m_uid;
		m_desc = saveGameDesc.m_desc;
		m_state.SetState("UNSELECTED", false);
		m_selected = false;
	}
	
	void OnClick() {
		m_selected = !m_selected;
		m_state.SetState(m_selected ? "SELECTED" : "UNSELECTED", false);

		// The selector is found on the first click and cached.
		if (m_slotSelector == null) {
			m_slotSelector = GameObjectUtils.FindComponentInParents<PauseWidget_SaveGameSelector>(transform);
		}
		// Passes null when this click turned the selection off.
		m_slotSelector.OnSlotSelected(m_selected ? this : null);
	}
	
	public void Deselect() {
		m_selected = false;
		m_state.SetState(m_selected ? "SELECTED" : "UNSELECTED", false);
	}
	
	public int GetUID() {
		return m_uid;
	}
	
	public string GetDescription() {
		return m_desc;
	}
}
