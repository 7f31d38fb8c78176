/*
 * Builds the helicopter purchase list on transition-in and whenever equipment is researched. Each
 * rebuild destroys the grid's items, then adds one list item per helicopter entry returned by
 * EquipmentDatabase, with the grid sorted by each item's score. The research signal is registered
 * only while the component is enabled. After rebuilding, any enclosing keep-on-screen panel is
 * reset so the panel can fit the new contents.
 */
using UnityEngine;
using System.Collections.Generic;

class HelicopterSelectList : MonoBehaviour 
{
	public GameObject m_helicopterListItem;
	public HelicopterSelectEliteListItem[] m_eliteHelicopters;

	void OnEnable()
	{ 
		// Pairing registration here with removal in OnDisable stops a disabled list from
		// rebuilding when research completes.
		SigslotController.RegisterSlot(this, "OnEquipmentResearched");
	}

	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
	}

	void OnTransitionInStarted()
	{
		Reset();
	}

	void OnEquipmentResearched(Equipment equipment)
	{
		Reset();
	}

	void Reset()
	{
		SRUIGrid grid = gameObject.GetComponent<SRUIGrid>();
		grid.DestroyItems();
		grid.SetSortFunction(SortHelicopters);

		List<Equipment> helicopters = new List<Equipment>(32);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.HELICOPTER, ref helicopters);

		foreach (Equipment equip in helicopters)
		{
			HelicopterEquipment helicopterEquipmt = equip.GetComponent<HelicopterEquipment>();
			// This is the only caller of AddItem, and it passes neither installed nor locked for
			// every item.
			AddItem(helicopterEquipmt.m_helicopterDataPrefab.GetComponent<HelicopterData>(), equip, grid, false, false);			
		}

		UIPanelKeepOnScreen keepOnScreenPanel = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
		if (keepOnScreenPanel)
		{
			keepOnScreenPanel.Reset();
		}		
	}

	void AddItem(HelicopterData helicopter, Equipment equip, SRUIGrid grid, bool currentlyInstalled, bool locked) 
	{
		GameObject item = Instantiate(m_helicopterListItem, transform.position, transform.rotation) as GameObject;
		grid.AddItem(item.transform);
		
		HelicopterSelectListItem listItem = item.GetComponent<HelicopterSelectListItem>();
		listItem.SetHelicopter(helicopter, equip, currentlyInstalled, locked);
	}

	void OnSelectionChange(string selected) 
	{
	}


	public int SortHelicopters(Transform a, Transform b) 
	{
		HelicopterSelectListItem aHeli = a.GetComponent<HelicopterSelectListItem>();
		HelicopterSelectListItem bHeli = b.GetComponent<HelicopterSelectListItem>();

		// Ascending score order: scores 500 and 800 give -300, so a comes first.
		return  aHeli.GetSortScore() - bHeli.GetSortScore();
	}
}
