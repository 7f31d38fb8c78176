/*
 * Tracks the outbreak state of the globe: locations waiting for or undergoing an outbreak, zompod
 * locations, cities, and destroyed meteors in the order they were destroyed. Start initialises the
 * parameter sets and publishes them as statics on GlobeLocationData, and OnProfileUpdated rebuilds
 * every list from the globe's locations. Whenever the infection picture changes,
 * InfectionStateChanged walks outward from each zompod through fully infected links, stamping each
 * reached node with its hop distance and passing the zompod counts that set its feeding rate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OutbreakDataController : MonoBehaviour
{
	public PopulationParams	 m_populationParams			= new PopulationParams();
	public ZompodParams		 m_zompodParams				= new ZompodParams();
	public InfectionParams	 m_infectionParams			= new InfectionParams();

	private GlobeDataController m_globeData				= null;
	private List<GlobeMeteorLocationData> m_destroyedMeteors = new  List<GlobeMeteorLocationData>(16);
	private List<GlobeLocationData> m_zompods			= new List<GlobeLocationData>(32);
	private List<GlobeLocationData> m_potentialOutbreaks = new List<GlobeLocationData>(32);
	private List<GlobeLocationData> m_outbreakingLocations = new List<GlobeLocationData>(8);
	private List<GlobeLocationData> m_cityLocations = new List<GlobeLocationData>(128);

	/// <summary>
	/// Work list for the breadth-first walk; it is cleared and refilled for each zompod, so its
	/// contents only mean something during InfectionStateChanged.
	/// </summary>
	private List<GlobeLocationData> m_locationsScratch  = new List<GlobeLocationData>(256);

	static private OutbreakDataController g_instance = null;
	
	static public OutbreakDataController Instance()
	{
		return(g_instance);
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	void Start()
	{		
		// Params are initialised before being shared, since locations read the derived rates
		// through these statics.
		SetupParams();
		
		GlobeLocationData.g_infectionParams = m_infectionParams;
		GlobeLocationData.g_populationParams = m_populationParams;
		GlobeLocationData.g_zompodParams = m_zompodParams;
		
		// The globe data is only fetched here, so methods that read m_globeData throw if called
		// before Start.
		m_globeData = gameObject.GetComponent<GlobeDataController>();
	}

	private void SetupParams()
	{
		m_populationParams.Init();
		m_infectionParams.Init();
		m_zompodParams.Init();
	}

	void OnSerialise(HashTableSerialiser profile)
	{
	}
	
	void OnProfileUpdated()
	{
		m_outbreakingLocations.Clear();
		m_potentialOutbreaks.Clear();
		m_zompods.Clear();
		m_cityLocations.Clear();

		foreach(GlobeLocationData location in m_globeData.GetLocations())
		{
			// The else-if puts a location in at most one of the two outbreak lists; zompod and
			// city membership are checked independently.
			if(location.IsOutbreakWaiting())
			{
				m_potentialOutbreaks.Add(location);
			}
			else if(location.IsOutbreakInProgress())
			{
				m_outbreakingLocations.Add(location);
			}

			if(location.IsZompod())
			{
				m_zompods.Add(location);
			}

			if(location.GetLocationType() == GlobeLocationData.eLocationType.CITY)
			{
				m_cityLocations.Add(location);
			}
		}

		m_destroyedMeteors.Clear();
		foreach(GlobeMeteorLocationData meteor in m_globeData.GetMeteors())
		{
			if (meteor.IsDestroyed())
			{
				m_destroyedMeteors.Add(meteor);
			}
		}
		// Sorting by destroyed order restores the sequence in which meteors became epicentres, so
		// index 0 is the first and the last entry the latest.
		m_destroyedMeteors.Sort((GlobeMeteorLocationData a, GlobeMeteorLocationData b) => {
			if(a.GetDestoyedOrder() < b.GetDestoyedOrder())
			{
				return(-1);
			}
			else if(b.GetDestoyedOrder() < a.GetDestoyedOrder())
			{
				return(1);
			}
			return(0);
		});
		
		InfectionStateChanged();
	}

	public void ResetCampaign()
	{
		m_potentialOutbreaks.Clear();
		m_outbreakingLocations.Clear();
		m_zompods.Clear();
		m_destroyedMeteors.Clear();
	}

	public bool IsOutbreakInProgress()
	{
		return(m_outbreakingLocations.Count > 0);
	}

	public int GetNumOutbreakingLocations()
	{
		return(m_outbreakingLocations.Count);
	}

	public GlobeLocationData GetOutbreakingLocation(int i)
	{
		return(m_outbreakingLocations[i]);
	}

	public List<GlobeMeteorLocationData> GetDestroyedMeteors()
	{
		return(m_destroyedMeteors);
	}

	public int GetNumDestroyedMeteors()
	{
		return(m_destroyedMeteors.Count);
	}

	public int GetMeteorsRemaining()
	{
		return(m_globeData.GetTotalNumMeteors() - m_destroyedMeteors.Count);
	}

	public float GetMeteorProgression()
	{
		int totalNumMeteors = m_globeData.GetTotalNumMeteors();
		// A total of 0 or 1 would make the divisor below zero or zero.
		if (totalNumMeteors <= 1)
			return(0.0f);

		// The first destroyed meteor counts as the starting point: with 5 meteors and 3 destroyed
		// this is (3-1)/(5-1) = 0.5, and with none destroyed the negative result clamps to 0.
		return(Mathf.Clamp01(((float)m_destroyedMeteors.Count-1)/((float)(totalNumMeteors-1))));
	}

	public GlobeMeteorLocationData GetEpicentreMeteor(int i)
	{
		return(m_destroyedMeteors[i]);
	}

	public GlobeMeteorLocationData GetLastEpicentreMeteor()
	{
		// Throws when no meteor has been destroyed yet.
		return(m_destroyedMeteors[m_destroyedMeteors.Count-1]);
	}

	public void DestroyMeteor(GlobeMeteorLocationData meteor)
	{
		m_destroyedMeteors.Add(meteor);
		// The meteor's destroyed order is its index in this list, which the sort in
		// OnProfileUpdated relies on.
		meteor.DestroyMeteor(m_destroyedMeteors.Count-1);
	}

	public bool IsEpicentre(GlobeMeteorLocationData meteor)
	{
		return(m_destroyedMeteors.Contains(meteor));
	}

	public int GetNumPotentialOutbreakLocations()
	{
		return(m_potentialOutbreaks.Count);
	}

	public GlobeLocationData GetPotentialOutbreakLocation(int i)
	{
		return(m_potentialOutbreaks[i]);
	}

	public List<GlobeLocationData> GetPotentialOutbreakLocations()
	{
		return(m_potentialOutbreaks);
	}

	public void AddPotentialOutbreakLocation(GlobeLocationData location)
	{
		m_potentialOutbreaks.Add(location);
	}

	public void AddOutbreakingLocation(GlobeLocationData location)
	{
		// Duplicates are skipped, but the location is still removed from the potential list and
		// the zompod distances recomputed.
		if (!m_outbreakingLocations.Contains(location))
		{
			m_outbreakingLocations.Add(location);
		}
		m_potentialOutbreaks.Remove(location);

		InfectionStateChanged();
	}

	public void RemoveOutbreakingLocation(GlobeLocationData location)
	{
		m_outbreakingLocations.Remove(location);
	}

	public void PotentialOutbreakLocationInfected(GlobeLocationData location)
	{
		// Starts the outbreak on the location itself; unlike AddOutbreakingLocation, this method
		// neither adds it to the outbreaking list nor calls InfectionStateChanged.
		location.StartOutbreak();
		m_potentialOutbreaks.Remove(location);
	}


	public void AddZompodLocation(GlobeLocationData location)
	{
		if (!m_zompods.Contains(location))
		{
			m_zompods.Add(location);
		}

		InfectionStateChanged();
	}

	public void RemoveZompodLocation(GlobeLocationData location)
	{
		m_zompods.Remove(location);
		InfectionStateChanged();
	}

	public int GetNumZomPods()
	{
		return(m_zompods.Count);
	}

	public List<GlobeLocationData> GetZompodLocations()
	{
		return(m_zompods);
	}

	public int GetNumZompodsWithInfectedLinks()
	{
		int numZompods = 0;
		foreach (GlobeLocationData zompod in m_zompods)
		{
			if (zompod.GetNumFullyInfectedLinks() > 0)
			{
				numZompods++;
			}
		}

		return(numZompods);
	}

	public int GetNumUnlinkedInfections()
	{
		int numInfections = 0;
		List<GlobeLocationData> locations = m_globeData.GetLocations();
		foreach (GlobeLocationData location in locations)
		{
			// Scans every globe location rather than the cached city list.
			if (location.GetLocationType() == GlobeLocationData.eLocationType.CITY && location.IsInfected() && !location.IsLinkedToZomPod())
			{
				numInfections++;
			}
		}

		return(numInfections);
	}

	public void OnLocationInfected()
	{
		InfectionStateChanged();
	}

	void OnApplyTimeLapse(float dt)
	{
		if (m_cityLocations.Count > 0)
		{
			float gameTimePassed = TimeData.Instance().GetTimePassed();

			// Every city is updated once per pass: the index is reset to 0 and advanced before
			// each use, so with 3 cities the order is 1, 2, 0.
			int numToUpdate = 20;
			numToUpdate = m_cityLocations.Count;
			m_updateIndex = 0;

			for (int i=0; i < numToUpdate; ++i)
			{
				m_updateIndex++;
				if (m_updateIndex >= m_cityLocations.Count)
				{
					m_updateIndex = 0;
				}

				GlobeLocationData location = m_cityLocations[m_updateIndex];
			
				location.ApplyTimeLapse(dt, gameTimePassed);
			}
		}
	}

	void OnApplyFixedTimeLapse(float dt)
	{
		List<GlobeLocationData> locations = m_globeData.GetLocations();
		for (int i=0; i < locations.Count; i++)
		{
			GlobeLocationData location = locations[i];
			location.ApplyFixedTimeLapse(dt);
		}
	}

	/// <summary>
	/// Cursor into m_cityLocations for OnApplyTimeLapse, reset at the start of each pass.
	/// </summary>
	private int m_updateIndex;

	/// <summary>
	/// Clears every location's zompod distance, then rebuilds distances from scratch for each
	/// zompod in turn.
	/// </summary>
	public void InfectionStateChanged()
	{
		//Clear all distances to the zomPods
		m_locationsScratch.Clear();

		List<GlobeLocationData> locations = m_globeData.GetLocations();
		for (int i=0; i < locations.Count; i++)
		{
			GlobeLocationData location = locations[i];
			location.ClearZomPodDistance();
		}

		//Set and calculate the distance for nodes connected to each zompod
		foreach (GlobeLocationData zompod in m_zompods)
		{
			m_locationsScratch.Clear();
			m_locationsScratch.Add(zompod);

			// Index 0 holds only the zompod, so it gets distance 0 and its fully infected
			// neighbours distance 1.
			RecurseSetAttachedToZomPod(0, 0);

			int numToFeedOn = 0;
			//count the number of nodes to determine how slow the zompod should feed
			for (int i=0; i < m_locationsScratch.Count; ++i)
			{
				// Nodes with effectively zero population are excluded; the zompod itself counts if
				// it still has population.
				if (m_locationsScratch[i].GetCurrentPopulation() > float.Epsilon)
				{
					numToFeedOn++;
				}
			}

			// The first argument excludes the zompod itself: a zompod linked to two cities, one of
			// which links to a third, gives 3 reached nodes.
			zompod.SetZompodFeedingStats(m_locationsScratch.Count-1, numToFeedOn);
		}
	}

	/// <summary>
	/// Handles one breadth-first layer: entries from startIndex to the end of the list all sit at
	/// nodeDistance, and their fully infected linked cities are appended as the next layer.
	/// </summary>
	void RecurseSetAttachedToZomPod(int startIndex, int nodeDistance)
	{
		for (int i=startIndex; i < m_locationsScratch.Count; i++)
		{
			GlobeLocationData location = m_locationsScratch[i];

			location.SetZomPodDistance(nodeDistance);
		}


		// endIndex is captured before appending so this loop expands only the current layer, not
		// the nodes it adds.
		int endIndex = m_locationsScratch.Count;
		for (int i=startIndex; i < endIndex; i++)
		{
			GlobeLocationData location = m_locationsScratch[i];

			location.AddFullyInfectedLinkedCitiesToList(ref m_locationsScratch);
		}

		//recurse
		if (startIndex != endIndex)
		{
			// Recursion stops once a layer is empty, meaning the previous expansion appended
			// nothing.
			RecurseSetAttachedToZomPod(endIndex, nodeDistance+1);
		}
	}
};
