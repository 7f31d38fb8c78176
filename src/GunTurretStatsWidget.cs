/*
 * Shows a turret's firepower and clip size, read from the gun-turret data on the given equipment's
 * tower prefab.
 */
using UnityEngine;

class GunTurretStatsWidget : MonoBehaviour
{
	private GlobeGunTurretTowerData		m_towerData;

	private TowerEquipment				m_towerEquipment;
	
	private UISlider					m_firepower;
	private UILabel						m_ammo;

	private void	Awake()
	{
		m_firepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "Firepower");
		m_ammo = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel");
	}

	public void		OnSetEquipmentID(string id)
	{
		OnSetEquipment(EquipmentDatabase.Instance().FindEquipment(id));
	}

	public void		OnSetEquipment(Equipment equipment)
	{
		m_towerEquipment = equipment.GetComponent<TowerEquipment>();
		m_towerData = m_towerEquipment.m_towerDataPrefab.GetComponent<GlobeGunTurretTowerData>();

		if (m_towerData == null)
		{
			// Without turret data, the whole widget is hidden.
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
		else
		{
			UpdateView();
		}
	}

	private void	UpdateView()
	{
		// Firepower is damage per recoil second, mapped to 0..1 between 0.04 and 0.6 and clamped.
		// For example, damage 0.2 with recoil 1 gives (0.2-0.04)/0.56, about 0.29.
		m_firepower.value	= Mathf.InverseLerp(0.04f, 0.6f, m_towerData.m_damage / m_towerData.m_recoilTime);
		m_ammo.text			= string.Empty + m_towerData.m_ammoClipSize;
	}
}
