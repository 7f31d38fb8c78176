/*
 * A weapon list item picks one of six display states. The choice depends on whether the selected
 * soldier owns the weapon, whether it is the soldier's primary or secondary, and whether the
 * parent list has it selected; the item then labels the weapon name inside that state's object.
 */
using UnityEngine;

/// <summary>
/// Populated by SoldierWeaponList to display the available weapon types.
/// </summary>
class SoldierWeaponListItem : MonoBehaviour
{
	private SoldierWeaponList			m_parent;
	private SimpleStateMachine			m_state;

	private SoldierData					m_soldierData;
	private Equipment					m_equipment;

	/// <summary>
	/// This should only be called on custom event notifications.
	/// </summary>
	private void	Reset()
	{
		// Ownership and equipped checks compare by the equipment's object name, while selection
		// compares Equipment references.
		if (m_soldierData.IsGunOwned(m_equipment.name))
		{
			if (m_soldierData.GetPrimaryWeaponID() == m_equipment.name || m_soldierData.GetSecondaryWeaponID() == m_equipment.name)
			{
				if (m_parent.GetSelectedEquipment() == m_equipment)
				{
					m_state.SetState("EQUIPED_SELECTED");
				}
				else
				{
					m_state.SetState("EQUIPED");
				}
			}
			else
			{
				if (m_parent.GetSelectedEquipment() == m_equipment)
				{
					m_state.SetState("OWNED_SELECTED");
				}
				else
				{
					m_state.SetState("OWNED");
				}
			}
		}
		else
		{
			if (m_parent.GetSelectedEquipment() == m_equipment)
			{
				m_state.SetState("NOT_OWNED_SELECTED");
			}
			else
			{
				m_state.SetState("NOT_OWNED");
			}
		}

		// The label is set after SetState, so it lands in the newly active state's object.
		NGUIUtils.SetChildLabel(m_state.GetCurrentStateGameObject().transform, "CODE_WeaponName", m_equipment.GetNiceName());
	}

	private void	OnInitItem(Equipment equip)
	{
		m_state			= gameObject.GetComponent<SimpleStateMachine>();
		// The parent list is searched from the transform parent upward, since the item sits inside
		// the list's grid.
		m_parent		= GameObjectUtils.FindComponentInParents<SoldierWeaponList>(transform.parent);
		m_soldierData	= FrontEndStateController.Instance().GetSelectedSoldier();

		m_equipment = equip;

		Reset();
	}

	private void	OnClick()
	{
		m_parent.OnWeaponSelected(m_equipment);
	}
}
