/*
 * Lists the weapons of one equipment type for a soldier and tracks which one is selected. Init
 * takes the type from the selected item, and Reset fills the grid with owned items plus the
 * soldier's own guns of that type.
 */
using System.Collections.Generic;
using UnityEngine;

class SoldierWeaponList : MonoBehaviour
{
	private Equipment				m_selectedEquipment;
	private Equipment.eType			m_type;
	private GridPopulator			m_populator;

	private SoldierData				m_soldierData;

	private void	Awake()
	{
		m_populator = gameObject.GetComponent<GridPopulator>();
	}

	public void		Init(SoldierData soldier, Equipment selected)
	{
		m_selectedEquipment = selected;
		m_type = selected.m_type;
		m_soldierData = soldier;

		Reset();
	}

	public void		Reset()
	{
		EquipmentDatabase	database	= EquipmentDatabase.Instance(); 

		List<Equipment>		guns		= new List<Equipment>(32);
		database.GetOwnedItems(m_type, ref guns);

		// append extra weapons which may be owned by this soldier but aren't available from the armoury (weapon/grenades)
		for (int i = 0; i < m_soldierData.GetNumOwnedGuns(); i ++)
		{
			Equipment gun = m_soldierData.GetOwnedGunByIndex(i).GetEquipment();
			if (gun.m_type == m_type && !guns.Contains(gun))
			{
				guns.Add(gun);
			}
		}

		m_populator.Populate(guns.ToArray());
	}

	public void		UpdateView()
	{
		// BroadcastMessage calls Reset on every component of this object and its children, this
		// list's own Reset included. The grid is therefore rebuilt as well as each item refreshed.
		BroadcastMessage("Reset");
	}

	public void		OnWeaponSelected(Equipment equip)
	{
		m_selectedEquipment = equip;

		UpdateView();
	}

	public Equipment	GetSelectedEquipment()
	{
		return m_selectedEquipment;
	}
}
