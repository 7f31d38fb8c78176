using UnityEngine;

/// <summary>
/// Holds only the link to a helicopter data prefab.
/// </summary>
public class HelicopterEquipment : MonoBehaviour
{
	public GameObject m_helicopterDataPrefab; //Link to HelicopterDataItem prefab

	// depends on Helicopter class, which is concrete, so simply edit the prefab instance directly
}
