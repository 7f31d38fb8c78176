/*
 * Owns every helicopter as a child GameObject instantiated from a prefab, hands out ids from a
 * counter that only grows, and acts as the singleton that other code reaches through Instance.
 * OnSerialise saves and loads the list, recreating each helicopter from its equipment's prefab
 * before that helicopter reads its own fields. OnApplyTimeLapse passes elapsed time to each
 * helicopter. The slots registered in Start send helicopters home or finish their missions when a
 * location reports a cancelled or finished mission.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelicopterDataController : MonoBehaviour
{
	// -------------------------------------------------------------------------------------------------------

	public int[]					m_extraCostPerInstance;
	/// <summary>
	/// Next id to hand out; ids are never reused, and the value is saved.
	/// </summary>
	int 							m_nextHelicopterID 		= 0;
	List<HelicopterData> 			m_helicopters 			= new List<HelicopterData>( 16 );

	// -------------------------------------------------------------------------------------------------------
	
	static HelicopterDataController g_instance				= null;

	// -------------------------------------------------------------------------------------------------------
	
	public static HelicopterDataController Instance()
	{
		return g_instance;
	}
	
	// -------------------------------------------------------------------------------------------------------
		
	void Awake()
	{
		// Instance returns null until this Awake has run.
		g_instance = this;	
	}

	// -------------------------------------------------------------------------------------------------------

	void Start()
	{
		// Slots named after the handler methods below, paired with the unregistration in
		// OnDestroy.
		SigslotController.RegisterSlot( this, "OnMissionCancelled" );
		SigslotController.RegisterSlot( this, "OnMissionFinished" );
	}

	// -------------------------------------------------------------------------------------------------------

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnMissionCancelled" );
		SigslotController.UnRegisterSlot( this, "OnMissionFinished" );
	}

	// -------------------------------------------------------------------------------------------------------

	public void Reset()
	{
		Clear();
	}

	// -------------------------------------------------------------------------------------------------------

	void OnSerialise( HashTableSerialiser profile )
	{
		// The id counter is handled first in both directions. When reading, each CreateHelicopter
		// below adds one to it, so after a load it sits the loaded count above the saved value,
		// still above every loaded id.
		profile.Serialise( "m_nextHelicopterID", ref m_nextHelicopterID );

		if( profile.IsWriting() )
		{
			// Get count
			int numHelicopters = m_helicopters.Count;
			// Each helicopter is written in its own HelicopterN scope, with its equipment id ahead
			// of its fields, because reading needs that id to pick the prefab.
			profile.Serialise( "m_helicoptersCount", ref numHelicopters );

			for( int loop = 0; loop < m_helicopters.Count; ++loop )
			{
				profile.Push( "Helicopter" + loop );

				HelicopterData heli = m_helicopters[loop];
				string name = heli.GetEquipmentID();
				profile.Serialise( "helicopterEquipID", ref name );
				heli.Serialise( profile );
				profile.Pop();
			}
		}
		else
		{
			// Loading replaces the current helicopters.
			Clear();
			int count = 0;
			profile.Serialise( "m_helicoptersCount", ref count );

			for( int loop = 0; loop < count; ++loop )
			{
				profile.Push( "Helicopter" + loop );

				string name = null;
				profile.Serialise( "helicopterEquipID", ref name );
				
				// A helicopter whose equipment can't be found is skipped, but its scope is still
				// popped, so the next index reads correctly.
				Equipment equip = EquipmentDatabase.Instance().FindEquipment( name );
				if( equip != null )
				{
					HelicopterEquipment helEquip = equip.GetComponent<HelicopterEquipment>();
					// Created with a placeholder squad, outpost and coords; Serialise then
					// overwrites them from the save, including the id.
					HelicopterData heliData = CreateHelicopter( string.Empty , -1, Quaternion.identity, helEquip.m_helicopterDataPrefab, equip );
					
					if( heliData != null )
					{
						heliData.Serialise( profile );
					}
				}
				profile.Pop();
			}
		}
	}

	// -------------------------------------------------------------------------------------------------------

	public void ResetCampaign()
	{
		// Sends each helicopter that is away from base home; they still fly there over later time
		// lapses.
		foreach( HelicopterData heli in m_helicopters )
		{
			if( !heli.IsAtBase() )
			{
				heli.ReturnToBase();
			}
		}
	}

	// -------------------------------------------------------------------------------------------------------

	void Clear()
	{
		// Unity defers Destroy to the end of the frame, so objects linger briefly after leaving
		// the list.
		while( m_helicopters.Count > 0 )
		{
			Destroy( m_helicopters[0].gameObject );
			m_helicopters.RemoveAt( 0 );
		}
	}

	// -------------------------------------------------------------------------------------------------------

	public HelicopterData CreateHelicopter( string squadName, int outpostLocationID, Quaternion outpostCoords, GameObject helicopterPrefab, Equipment equip )
	{
		// The prefab must carry a HelicopterData. The instance is parented under this controller
		// with a reset transform.
		GameObject inst 		= Instantiate( helicopterPrefab ) as GameObject;
		HelicopterData data 	= inst.GetComponent<HelicopterData>();
		// The display name comes from the equipment, replacing the prefab's name.
		data.m_niceName			= equip.GetNiceName();
		data.transform.parent 	= transform;
		data.transform.localScale 	= Vector3.one;
		data.transform.localPosition = Vector3.zero;
		data.transform.localRotation = Quaternion.identity;

		// equip.name becomes the equipment id used for save lookups, type counts and the selling
		// price.
		data.Init( squadName, m_nextHelicopterID, equip.name, outpostLocationID, outpostCoords );
		m_nextHelicopterID++;
        
		m_helicopters.Add( data );

		return data;
	}


	// -------------------------------------------------------------------------------------------------------
	// Returns true if at least 1 helicopter is ready for a ground mission
	public bool IsAHelicopterReadyForAGroundMission()
	{
		foreach( HelicopterData data in m_helicopters )
		{
			if( data.IsReadyForGroundMission() )
			{
				return true;
			}
		}
		return false;
	}

	// -------------------------------------------------------------------------------------------------------

	public void RemoveHelicopter( int id )
	{
		// The lookup logs an error when the id is missing.
		HelicopterData data = GetHelicopter( id, true );
		RemoveHelicopter( data );
	}

	// -------------------------------------------------------------------------------------------------------

	public void RemoveHelicopter( HelicopterData helicopter )
	{
		// Removed from the list before the signal, so listeners see the updated list, and then
		// destroyed.
		m_helicopters.Remove( helicopter );
		SigslotController.SendSignal( "OnHelicopterRemoved", helicopter );
		Destroy( helicopter.gameObject );
	}

	// -------------------------------------------------------------------------------------------------------

	public HelicopterData GetHelicopterByIndex( int i )
	{
		return m_helicopters[i];
	}

	// -------------------------------------------------------------------------------------------------------

	public HelicopterData GetHelicopter( int id, bool errorIfNotFound = true )
	{
		// Linear search by id; returns null when the id is missing, logging only if asked to.
		foreach( HelicopterData helicopter in m_helicopters )
		{
			if( helicopter.GetID() == id )
			{
				return helicopter;
			}
		}

		if( errorIfNotFound )
		{
			Debug.LogError("Couldn't find helicopter with ID " + id );
		}
		return null;
	}

	// -------------------------------------------------------------------------------------------------------

	public int GetInstancesOfHelicopterType( string equipName )
	{
		int numInstances = 0;
		for( int loop0 = 0; loop0 < m_helicopters.Count; ++loop0 )
		{
			// Counts by the equipment id string given at creation.
			if( m_helicopters[loop0].GetEquipmentID() == equipName )
			{
				numInstances++;
			}
		}
		return numInstances;
	}

	// -------------------------------------------------------------------------------------------------------

	public int GetNumHelicopters()
	{
		return m_helicopters.Count;
	}

	// -------------------------------------------------------------------------------------------------------

	public int GetNumFreeHelicopters()
	{
		int num = 0;
		foreach( HelicopterData helicopter in m_helicopters )
		{
			// Free means in the AT_BASE state.
			if( helicopter.IsAtBase() )
			{
				num++;
			}
		}
		return num;
	}

	// -------------------------------------------------------------------------------------------------------

	public bool IsAHelicopterOnRoute()
	{
		foreach( HelicopterData helicopter in m_helicopters )
		{
			if( helicopter.IsOnRouteToMission() )
			{
				return true;
			}
		}
		return false;
	}

	// ----------------------------------------------------------------------------------

	public int GetTotalResourceValue()
	{
		int num = 0;
		foreach( HelicopterData helicopter in m_helicopters )
		{
			// Sum of the current selling prices, looked up per helicopter.
			Equipment equip = EquipmentDatabase.Instance().FindEquipment( helicopter.GetEquipmentID() );
			num += equip.GetSellingPrice();
		}
		return num;
	}

	// ----------------------------------------------------------------------------------

	public int GetExtraCost()
	{
		// With entries {0, 100, 250} and five helicopters, the index is min(5, 2) = 2, giving 250.
		return m_extraCostPerInstance[ Mathf.Min( m_helicopters.Count, m_extraCostPerInstance.Length - 1 ) ];
	}
	
	// ----------------------------------------------------------------------------------
	
	void OnApplyTimeLapse( float dt )
	{
		// Forwards the elapsed time to every helicopter in list order.
		foreach ( HelicopterData heli in m_helicopters )
		{
			heli.ApplyTimeLapse( dt );
		}
	}

	// ----------------------------------------------------------------------------------
	
	void OnMissionCancelled( GlobeLocationData location )
	{
		// −1 marks a location with no helicopter assigned.
		int helicopterID = location.GetHelicopterID();
		if( helicopterID != -1 )
		{
			HelicopterData data = GetHelicopter( helicopterID );
			data.ReturnToBase();
		}
	}

	// ----------------------------------------------------------------------------------
	
	void OnMissionFinished( GlobeLocationData location )
	{
		int helicopterID = location.GetHelicopterID();
		if( helicopterID != -1 )
		{
			HelicopterData data = GetHelicopter( helicopterID );

			// Side missions end with the helicopter sent home. Elsewhere it stays on site, and
			// OnMissionFinished sends it home only if no soldiers remain.
			if( location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION )
			{
				data.ReturnToBase();
			}

			data.OnMissionFinished();
		}
	}

	//-------------------------------------

	public List<HelicopterData> GetHelicoptersOfType( HelicopterData.eType type )
	{
		// Builds a new list on each call.
		return m_helicopters.FindAll( heli => heli.GetHelicopterType() == type );
	}


}
