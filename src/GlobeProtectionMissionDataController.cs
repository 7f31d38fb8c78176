/*
 * Singleton that holds the protection mission specs found on its children and hands them out in
 * turn. It keeps a list of the locations running a mission, which is rebuilt from all locations
 * when a profile loads. CreateMission takes the next unused spec, which must pass a time-left
 * check. It then picks a random eligible city linked to a location tied to a zompod or waiting for
 * an outbreak.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobeProtectionMissionDataController : MonoBehaviour
{
	private static GlobeProtectionMissionDataController g_instance = null;
	
	private GlobeProtectionMissionData[] m_missionSpecs;
	/// <summary>
	/// Where the round-robin over specs resumes; it is saved so the order carries on after a load.
	/// </summary>
	private int m_nextMissionIndex;
	
	private List<GlobeLocationData> m_activeMissions = new List<GlobeLocationData>();
	
	//	scratch
	private List<GlobeLocationData> m_locationsScratch = new List<GlobeLocationData>( 256 );
	
	public static GlobeProtectionMissionDataController Instance()
	{
		return g_instance;
	}
		
	void Awake()
	{
		g_instance = this;
		
		m_missionSpecs = gameObject.GetComponentsInChildren<GlobeProtectionMissionData>();
		// Sorting by name makes spec indices stable regardless of child order, since those indices
		// are saved and matched against locations.
		Array.Sort( m_missionSpecs, GameObjectUtils.SortByName<GlobeProtectionMissionData> );
		
		for( int i = 0; i < m_missionSpecs.Length; ++i )
		{
			m_missionSpecs[i].Init( i );
		}
	}
	
	void OnSerialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_nextMissionIndex", ref m_nextMissionIndex );
		
		for( int i = 0; i < m_missionSpecs.Length; ++i )
		{
			m_missionSpecs[ i ].Serialise( i, profile );
		}
	}
	
	void OnProfileUpdated()
	{
		// The active list is derived from location state instead of being saved, so it is rebuilt
		// here after a load.
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();

		m_activeMissions.Clear();
		foreach( GlobeLocationData location in locations )
		{
			if( location.IsProtectionMission() )
			{
				m_activeMissions.Add( location );
			}
		}
	}

	private GlobeProtectionMissionData GetNextMission( float hours )
	{
		float remaining = TimeData.Instance().GetTimeToDoomsday();
		
		// With every spec in use, no mission can be made.
		if( m_activeMissions.Count == m_missionSpecs.Length )
		{
			return null;
		}
		
		if( m_nextMissionIndex >= m_missionSpecs.Length )
		{
			m_nextMissionIndex = 0;		
		}
		
		//	Get next mission index, if not used already.
		while( IsMissionUsed( m_missionSpecs[ m_nextMissionIndex ] ) )
		{	
			m_nextMissionIndex++;
			
			if( m_nextMissionIndex >= m_missionSpecs.Length )
			{
				return null;
			}
		}
			
		GlobeProtectionMissionData mission = m_missionSpecs[ m_nextMissionIndex ];

		//	Don't allow the user to sign up so close to the end as they haven't a hope of collecting it.
		if( hours < ( MathUtils.SecondsToHours( remaining ) + 0.25f ) )
		{		
			m_nextMissionIndex++;
			return mission;	
		}
		
		return null;
	}
	
	/// <summary>
	/// A spec is in use when any active location reports its index.
	/// </summary>
	private bool IsMissionUsed( GlobeProtectionMissionData mission )
	{
		foreach( GlobeLocationData location in m_activeMissions )
		{
			if( location.GetProtectionMissionSpecIndex() == mission.GetIndex() )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public GlobeProtectionMissionData GetMissionSpec( int specIndex )
	{
		return m_missionSpecs[ specIndex ];
	}
	
	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}
	
	public GlobeLocationData GetActiveMission( int i )
	{
		return m_activeMissions[ i ];
	}
	
	public List<GlobeLocationData> GetActiveMissions()
	{
		return m_activeMissions;
	}
	
	public void OnMissionFinished( GlobeLocationData location )
	{
		m_activeMissions.Remove( location );
	}
	
	public bool CreateMission( float hours, int credits, int researchPoints )
	{
		GlobeProtectionMissionData mission = GetNextMission( hours );
		if( mission == null )
		{
			return false;
		}
		
		m_locationsScratch.Clear();
		
		//	Get eligible locations for missions.
		AddCitiesAtNodeDistanceFromInfection( ref m_locationsScratch );
		
		if( m_locationsScratch.Count == 0 )
		{
			return false;
		}
		
		//	Put them in a bag, shake well.
		int index = UnityEngine.Random.Range( 0, m_locationsScratch.Count );
		GlobeLocationData location = m_locationsScratch[ index ];
		
		mission.MissionStarted( location, hours, credits, researchPoints );
		
		m_activeMissions.Add( location );
		return true;
	}
	
	/// <summary>
	/// Looks at both link lists of each source and keeps only cities that are open for missions,
	/// not infected and not waiting for an outbreak; Contains stops a city reached from two sources
	/// being added twice.
	/// </summary>
	private void AddCitiesAtNodeDistanceFromInfection( ref List<GlobeLocationData> citiesOut )
	{
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
		foreach( GlobeLocationData sourceLocation in locations )
		{
			if( sourceLocation.IsLinkedToZomPod() || sourceLocation.IsOutbreakWaiting() )
			{
				//	Go through all this guys links
				for( int j = 0; j < sourceLocation.GetNumLinksA(); ++j )
				{
					GlobeLocationData city = sourceLocation.GetLinkedLocationA( j );
					
					if( city.IsAvailableForProtectionMission() && 
					    city.IsInfected() == false && 
					    city.IsOutbreakWaiting() == false && 
					    citiesOut.Contains( city ) == false )
					{
						citiesOut.Add( city );
					}
				}
				
				for( int j = 0; j < sourceLocation.GetNumLinksB(); ++j )
				{
					GlobeLocationData city = sourceLocation.GetLinkedLocationB( j );
					
					if( city.IsAvailableForProtectionMission() && 
					    city.IsInfected() == false && 
					    city.IsOutbreakWaiting() == false && 
					    citiesOut.Contains( city ) == false )
					{
						citiesOut.Add( city );
					}
				}
			}
		}
	}
}
