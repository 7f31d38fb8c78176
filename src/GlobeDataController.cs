/*
 * Singleton registry of globe locations, the links between them and meteors, with locations and
 * links looked up by their ID as a list index. The find-or-create methods build the world: a
 * location becomes a child GameObject, a link joins two existing locations and registers itself on
 * both, and a meteor is a component added to a location. Update recomputes the cached world
 * population each frame, and ResetCampaign and OnSerialise call it so the total matches the reset
 * or loaded state at once. Helicopter signals registered in Start tell the targeted location when
 * a helicopter returns or is removed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using eLocationType = GlobeLocationData.eLocationType;

public class GlobeDataController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Instance returns null until then.
	/// </summary>
	static GlobeDataController g_instance = null;
	public static GlobeDataController Instance() { return g_instance; }

	private float m_population = 0.0f;
	List<GlobeLocationData> m_locations = new List<GlobeLocationData>(512);
	List<GlobeLocationLinkData> m_links = new List<GlobeLocationLinkData>(256);
	List<GlobeMeteorLocationData> m_meteors = new List<GlobeMeteorLocationData>(16);

	void Awake()
	{
		g_instance = this;
	}

	void Start()
	{
		SigslotController.RegisterSlot(this, "OnHelicopterReturningToBase");
		SigslotController.RegisterSlot(this, "OnHelicopterRemoved");
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnHelicopterReturningToBase");
		SigslotController.UnRegisterSlot(this, "OnHelicopterRemoved");
	}

	/// <summary>
	/// Rebuilt from zero each frame: current population of city locations only, plus the population
	/// travelling between nodes.
	/// </summary>
	void Update()
	{
		m_population = 0.0f;
		for (int i = 0; i < m_locations.Count; ++i)
		{
			if (m_locations[i].GetLocationType() == eLocationType.CITY)
			{
				m_population += m_locations[i].GetCurrentPopulation();
			}
		}

		m_population += PopulationNodeDataController.Instance().GetTravellingPopulation();
	}

	public float GetGlobalPopulation()
	{
		return m_population;
	}

	/// <summary>
	/// Unlike Update, this sums start population over cities only and leaves out travelling
	/// population.
	/// </summary>
	public float GetGlobalStartPopulation()
	{
		float population = 0.0f;
		for (int i = 0; i < m_locations.Count; ++i)
		{
			if (m_locations[i].GetLocationType() == eLocationType.CITY)
			{
				population += m_locations[i].GetStartPopulation();
			}
		}
		return population;
	}

	/// <summary>
	/// A plain sum over cities, not an average; two cities at 0.5 and 0.25 give 0.75.
	/// </summary>
	public float GetGlobalInfection()
	{
		float infection = 0.0f;
		for (int i = 0; i < m_locations.Count; ++i)
		{
			if (m_locations[i].GetLocationType() == eLocationType.CITY)
			{
				infection += m_locations[i].GetInfectionLevel();
			}
		}

		return infection;
	}

	public int GetNumLinkedInfections()
	{
		int count = 0;
		for ( int i = 0; i < m_locations.Count; ++i )
		{
			if ( m_locations[i].GetLocationType() == eLocationType.CITY && m_locations[i].IsLinkedToZomPod() )
			{
				count++;
			}
		}
		return count;
	}

	public void ResetCampaign()
	{
		Debug.Log("Resetting GlobeLocationData");
		for( int i = 0; i < m_locations.Count; ++i )
		{
			m_locations[i].Reset();
		}

		for( int i = 0; i < m_links.Count; ++i )
		{
			m_links[i].Reset();
		}

		for( int i = 0; i < m_meteors.Count; ++i )
		{
			m_meteors[i].Reset();
		}

		// Refreshes the cached population so GetGlobalPopulation reflects the reset state before
		// the next frame.
		Update();
	}

	void OnSerialise(HashTableSerialiser profile)
	{
		// Links, locations and meteors each go under their own pushed key, and each element
		// serialises itself in list order.
		profile.Push("links");
		for (int i = 0; i < m_links.Count; ++i)
		{
			m_links[i].Serialise(profile);
		}
		profile.Pop();

		profile.Push("locations");
		for (int i = 0; i < m_locations.Count; ++i)
		{
			m_locations[i].Serialise(profile);
		}
		profile.Pop();

		profile.Push("meteors");
		for (int i = 0; i < m_meteors.Count; ++i)
		{
			m_meteors[i].Serialise(profile);
		}
		profile.Pop();

		// Recomputes the cached population from the freshly loaded location data.
		Update();
	}

	// Saving lists where U can have dupes, ie. not using a protobuf dict
	public void SerialiseLocationList(HashTableSerialiser profile, string listName, ref List<GlobeLocationData> locationList)
	{
		profile.Push(listName);

		// Entries are keyed by their index as a string, so the same location may appear at several
		// indices.
		if (profile.IsWriting())
		{
			int capacity = locationList.Capacity;
			int size = locationList.Count;

			profile.Serialise("Capacity", ref capacity);
			profile.Serialise("Count", ref size);

			for (int i = 0; i < locationList.Count; ++i)
			{
				int id = locationList[i].GetID();
				profile.Serialise(i.ToString(), ref id);
			}
		}
		else
		{
			// Defaults used when reading; the caller's list is replaced with a new one, which is
			// why it is passed by ref.
			int capacity = 8;
			int size = 0;

			profile.Serialise("Capacity", ref capacity);
			profile.Serialise("Count", ref size);

			locationList = new List<GlobeLocationData>(capacity);
			for (int i = 0; i < size; ++i)
			{
				int id = -1;
				profile.Serialise(i.ToString(), ref id);
				// A stored ID of -1 reads back as a null entry, since GetLocationData returns null
				// for negative IDs.
				locationList.Add(GetLocationData(id));
			}
		}

		profile.Pop();
	}



	/// <summary>
	/// The ID doubles as the list index: an ID below the count returns the existing entry, and any
	/// other ID is appended at index Count, so IDs must arrive in order 0, 1, 2, ... for later
	/// lookups to find the right location.
	/// </summary>
	public GlobeLocationData FindOrCreateGlobeLocationData(int id, string locationName, eLocale locale, Quaternion coords, Vector3 position)
	{
		if (id < m_locations.Count)
		{
			return m_locations[id];
		}

		GameObject locationObj = new GameObject(locationName);
		locationObj.transform.parent = this.transform;
		GlobeLocationData location = locationObj.AddComponent<GlobeLocationData>();
		location.Init(id, locationName, locale, coords, position);
		m_locations.Add(location);

		return location;
	}

	/// <summary>
	/// A negative ID gives null; an ID at or beyond the count throws from the list indexer.
	/// </summary>
	public GlobeLocationData GetLocationData(int id)
	{
		if (id < 0)
		{
			return null;
		}
		return m_locations[id];
	}

	/// <summary>
	/// Returns the live list, so callers that change it change the registry itself.
	/// </summary>
	public List<GlobeLocationData> GetLocations()
	{
		return m_locations;
	}

	/// <summary>
	/// Follows the same sequential-ID rule as locations; both endpoint locations must already
	/// exist, and the link is added to A as its A side and to B as its B side.
	/// </summary>
	public GlobeLocationLinkData FindOrCreateGlobeLocationLinkData(int id, string linkName, int locationIDA, int locationIDB)
	{
		if (id < m_links.Count)
		{
			return m_links[id];
		}

		GlobeLocationLinkData linkData = new GlobeLocationLinkData();
		linkData.Init(linkName, id, m_locations[locationIDA], m_locations[locationIDB]);
		m_locations[locationIDA].AddLinkA(linkData);
		m_locations[locationIDB].AddLinkB(linkData);
		m_links.Add(linkData);

		return linkData;
	}

	/// <summary>
	/// Each location holds at most one meteor, so an existing component is returned; a new one is
	/// initialised with its index in m_meteors.
	/// </summary>
	public GlobeMeteorLocationData FindOrCreateMeteor(int locationID, string meteorName, Quaternion coords, Vector3 position)
	{
		GlobeLocationData locationData = GetLocationData(locationID);
		GlobeMeteorLocationData meteorData = locationData.GetComponent<GlobeMeteorLocationData>();
		if ( meteorData != null )
		{
			return meteorData;
		}

		meteorData = locationData.gameObject.AddComponent<GlobeMeteorLocationData>();
		meteorData.Init(m_meteors.Count);
		m_meteors.Add(meteorData);
		return meteorData;
	}

	public List<GlobeMeteorLocationData> GetMeteors()
	{
		return m_meteors;
	}

	public int GetTotalNumMeteors()
	{
		return m_meteors.Count;
	}

	void OnHelicopterReturningToBase(int helicopterIndex, int locationID)
	{
		// -1 marks a helicopter with no target location.
		if ( locationID != -1 )
		{
			m_locations[locationID].OnHelicopterCancelled(helicopterIndex);
		}
	}

	void OnHelicopterRemoved(HelicopterData helicopter)
	{
		if (helicopter.GetLocationID() != -1)
		{
			m_locations[helicopter.GetLocationID()].OnHelicopterCancelled(helicopter.GetID());
		}
	}

	/// <summary>
	/// FindAll keeps the locations passing the filter, and GetMax then ranks them by the dot
	/// product of each position with cameraDir.
	/// </summary>
	public GlobeLocationData GetClosestLocation(Vector3 cameraDir, System.Predicate<GlobeLocationData> filter)
	{
		List<GlobeLocationData> locations = m_locations.FindAll(filter);

		return locations.GetMax(a => Vector3.Dot(cameraDir, a.transform.position));
	}

}
