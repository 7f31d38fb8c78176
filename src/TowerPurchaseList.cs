using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of towers that can be purchased.
/// </summary>
class TowerPurchaseList : MonoBehaviour
{
	/// <summary>
	/// The list index of each item's transform is its sort rank; SortTowers reads it back.
	/// </summary>
	private List<Transform>	m_sortedTowers = new List<Transform>(8);

	void	OnTransitionInStarted()
	{
		Reset();
	}

	private void	Reset()
	{
		SRUIGrid	grid	= gameObject.GetComponent<SRUIGrid>();
		grid.DestroyItems();

		// Set before items are added so the grid keeps the order in which AddItem is called.
		grid.SetSortFunction(SortTowers);
		
		// We use this to map a transform to a tower, sine NGUI sorts transforms, not game objects.
		m_sortedTowers.Clear();

		List<Equipment>		ownedTowers	= new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref ownedTowers);

		// Sort the outposts to come first
		ownedTowers.Sort
		(
			delegate(Equipment a, Equipment b)
			{
				TowerEquipment aTower = a.GetComponent<TowerEquipment>();
				// Outposts go first, and when both are outposts they compare equal. Everything
				// else is ordered by cost.
				if (aTower.m_towerType == TowerEquipment.eTowerType.OUTPOST)
				{
					return b.GetComponent<TowerEquipment>().m_towerType == TowerEquipment.eTowerType.OUTPOST ? 0 : -1;
				}
				TowerEquipment bTower = b.GetComponent<TowerEquipment>();
				if (bTower.m_towerType == TowerEquipment.eTowerType.OUTPOST)
				{
					return 1;
				}
				return EquipmentDatabase.SortByCost(a, b);
			}
		);

		foreach (Equipment tower in ownedTowers)
		{
			// Every item is added with locked false, so LOCKED is never set from here.
			AddItem(tower, grid, false);
		}

		UIPanelKeepOnScreen	keepOnScreen	= GameObjectUtils.FindComponentInParents(transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
		// Only present on some parent panels; when there is one it is reset after the list is
		// rebuilt.
		if (keepOnScreen)
		{
			keepOnScreen.Reset();
		}
	}

	private void	AddItem(Equipment tower, SRUIGrid grid, bool locked)
	{		
		TowerEquipment towerEquipment = tower.GetComponent<TowerEquipment>();

		GameObject	buttonInstance	= UnityEngine.Object.Instantiate(towerEquipment.m_purchasePrefab, transform.position, transform.rotation) as GameObject;
		grid.AddItem(buttonInstance.transform);

		TowerPurchaseListItem	button	= buttonInstance.GetComponent<TowerPurchaseListItem>();
		button.Init(tower, locked);

		m_sortedTowers.Add(buttonInstance.transform);
	}

	public int		SortTowers(Transform a, Transform b)
	{
		// A transform that was never added gets an index of -1 and sorts ahead of the listed ones.
		return m_sortedTowers.IndexOf(a) - m_sortedTowers.IndexOf(b);
	}
}
