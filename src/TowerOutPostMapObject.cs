/*
 * Shows which kind of helicopter an outpost tower holds by switching a SimpleStateMachine on this
 * object. The state is set from the outpost data in OnInit and reset whenever a helicopter is
 * created or removed. A click opens the outpost menu for the tower's location.
 */
using UnityEngine;

public class TowerOutPostMapObject : MonoBehaviour {

	private GlobeTowerData m_towerData;
	private GlobeOutPostTowerData m_outpostData;
	private SimpleStateMachine m_helicopterTypeStates;

	void OnInit(GlobeTowerData data) {
		m_towerData = data;
		m_outpostData = data.GetComponent<GlobeOutPostTowerData>();
		m_helicopterTypeStates = gameObject.GetComponent<SimpleStateMachine>();
		UpdateHelicopterType(m_outpostData.GetHelicopter());

	}


	public GlobeTowerData GetData()
	{
		return m_towerData;

	}


	//We've clicked on an outpost - activate the outpost menu
	void OnClick() {
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_outpostData.GetLocationID());
		FrontEndStateController.Instance().OnOutpostNodeSelected(locationData);

	}

	private void OnHelicopterCreated(HelicopterData helicopter) {
		UpdateHelicopterType(helicopter);
	}

	private void OnHelicopterRemoved(HelicopterData helicopter) {
		UpdateHelicopterType(null);
	}

	private void UpdateHelicopterType(HelicopterData helicopter) {
		if(helicopter == null) {
			m_helicopterTypeStates.SetState("UNASSIGNED", false);
		} else {
			// Capacity takes precedence over firepower: any helicopter that carries troops is
			// SQUAD; otherwise positive firepower means AIRSTRIKE, and anything else is CLEANUP.
			if(helicopter.m_capacity > 0) {
			    m_helicopterTypeStates.SetState("SQUAD", false);
			} else {
				if(helicopter.m_maxFirepower > 0f) {
					m_helicopterTypeStates.SetState("AIRSTRIKE", false);
				} else {
					m_helicopterTypeStates.SetState("CLEANUP", false);
				}
			}
		}
	}
}
