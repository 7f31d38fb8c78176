/*
 * Awake finds the primary and secondary weapon widgets by child name and the first grenades widget
 * below it. Init then passes one soldier to all three, and each weapon widget gets the matching
 * owned gun, so Awake must run first.
 */
using UnityEngine;

/// <summary>
/// Info widget which displays the soldier's status, traits, weapons & grenades.
/// </summary>
public class SoldierInventryWidget : MonoBehaviour
{
	SoldierData							m_soldier;
	SoldierSelectedGunInfoWidget		m_primaryWeaponWidget;
	SoldierSelectedGunInfoWidget		m_secondaryWeaponWidget;
	SoldierGrenadesWidget				m_grenadesWidget;

	private void	Awake()
	{
		m_primaryWeaponWidget = GameObjectUtils.GetChildComponent<SoldierSelectedGunInfoWidget>(transform, "PRIMARY");
		m_secondaryWeaponWidget = GameObjectUtils.GetChildComponent<SoldierSelectedGunInfoWidget>(transform, "SECONDARY");
		m_grenadesWidget = gameObject.GetComponentInChildren<SoldierGrenadesWidget>();
	}

	public void		Init(SoldierData soldier)
	{
		m_soldier = soldier;
		m_primaryWeaponWidget.Init(m_soldier, m_soldier.GetPrimaryWeapon());
		m_secondaryWeaponWidget.Init(m_soldier, m_soldier.GetSecondaryWeapon());
		m_grenadesWidget.Init(soldier);
	}
}
