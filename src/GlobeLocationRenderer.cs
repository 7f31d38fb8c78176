/*
 * Builds the globe's location and link views and routes data-change signals to them. Start sorts
 * locations, links and meteors by object name so each array index equals that object's ID. It
 * initializes locations first, then links, because link data is looked up by the endpoints'
 * location IDs, and then lets locations finish their link setup. Most handlers take a data object
 * and use its ID to index m_locations or m_links, then forward by SendMessage to that location's
 * GameObject. Every slot registered in Start is unregistered by the same name in OnDestroy.
 */
using UnityEngine;
using System;

public class GlobeLocationRenderer : MonoBehaviour
{
	public GameObject 		m_uninfectedPrefab;
	public GameObject 		m_infectedPrefab;
	public GameObject		m_protectedPrefab;
	public GameObject 		m_zompodPrefab;
	public GameObject		m_payDayCoinPrefab;
	
	GlobeLocationPressureBoostEffect 	m_infectionBoostEffect;
	
	GlobeLocationLink[] m_links;
	GlobeLocation[]		m_locations;
	GlobeMeteorLocation[] m_meteors;
	
	
	
	///////////////////////////////////////
	/// Instance
	
	static GlobeLocationRenderer g_instance = null;
	
	/// <summary>
	/// Returns null until Start has run; a later Start on another instance replaces the stored one.
	/// </summary>
	public static GlobeLocationRenderer Instance()
	{
		return g_instance;
	}
	

	void Start ()
	{
		g_instance = this;
		
		m_infectionBoostEffect = gameObject.GetComponentInChildren<GlobeLocationPressureBoostEffect>();
		
		// First Map and Initialize
		m_locations = gameObject.GetComponentsInChildren<GlobeLocation>(false);
		// Sorting by name ties IDs to names, not hierarchy order: locations named "A" and "B" get
		// IDs 0 and 1 wherever they sit in the scene.
		Array.Sort(m_locations, LocationCompare);
		
		for(int i = 0; i < m_locations.Length; i++)
		{
			// The ID passed here is what GetLocation and every handler later use as an array
			// index.
			m_locations[i].Init(i);
		}

		// Now do links
		m_links = gameObject.GetComponentsInChildren<GlobeLocationLink>(false);
		Array.Sort(m_links, LinkCompare);
		
		for(int i = 0; i < m_links.Length; i++)
		{
			m_links[i].SetID(i);
			
			// The link's ID is also its array position; the controller returns existing link data
			// or creates it from the link name and both endpoints' IDs.
			GlobeLocationLinkData data = GlobeDataController.Instance().
				FindOrCreateGlobeLocationLinkData(i,m_links[i].name,
												m_links[i].m_locationA.GetID(),
												m_links[i].m_locationB.GetID());
			m_links[i].Init(data);
		}
		
		// 3rd pass to set parent links on locations from our links
		// Needed for display
		for(int i = 0; i < m_locations.Length; i++)
		{
			// Runs only after every link is initialized, so each location can see all its links.
			m_locations[i].PostLinkInit();
		}
		
		// true also collects inactive meteors, unlike the false used for locations and links.
		m_meteors = gameObject.GetComponentsInChildren<GlobeMeteorLocation>(true);
		Array.Sort(m_meteors,MeteorCompare);

		// Syncs every location and link with the current profile before any signal arrives.
		OnProfileUpdated();
		
		// Data Updated Messages
		SigslotController.RegisterSlot(this, "OnLinkInfectionUpdated");
		SigslotController.RegisterSlot(this, "OnLocationInfectionUpdated");
		SigslotController.RegisterSlot(this, "OnInfectionMissionUpdated");
		SigslotController.RegisterSlot(this, "OnLocationDoomsdayProtected");
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
		
		// Player input messages
		SigslotController.RegisterSlot(this, "OnLocationSignedUp");
		SigslotController.RegisterSlot(this, "OnLocationPaydayReady");
		
		// Round messages
		SigslotController.RegisterSlot(this, "OnMissionCreated");
		SigslotController.RegisterSlot(this, "OnMissionCancelled");
		SigslotController.RegisterSlot(this, "OnMissionFinished");
		
		// Meteor messages
		SigslotController.RegisterSlot(this, "OnMeteorDestroyed");
		
		// Misc messages
		SigslotController.RegisterSlot(this, "OnOutbreakPressure");
		
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnLinkInfectionUpdated");
		SigslotController.UnRegisterSlot(this, "OnLocationInfectionUpdated");
		SigslotController.UnRegisterSlot(this, "OnInfectionMissionUpdated");
		SigslotController.UnRegisterSlot(this, "OnLocationDoomsdayProtected");
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
		
		SigslotController.UnRegisterSlot(this, "OnLocationSignedUp");
		SigslotController.UnRegisterSlot(this, "OnLocationPaydayReady");
		
		SigslotController.UnRegisterSlot(this, "OnMissionCreated");
		SigslotController.UnRegisterSlot(this, "OnMissionCancelled");
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");

		SigslotController.UnRegisterSlot(this, "OnMeteorDestroyed");
		
		SigslotController.UnRegisterSlot(this, "OnOutbreakPressure");
	}
	
	/// <summary>
	/// Component checks run in order, so a location with both an infection and a side-mission
	/// component counts as a city; one with neither counts as a tower.
	/// </summary>
	private GlobeLocationData.eLocationType GetLocationType(GlobeLocation location)
	{
		if (location.GetComponent<GlobeInfectionLocation>() != null)
		{
			return GlobeLocationData.eLocationType.CITY;
		}

		if (location.GetComponent<GlobeSideMissionLocation>() != null)
		{
			return GlobeLocationData.eLocationType.SIDE_MISSION;
		}

		return GlobeLocationData.eLocationType.TOWER;
	}
	
	
	
	
	

	// Returns the globe location with the passed in ID
	public GlobeLocation GetLocation(int id)
	{
		// The ID must lie within the array; an ID outside it throws.
		return m_locations[id];
	}
	
	private int LocationCompare(GlobeLocation a, GlobeLocation b)
	{
		return string.Compare(a.name,b.name);
	}
	
	private int LinkCompare(GlobeLocationLink a, GlobeLocationLink b)
	{
		return string.Compare(a.name,b.name);
	}
	
	private int MeteorCompare(GlobeMeteorLocation a, GlobeMeteorLocation b)
	{
		return string.Compare(a.name, b.name);
	}
	
	private void OnLinkInfectionUpdated(GlobeLocationLinkData data)
	{
		m_links[data.GetID()].UpdateLink();
	}
	
	private void OnLocationInfectionUpdated(GlobeLocationData data)
	{
		// DontRequireReceiver lets locations without this handler ignore the message.
		m_locations[data.GetID()].gameObject.SendMessage("OnInfectionUpdated", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnInfectionMissionUpdated(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnInfectionMissionUpdated", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnLocationDoomsdayProtected(GlobeLocationData data)
	{
		// Both link lists the data exposes are walked, so every link touching the location is
		// told.
		for(int i = 0; i < data.GetNumLinksA(); i++)
		{
			int linkID = data.GetLinkA(i).GetID();
			m_links[linkID].OnDoomsdayProtected();
		}
		
		for(int i = 0; i < data.GetNumLinksB(); i++)
		{
			int linkID = data.GetLinkB(i).GetID();
			m_links[linkID].OnDoomsdayProtected();
		}		
	}
	
	/// <summary>
	/// Refreshes every link on either list of the location, as after a sign-up changes it.
	/// </summary>
	public void UpdateAllSurroundingLinks(GlobeLocationData data)
	{
		for(int i = 0; i < data.GetNumLinksA(); i++)
		{
			int linkID = data.GetLinkA(i).GetID();
			m_links[linkID].UpdateLink();
		}
		
		for(int i = 0; i < data.GetNumLinksB(); i++)
		{
			int linkID = data.GetLinkB(i).GetID();
			m_links[linkID].UpdateLink();
		}
	}
	
	private void OnLocationSignedUp(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnLocationSignedUp", SendMessageOptions.DontRequireReceiver);
		
		UpdateAllSurroundingLinks(data);
	}
	
	private void OnLocationPaydayReady(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnLocationPaydayReady", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnProfileUpdated()
	{
		for(int i = 0; i < m_locations.Length; i++)
		{
			// No SendMessageOptions is passed, so Unity logs an error for any location without an
			// OnProfileUpdated receiver.
			m_locations[i].gameObject.SendMessage("OnProfileUpdated");
		}
		
		for(int i = 0; i < m_links.Length; i++)
		{
			m_links[i].UpdateLink();
		}
	}
	
	private void OnMissionCreated(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionCreated", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnMissionCancelled(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionCancelled", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnMissionFinished(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnMeteorDestroyed(GlobeMeteorLocationData data)
	{
		// Every meteor receives each destruction, not only the one destroyed; each decides its own
		// effect.
		foreach(GlobeMeteorLocation location in m_meteors)
		{
			location.OnMeteorDestroyed(data);
		}
	}
	
	private void OnOutbreakPressure(GlobeLocationData data)
	{
		// A single shared effect is moved to the pressured location, so a second outbreak takes it
		// from the first.
		Transform parent = m_locations[data.GetID()].transform;
		m_infectionBoostEffect.Init(parent);
	}
}
