/*
 * Keeps the tower sites on the globe and the towers built on them. It caches tower-type locations,
 * builds and removes towers, saves and restores them by equipment ID and location, and after a
 * profile load pairs each helicopter with an outpost tower at its outpost location. It also relays
 * fixed time-lapse ticks to registered callbacks, damages one random protecting tower when a link
 * becomes fully infected, and hands out squad names from a fixed rotating list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TowerLocationDataController : MonoBehaviour
{
	public delegate void ApplyFixedTimeLapseUpdateDelegate(float dt);

	private GlobeDataController m_globeData = null;
	private List<string>                  m_squadNames    = new List<string>(64);
    private List<GlobeTowerLocationData>  m_towerLocations = new List<GlobeTowerLocationData>(256);
    private List<GlobeTowerData>          m_activeTowers   = new List<GlobeTowerData>(256);
	private List<ApplyFixedTimeLapseUpdateDelegate> m_fixedUpdateDelegates = new List<ApplyFixedTimeLapseUpdateDelegate>(128);
	private List<GlobeTowerHealthData>	m_potentialHitTower = new List<GlobeTowerHealthData>(16);

    static private TowerLocationDataController g_instance = null;

    static public TowerLocationDataController Instance()
    {
        return(g_instance);
    }

    void Awake()
    {
        g_instance = this;
		// Globe data is fetched in Awake, so it is already set before this component's Start runs.
		m_globeData = gameObject.GetComponent<GlobeDataController>();
	}

	void Start()
	{
		// Subscribes to OnLinkFullyInfected until OnDestroy unsubscribes.
		SigslotController.RegisterSlot(this, "OnLinkFullyInfected");
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnLinkFullyInfected");
	}
	
	public void RegisterFixedTimeLapse(ApplyFixedTimeLapseUpdateDelegate callback)
	{
		// A delegate already in the list is ignored, so registering twice does not produce two
		// ticks.
		if(m_fixedUpdateDelegates.Contains(callback))
			return;
		
		m_fixedUpdateDelegates.Add(callback);
	}
	
	public void UnregisterFixedTimeLapse(ApplyFixedTimeLapseUpdateDelegate callback)
	{
		m_fixedUpdateDelegates.Remove(callback);
	}
	
	public void Reset()
	{
		Clear();
	}

	void OnSerialise(HashTableSerialiser profile)
	{
		if (profile.IsWriting())
		{
			int numTowers = m_activeTowers.Count;
			profile.Serialise("m_activeTowers.Count", ref numTowers);
			for (int i=0; i < m_activeTowers.Count; i++)
			{
				// Each tower is written under its own Tower plus index scope: equipment ID and
				// location ID first, then the tower's own state.
				profile.Push("Tower"+i);
				GlobeTowerData tower = m_activeTowers[i];
				// A null entry still gets an empty scope, keeping the saved count and the scope
				// names aligned.
				if (tower != null)
				{
					string equipName = tower.GetEquipmentID();
					profile.Serialise("equipmentID", ref equipName);

					int locationID = tower.GetLocationID();
					profile.Serialise("locationID", ref locationID);

					tower.Serialise(profile);
				}
				profile.Pop();
			}
		}
		else
		{
			// Existing towers are cleared before being rebuilt from the saved list.
			Clear();
			int numTowers = 0;
			profile.Serialise("m_activeTowers.Count", ref numTowers);
			for (int i=0; i < numTowers; i++)
			{
				profile.Push("Tower"+i);
				int locationID = -1;
				profile.Serialise("locationID", ref locationID);

				string equipName = null;
				profile.Serialise("equipmentID", ref equipName);

				Equipment equip = EquipmentDatabase.Instance().FindEquipment(equipName);

				// A tower whose equipment ID is not found is skipped, but its scope is still
				// popped.
				if (equip != null)
				{
					// The tower is built first and then loads its saved state into the new
					// instance.
					GlobeTowerData tower = InstantBuildTower(locationID, equip);
					tower.Serialise(profile);
				}
				profile.Pop();
			}
		}
	}

	void OnProfileUpdated()
	{
		// Reconciles helicopters with outpost towers: a heli keeps its outpost if the outpost's
		// helicopter ID matches, and claims it if that ID is -1. It is removed if another heli
		// owns the outpost or the site holds a non-outpost tower. An empty site gets a new
		// OutpostTower bound to the heli.
		List<HelicopterData> removeHelis = new List<HelicopterData>();
		int numHelis = HelicopterDataController.Instance().GetNumHelicopters();
		for (int i=0; i < numHelis; i++)
		{
			HelicopterData heli = HelicopterDataController.Instance().GetHelicopterByIndex(i);

			int locationID = heli.GetOutpostLocationID();
			GlobeLocationData locationData = m_globeData.GetLocationData(locationID);
			GlobeTowerLocationData towerLocation = locationData.GetComponent<GlobeTowerLocationData>();

			if (towerLocation != null)
			{
				GlobeTowerData towerData = towerLocation.GetTower();
				if (towerData != null)
				{
					GlobeOutPostTowerData outpost = towerData.GetComponent<GlobeOutPostTowerData>();
					if (outpost != null)
					{
						if (outpost.GetHelicopterID() != heli.GetID())
						{
							if (outpost.GetHelicopterID() != -1)
							{
								removeHelis.Add(heli);
							}
							else
							{
								outpost.SetHelicopterID(heli.GetID());
							}
						}
					}
					else
					{
						removeHelis.Add(heli);
					}
				}
				else
				{
					//add the outpost
					Equipment outpostEquip = EquipmentDatabase.Instance().FindEquipment("OutpostTower");
					GlobeTowerData tower = InstantBuildTower(locationID, outpostEquip);
					GlobeOutPostTowerData outpost = tower.GetComponent<GlobeOutPostTowerData>();
					outpost.SetHelicopterID(heli.GetID());
				}
			}
			else
			{
				Debug.LogError("Invalid globe location: "+locationID+" for heli", heli.gameObject);
			}

		}

		// Removals are applied after the loop so the indices given to GetHelicopterByIndex stay
		// valid during iteration.
		for (int i=0; i < removeHelis.Count; i++)
		{
			HelicopterDataController.Instance().RemoveHelicopter(removeHelis[i]);
		}
	}

	private void ClearTowerLocations()
	{
		// Rebuilt from every TOWER-type location each time, so the cache follows the current globe
		// locations.
		m_towerLocations.Clear();

		foreach (GlobeLocationData location in m_globeData.GetLocations())
		{
			if ((location != null) && (location.GetLocationType() == GlobeLocationData.eLocationType.TOWER))
			{
				GlobeTowerLocationData tower = location.gameObject.GetComponent<GlobeTowerLocationData>();
				m_towerLocations.Add(tower);
			}
		}
	}

	public void Clear()
	{
		// The cache is rebuilt before resetting so every current tower site gets reset.
		ClearTowerLocations();
		
		foreach(GlobeTowerLocationData towerLocation in m_towerLocations)
		{
			towerLocation.Reset();
		}

		m_activeTowers.Clear();

		PopulateSquadNames();
	}

	private void PopulateSquadNames()
	{
		m_squadNames.Clear();

		m_squadNames.Add("Alpha Squad");
		m_squadNames.Add("Team Bravo");
		m_squadNames.Add("Delta Squad");
		m_squadNames.Add("Team Echo");
		m_squadNames.Add("Foxtrot");
		m_squadNames.Add("Team Romeo");
		m_squadNames.Add("Sierra Squad");
		m_squadNames.Add("Tango Squad");
		m_squadNames.Add("Team Victor");
		m_squadNames.Add("Golden Talon");
		m_squadNames.Add("Team Spearhead");
		m_squadNames.Add("Rolling Thunder");
		m_squadNames.Add("Tiger Division");
		m_squadNames.Add("Lone Star Squadron");
		m_squadNames.Add("The Iron Ferrets");
		m_squadNames.Add("Team Golden Arrow");
		m_squadNames.Add("Team Tropic Lightning");
		m_squadNames.Add("Team Cyclone");
		m_squadNames.Add("Team Shortround");
		m_squadNames.Add("Team Red Robot");
		m_squadNames.Add("The Slippery Dingoes");
		m_squadNames.Add("Pathfinders");
		m_squadNames.Add("Team Iron Snake");
		m_squadNames.Add("Team GreyFox");
		m_squadNames.Add("Grizzly Squad");
		m_squadNames.Add("The Hellcats");
		m_squadNames.Add("The Screaming Eagles");
		m_squadNames.Add("Banshee Squad");
		m_squadNames.Add("Team Raging Bull");
		m_squadNames.Add("The Wild Stallions");
		m_squadNames.Add("Team Blackhawk");
		m_squadNames.Add("The Lucky 7's");
		m_squadNames.Add("Fury Squadron");
		m_squadNames.Add("The Guardian Angels");
		m_squadNames.Add("Romero Squad");
		m_squadNames.Add("The Evil Dead");
		m_squadNames.Add("The Angry Beavers");
		m_squadNames.Add("Armageddon Squadron");
		m_squadNames.Add("The Musketeers");
	}

	public string CreateSquadName()
	{
		if (m_squadNames.Count == 0)
		{
			PopulateSquadNames();
		}
		
		// Names are taken from the front of the 39-entry list; once all are used the list is
		// refilled, so names repeat in the same order.
		string squadName = m_squadNames[0];
		m_squadNames.RemoveAt(0);
		
		return(squadName);
	}

    public int GetNumActiveTowers()
    {
        return(m_activeTowers.Count);
    }

	/// <summary>
	/// Counts active towers whose equipment ID equals equipID exactly.
	/// </summary>
	public int GetInstancesOfTowerType(string equipID)
	{
		int num = 0;
		foreach (GlobeTowerData tower in m_activeTowers)
		{
			if (tower.GetEquipmentID() == equipID)
			{
				num ++;
			}
		}
		return(num);
    }
    
    public List<GlobeTowerData> GetActiveTowers()
    {
        return(m_activeTowers);
    }

    public GlobeTowerLocationData FindOrCreateGlobeTowerLocationData(int locationID)
    {
		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		GlobeTowerLocationData towerLocation = location.GetComponent<GlobeTowerLocationData>();
		if (towerLocation != null)
		{
			return(towerLocation);
		}
		// Adds the tower-location component when the location lacks one, so later calls return the
		// same component.
		towerLocation = location.gameObject.AddComponent<GlobeTowerLocationData>();

		return(towerLocation);
	}

    public GlobeTowerLocationData GetTowerLocation(int locationID)
    {
		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		// Returns null when the location has no tower-location component.
		return(location.GetComponent<GlobeTowerLocationData>());
	}

	public void StartCampaign()
	{
		ClearTowerLocations();
	}

	private void OnLinkFullyInfected(GlobeLocationLinkData link)
	{
		//okay find any towers that should be protecting the link
		m_potentialHitTower.Clear();
		// Candidates are towers that protect this link, have a health component and are not
		// already damaged.
		foreach (GlobeTowerData tower in m_activeTowers)
		{
			if (tower.IsProtectingLink(link.GetID()))
			{
				GlobeTowerHealthData towerHealth = tower.GetComponent<GlobeTowerHealthData>();
				if (towerHealth != null && !towerHealth.IsDamaged())
				{
					//potential candidate to get hit
					m_potentialHitTower.Add(towerHealth);
				}
			}
		}

		if (m_potentialHitTower.Count > 0)
		{
			// Random.Range with int arguments excludes the maximum, so each candidate is equally
			// likely and exactly one tower is damaged per infected link.
			int hitTower = UnityEngine.Random.Range(0, m_potentialHitTower.Count);

			GlobeTowerHealthData damagedTower = m_potentialHitTower[hitTower];

			damagedTower.Damage();
		}

	}

	private void OnApplyFixedTimeLapse(float dt)
	{
		// The loop runs backward so null callbacks can be removed in place without skipping
		// entries.
		for (int i=m_fixedUpdateDelegates.Count-1; i >= 0; --i)
		{
			ApplyFixedTimeLapseUpdateDelegate callback = m_fixedUpdateDelegates[i];
			if (callback != null)
			{
				callback(dt);
			}else{
				m_fixedUpdateDelegates.RemoveAt(i);
			}
		}
	}

	public int GetTotalResourceValue()
	{
		int totalValue = 0;
		foreach (GlobeTowerData tower in m_activeTowers)
		{
			totalValue += tower.GetSellingPrice();
		}
		
		return(totalValue);
	}
	
	public GlobeTowerData InstantBuildTower(int locationID, Equipment tower)
	{
		GlobeLocationData locationData = m_globeData.GetLocationData(locationID);
		// Uses GetComponent rather than FindOrCreateGlobeTowerLocationData, so the location must
		// already have a tower-location component.
		GlobeTowerLocationData towerLocation = locationData.GetComponent<GlobeTowerLocationData>();

		GlobeTowerData towerData = towerLocation.CreateTower(tower);
		m_activeTowers.Add(towerData);

		return(towerData);
	}
	

	public void RemoveTower(int locationID)
	{
		GlobeTowerLocationData towerLocation = GetTowerLocation(locationID);
		RemoveTower(towerLocation);
	}

	public void RemoveTower(GlobeTowerLocationData towerLocationData)
	{
		// The tower is read from its site before the site drops it, so the matching instance
		// leaves the active list.
		GlobeTowerData towerData = towerLocationData.GetTower();

		m_activeTowers.Remove(towerData);
		towerLocationData.RemoveTower();
	}

	/// <summary>
	/// This and the following Find methods append to the caller's list without clearing it.
	/// </summary>
	public void FindTowersProtectingLocation(GlobeLocationData locToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations)
	{
		foreach ( GlobeTowerLocationData towerLoc in m_towerLocations )
		{
			if (towerLoc.IsProtecting( locToProtect ))
			{
				protectingTowerLocations.Add( towerLoc );
			}
		}
	}

	public void FindTowersProtectingLink(GlobeLocationLinkData linkToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations)
	{
		foreach (GlobeTowerLocationData towerLoc in m_towerLocations)
		{
			if (towerLoc.IsProtecting(linkToProtect))
			{
				protectingTowerLocations.Add(towerLoc);
			}
		}
	}

	public bool IsATowerOnLink(GlobeLocationLinkData linkToProtect)
	{
		foreach (GlobeTowerLocationData towerLoc in m_towerLocations)
		{
			if (towerLoc.IsProtecting(linkToProtect) && towerLoc.HasTowerInstalled())
			{
				return(true);
			}
		}

		return(false);
	}

	/// <summary>
	/// The opposite of IsATowerOnLink: collects protecting sites that are still empty.
	/// </summary>
	public void FindFreeTowersProtectingLink(GlobeLocationLinkData linkToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations)
	{
		foreach (GlobeTowerLocationData towerLoc in m_towerLocations)
		{
			if (towerLoc.IsProtecting( linkToProtect ) && !towerLoc.HasTowerInstalled())
			{
				protectingTowerLocations.Add( towerLoc );
			}
		}
	}

	public GlobeTowerLocationData FindClosestFreeTower(GlobeLocationData locToProtect)
	{
		float closestDist = float.MaxValue;
		GlobeTowerLocationData closestTower = null;

		foreach (GlobeTowerLocationData towerLoc in m_towerLocations)
		{
			if (!towerLoc.HasTowerInstalled())
			{
				// Quaternion.Angle gives the angle in degrees between the two coordinate
				// rotations, so this picks the empty site nearest on the globe; the result is null
				// if no site is empty.
				float dist = Quaternion.Angle(towerLoc.GetCoords(), locToProtect.GetCoords());
				if ( dist < closestDist)
				{
					closestDist = dist;
					closestTower = towerLoc;
				}
			}
		}

		return(closestTower);
	}
}
