/*
 * Outpost tower add-on that owns at most one helicopter, held by id in HelicopterDataController
 * and created with the tower's location, coords and squad name. The id and squad name are saved
 * with the tower.
 */
using UnityEngine;

public class GlobeOutPostTowerData : MonoBehaviour
{
	private GlobeTowerData m_tower;
	private string m_squadName = string.Empty;
	/// <summary>
	/// -1 means no helicopter; GetHelicopter then returns null.
	/// </summary>
	private int m_helicopterID = -1;

	private void Awake()
	{
		m_tower = gameObject.GetComponent<GlobeTowerData>();
		// Every instance asks for a fresh squad name when it wakes; the serialised value replaces
		// the field when a profile is read.
		m_squadName = TowerLocationDataController.Instance().CreateSquadName();
	}
	
	private void OnSerialiseTower( HashTableSerialiser profile )
	{
		profile.Serialise( "m_helicopterIndex", ref m_helicopterID );
		profile.Serialise( "m_squadName", ref m_squadName );
	}
	
	public HelicopterData CreateHelicopter( Equipment equipment )
	{
		// Any existing helicopter is removed first, so the tower never holds two.
		if( m_helicopterID != -1 )
		{
			HelicopterDataController.Instance().RemoveHelicopter( m_helicopterID );
			m_helicopterID = -1;
		}
		
		// The equipment must carry a HelicopterEquipment, since its prefab is passed on without a
		// null check.
		HelicopterEquipment helicopterEquipment = equipment.GetComponent<HelicopterEquipment>();
		HelicopterData helicopter = HelicopterDataController.Instance().CreateHelicopter( m_squadName, m_tower.GetLocationID(), m_tower.GetCoords(), helicopterEquipment.m_helicopterDataPrefab, equipment );
		m_helicopterID = helicopter.GetID();
		SigslotController.SendSignal( "OnHelicopterCreated", helicopter );
		
		return helicopter;
	}
	
	public int GetHelicopterID()
	{
		return m_helicopterID;
	}
	
	public void SetHelicopterID( int id )
	{
		m_helicopterID = id;
	}
	
	public string GetSquadName()
	{
		return m_squadName;
	}
	
	public HelicopterData GetHelicopter()
	{
		if( m_helicopterID != -1 )
		{
			return HelicopterDataController.Instance().GetHelicopter( m_helicopterID, true );
		}
		
		return null;
	}
	
	public int GetLocationID()
	{
		return m_tower.GetLocationID();
	}

	public int GetSellingPrice()
	{
		return m_tower.GetSellingPrice();
	}
}
