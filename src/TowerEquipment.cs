using UnityEngine;

public class TowerEquipment : MonoBehaviour
{
	/// <summary>
	/// Picks the kind of tower this equipment builds.
	/// </summary>
	public enum eTowerType
	{
		GUN_TURRET,		// intelligent turret linked to sensors
		OUTPOST,		// static defence unit
	}
	
	public eTowerType m_towerType;

	public GameObject m_purchasePrefab;	
	public GameObject m_towerDataPrefab;
	
	// depends on ConstructibleTurret class, which is concrete, so simply edit the prefab instance directly
}
