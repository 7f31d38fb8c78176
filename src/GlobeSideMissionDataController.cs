/*
 * Tracks every side-mission spec under this object and places missions on free side-mission globe
 * locations. Awake sorts the child specs by name and splits them into research, credit and unlock
 * pools. CreateResourceMission and CreateUnlockMission call FindLocation, which picks a location
 * near zompod-linked sites or destroyed meteors. They then start the spec and record it as active.
 * Signal handlers retire missions when their location is cancelled or finished, and OnSerialise
 * saves or restores the two pool cursors and the active list as spec indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MissionRewards;

public class GlobeSideMissionDataController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and stays null until then. If several controllers awake, the last one wins.
    /// </summary>
    private static GlobeSideMissionDataController g_instance = null;

	/// <summary>
	/// Every child spec, sorted by name. The array position is the spec index that saves and a
	/// location's side mission ID both resolve through.
	/// </summary>
	private GlobeSideMissionData[] m_missionSpecs;

    private List<GlobeSideMissionData> m_researchMissionSpecs = new List<GlobeSideMissionData>(32);
    /// <summary>
    /// Round-robin cursor into m_researchMissionSpecs. GetNextMission wraps it back to zero once it
    /// reaches the list count.
    /// </summary>
    private int m_nextResearchMissionIndex;

    private List<GlobeSideMissionData> m_creditMissionSpecs = new List<GlobeSideMissionData>(32);
    private int m_nextCreditsMissionIndex;

    /// <summary>
    /// After Awake this holds every unlock spec. UpdateUnlockList later narrows it to specs whose
    /// equipment is not owned and that are not active.
    /// </summary>
    private List<GlobeSideMissionData> m_unlockMissionSpecs = new List<GlobeSideMissionData>(32);
	private List<GlobeSideMissionData> m_activeMissions = new List<GlobeSideMissionData>(32);

    /// <summary>
    /// Shared static scratch lists reused by FindLocation and TryLocations on each call, so they
    /// must not be relied on between calls.
    /// </summary>
    static private List<GlobeLocationData> g_locationsScratch = new List<GlobeLocationData>(128);
    static private List<Vector3> g_activeCoordsScratch = new List<Vector3>(128);

    /// <summary>
    /// Maps the campaign time proportion to the largest angle, in degrees, a new mission may lie
    /// from a reference point.
    /// </summary>
    public FloatCurveProgression m_progToMaxMissionAngle = new FloatCurveProgression(15, 180, 0, 1);

    public static GlobeSideMissionDataController Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;

        m_missionSpecs = gameObject.GetComponentsInChildren<GlobeSideMissionData>();
        // Sorting by name makes the indices independent of hierarchy order, which keeps saved spec
        // indices valid across loads.
        Array.Sort(m_missionSpecs, new Comparison<GlobeSideMissionData>(GameObjectUtils.SortByName<GlobeSideMissionData>));

        for (int i = 0; i < m_missionSpecs.Length; i++)
        {
            m_missionSpecs[i].Init(i);

            // The unlock test comes first, so an unlock spec never enters the credit or research
            // pools, whatever its primary reward.
            if (m_missionSpecs[i].IsUnlockMission())
            {
                m_unlockMissionSpecs.Add(m_missionSpecs[i]);
            }
            else if (m_missionSpecs[i].m_primaryReward == GlobeSideMissionData.ePrimaryRewardType.CREDITS)
            {
                m_creditMissionSpecs.Add(m_missionSpecs[i]);
            }
            else
            {
                m_researchMissionSpecs.Add(m_missionSpecs[i]);
            }
        }
    }

	private void Start()
	{
		// Slots are bound by method name, so these strings must match the private handlers below.
		SigslotController.RegisterSlot( this, "OnMissionCancelled");
		SigslotController.RegisterSlot( this, "OnMissionFinished");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnMissionCancelled");
		SigslotController.UnRegisterSlot( this, "OnMissionFinished");
	}

    public int GetNumUnlocksAvaiable()
    {
        return m_unlockMissionSpecs.Count;
    }

    public int GetTotalNumMissions()
    {
        return m_missionSpecs.Length;
    }

	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}

    public List<GlobeSideMissionData> GetActiveMissions()
    {
        // Returns the live list, so callers that change it change the controller's state.
        return m_activeMissions;
    }

    public int GetNumActiveUnlockMissions()
    {
        int numActiveUnlocks = 0;
        foreach (var activeMission in m_activeMissions)
        {
            if (activeMission.IsUnlockMission())
            {
                numActiveUnlocks++;
            }
        }

        return numActiveUnlocks;
    }

	public GlobeSideMissionData GetActiveMission( int i)
	{
		return m_activeMissions[i];
	}

	/// <summary>
	/// Leaves m_unlockMissionSpecs as it is. StartCampaign rebuilds it afterwards.
	/// </summary>
	public void ResetCampaign()
	{
		for ( int i = 0; i < m_missionSpecs.Length; i++)
		{
			GlobeSideMissionData mission = m_missionSpecs[ i];
			mission.ResetCampaign();
		}

        m_nextResearchMissionIndex = 0;
        m_nextCreditsMissionIndex = 0;
		m_activeMissions.Clear();
	}

    public void StartCampaign()
    {
        UpdateUnlockList();
    }

    private void OnProfileUpdated()
    {
        UpdateUnlockList();
    }

	private void OnSerialise( HashTableSerialiser profile)
	{
        // The cursors are saved so the round-robin resumes at the same place after loading.
        profile.Serialise("m_nextResearchMissionIndex", ref m_nextResearchMissionIndex);
        profile.Serialise("m_nextCreditsMissionIndex", ref m_nextCreditsMissionIndex);

        if ( profile.IsWriting() )
        {
            int numActiveMissions = m_activeMissions.Count;
            // Write layout is numActive, then one pushed activeMission<i> scope per entry holding
            // Index plus the mission's own data. The read branch expects exactly this layout.
            profile.Serialise("numActive", ref numActiveMissions);

            for (int i = 0; i < numActiveMissions; i++)
            {
                profile.Push("activeMission" + i);

                GlobeSideMissionData activeMission = m_activeMissions[i];
                if (activeMission != null)
                {
                    int missionSpecIndex = activeMission.GetSpecIndex();
                    profile.Serialise("Index", ref missionSpecIndex);
                }
                activeMission.Serialise(profile);
                profile.Pop();
            }
        }
        else
        {
            // On load, each currently active mission is finished before the list is cleared, so no
            // spec keeps stale active state from before the load.
            foreach (var mission in m_activeMissions)
            {
                if (mission != null)
                {
                    mission.MissionFinished();
                }
            }
            
            m_activeMissions.Clear();

            int numActiveMissions = 0;
            profile.Serialise("numActive", ref numActiveMissions);

            for (int i = 0; i < numActiveMissions; i++)
            {
                profile.Push("activeMission" + i);

                int missionSpecIndex = -1;
                profile.Serialise("Index", ref missionSpecIndex);
                // The saved spec index maps back through the name-sorted array. A missing Index
                // key leaves -1, which throws here.
                GlobeSideMissionData mission = m_missionSpecs[missionSpecIndex];
                mission.Serialise(profile);
                m_activeMissions.Add(mission);

                profile.Pop();
            }

            // Rebuilt after loading so unlock specs that came back as active are left out of the
            // available pool.
            UpdateUnlockList();
        }
	}

    private void UpdateUnlockList()
    {
        m_unlockMissionSpecs.Clear();
        var equipDB = EquipmentDatabase.Instance();
        for (int i = 0; i < m_missionSpecs.Length; i++)
        {
            if (m_missionSpecs[i].IsUnlockMission() && !equipDB.IsOwned(m_missionSpecs[i].m_rewards.m_equipmentUnlock))
            {
                if (!m_missionSpecs[i].IsMissionActive())
                {
                    m_unlockMissionSpecs.Add(m_missionSpecs[i]);
                }
            }
        }
    }

	private void OnMissionCancelled( GlobeLocationData location)
	{
        if (location.IsSideMissionActive())
        {
            // The location's side mission ID is a spec index into m_missionSpecs.
            var mission = m_missionSpecs[location.GetSideMissionID()];
            mission.MissionFinished();
            m_activeMissions.Remove(mission);
        }
        else
        {
            // The location no longer reports an active side mission, but a mission may still point
            // at it. Only the first matching entry is finished and removed.
            GlobeSideMissionData invalidMission = null;
            foreach (var activeMission in m_activeMissions)
            {
                if (location == GlobeDataController.Instance().GetLocationData(activeMission.GetLocationID()))
                {
                    Debug.LogWarning("Found invalid mission at: " + activeMission.GetLocationID(), activeMission);
                    invalidMission = activeMission;
                    break;
                }
            }

            if (invalidMission != null)
            {
                invalidMission.MissionFinished();
                m_activeMissions.Remove(invalidMission);
            }
        }
	}

	private void OnMissionFinished( GlobeLocationData location)
	{
        if (location.IsSideMissionActive())
        {
            var mission = m_missionSpecs[location.GetSideMissionID()];
            mission.MissionFinished();
            m_activeMissions.Remove(mission);
        }
    }

    public GlobeSideMissionData GetMissionSpec(int specIndex)
    {
        return m_missionSpecs[specIndex];
    }

	private void OnApplyTimeLapse( float dt)
	{
        // Walking backwards stays valid if an entry at the current index is removed during
        // ApplyTimeLapse.
        for (int i = m_activeMissions.Count - 1; i >= 0; i--)
        {
            m_activeMissions[i].ApplyTimeLapse(dt);
        }
    }

    public bool CreateResourceMission(int credits, int researchPoints, List<InventoryUnlock> inventoryUnlocks)
    {
        var newLocation = FindLocation();
		if (newLocation == null)
		{
            return false;
		}

        GlobeSideMissionData mission = null;
        // Ties go to research. For example, 100 credits and 40 research points use the credit
        // pool, while 50 and 50 use the research pool.
        if (credits > researchPoints)
        {
            mission = GetNextMission(ref m_nextCreditsMissionIndex, m_creditMissionSpecs);
        }
        else
        {
            mission = GetNextMission(ref m_nextResearchMissionIndex, m_researchMissionSpecs);
        }

        if (mission != null)
        {
            // The location is marked first, then the spec is started with its location ID and
            // rewards and recorded as active, and only then is OnMissionCreated sent.
            newLocation.CreateSideMission(mission.GetSpecIndex());
            mission.MissionStarted(newLocation.GetID(), credits, researchPoints, inventoryUnlocks);
            m_activeMissions.Add(mission);
			SigslotController.SendSignal( "OnMissionCreated", newLocation);
            return true;
        }
        else
        {
            Debug.LogWarning("Failed to create side mission at " + newLocation.name);
            return false;
        }
    }

    /// <summary>
    /// Wraps before reading. With 3 specs and nextIndex 3, it reads entry 0 and leaves nextIndex at
    /// 1. An active entry returns null without advancing, so the next call retries that same entry.
    /// An empty list throws.
    /// </summary>
    private GlobeSideMissionData GetNextMission(ref int nextIndex, List<GlobeSideMissionData> missions)
    {
        if (nextIndex >= missions.Count)
        {
            nextIndex = 0;
        }

        var mission = missions[nextIndex];
        if (mission.IsMissionActive())
        {
            Debug.LogError("Mission already used?", mission.gameObject);
            return null;
        }
        else
        {
            nextIndex++;
        }
        return mission;
    }

    public bool IsUnlockMissionAvailable()
    {
        // Only the first unlock spec is checked, whereas GetNextAvailableUnlockMission scans them
        // all. A spec with no GlobeSideMissionUnlockData counts as available.
        if (m_unlockMissionSpecs.Count == 0)
        {
            return false;
        }

        var firstMission = m_unlockMissionSpecs[0];
        var missionUnlock = firstMission.GetComponent<GlobeSideMissionUnlockData>();

        if (missionUnlock == null)
        {
            return true;
        }

        return missionUnlock.IsAvailable();
    }

    public GlobeSideMissionData GetNextAvailableUnlockMission()
    {
        if (m_unlockMissionSpecs.Count == 0)
        {
            return null;
        }

        foreach (var mission in m_unlockMissionSpecs)
        {
            var missionUnlock = mission.GetComponent<GlobeSideMissionUnlockData>();
            if (missionUnlock == null || missionUnlock.IsAvailable())
            {
                return mission;
            }
        }

        return null;
    }

    public bool CreateUnlockMission(GlobeSideMissionData mission)
    {
        // The location is found before the empty-pool check. On either failure the mission stays
        // in the unlock pool.
        var newLocation = FindLocation();
        if (newLocation == null)
        {
            Debug.LogWarning("Failed to find location for unlock mission");
            return false;
        }

        if (m_unlockMissionSpecs.Count == 0)
        {
            return false;
        }

        m_unlockMissionSpecs.Remove(mission);
        newLocation.CreateSideMission(mission.GetSpecIndex());
        // Unlock missions carry no credits, research points or inventory unlocks.
        mission.MissionStarted(newLocation.GetID(), 0, 0, null);
        m_activeMissions.Add(mission);
        SigslotController.SendSignal("OnMissionCreated", newLocation);
        return true;
    }

    /// <summary>
    /// Candidates are side-mission locations with no active mission. In the first pass, reference
    /// points are the positions of non-side-mission locations linked to a zompod, plus the most
    /// recently destroyed meteor only.
    /// </summary>
    private GlobeLocationData FindLocation()
    {
        var locations = GlobeDataController.Instance().GetLocations();
        g_locationsScratch.Clear();
        g_activeCoordsScratch.Clear();

        foreach (var location in locations)
        {
            if (location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION)
            {

                if (!location.IsSideMissionActive())
                {
                    g_locationsScratch.Add(location);
                }
            }
            else if (location.IsLinkedToZomPod())
            {
                g_activeCoordsScratch.Add(location.transform.position);
            }
        }

        var destroyedMeteors = OutbreakDataController.Instance().GetDestroyedMeteors();
        if (destroyedMeteors.Count > 0)
        {
            g_activeCoordsScratch.Add(destroyedMeteors[destroyedMeteors.Count - 1].transform.position);
        }

        if (g_activeCoordsScratch.Count > 0)
        {
            GlobeLocationData newLocation = TryLocations(ref g_locationsScratch, ref g_activeCoordsScratch);
            if (newLocation != null)
            {
                return newLocation;
            }
        }

        // TryLocations consumes g_locationsScratch as it tries entries, so the candidates must be
        // gathered again for the fallback.
        g_locationsScratch.Clear();
        g_activeCoordsScratch.Clear();
        foreach (var location in locations)
        {
            if (location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION)
            {
                if (!location.IsSideMissionActive())
                {
                    g_locationsScratch.Add(location);
                }
            }
        }

        if (g_activeCoordsScratch.Count == 0)
        {
            // The fallback uses every destroyed meteor as a reference and drops the zompod links.
            // With no destroyed meteors, no location is returned.
            foreach (var destroyedMeteor in OutbreakDataController.Instance().GetDestroyedMeteors())
            {
                g_activeCoordsScratch.Add(destroyedMeteor.transform.position);
            }
        }

        if (g_activeCoordsScratch.Count > 0)
        {
            return TryLocations(ref g_locationsScratch, ref g_activeCoordsScratch);
        }
        else
        {
            Debug.LogWarning("Failed to find side mission location");
            return null;
        }
    }

    /// <summary>
    /// Draws candidates at random without replacement and returns the first whose angle to any
    /// reference is within the time-based limit. It returns null once all candidates are used up.
    /// </summary>
    private GlobeLocationData TryLocations(ref List<GlobeLocationData> potentialLocations, ref List<Vector3> activeCoords)
    {
        float angle = m_progToMaxMissionAngle.Evaluate(TimeData.Instance().GetMaxTimeProportion());

        while (g_locationsScratch.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, g_locationsScratch.Count);
            var location = g_locationsScratch[index];
            g_locationsScratch.RemoveAt(index);

            var originalPos = location.transform.position;
            foreach (var coord in g_activeCoordsScratch)
            {
                // Vector3.Angle compares the two positions as directions from the world origin, in
                // degrees.
                float dAngle = Vector3.Angle(coord, originalPos);
                if (dAngle <= angle)
                {
                    return location;
                }
            }
        }
        return null;
    }
}
