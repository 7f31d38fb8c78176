/*
 * Simulates one place on a globe-wide infection network: its infection level, population, zompod
 * and outbreak status, mission timers and helicopter assignment. Each location reaches its
 * neighbours through link objects held in two lists, one for links where it is end A and one for
 * links where it is end B. ApplyTimeLapse runs a city's per-tick steps in a fixed order: killing,
 * spread, zompod or infection level, feeding, population state, evacuation, then protection
 * payday. ApplyFixedTimeLapse advances travelling infection nodes separately. Many steps read
 * neighbour state through the links, so results depend on the order in which locations are
 * updated. State changes raise a dirty flag that ApplyTimeLapse turns into signals for this
 * location and every neighbour, and Serialise saves and restores the changeable fields under the
 * location's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attached to a scene object whose transform position is set by Init and is later passed as the
/// start or end point of evacuation nodes.
/// </summary>
public class GlobeLocationData : MonoBehaviour
{
    /// <summary>
    /// Only CITY locations run the simulation in ApplyTimeLapse and ApplyFixedTimeLapse; every
    /// other type returns at once.
    /// </summary>
    public enum eLocationType
    {
        CITY,
        TOWER,
        SIDE_MISSION,
        METEOR
    }
    /// <summary>
    /// Set each tick by UpdatePopulationState. OK makes UpdatePopulation return early, EVACUATING
    /// and OVERCROWDED send people out on different timers, and TRAPPED lets the countdown run but
    /// sends nothing.
    /// </summary>
    private enum ePopulationState
    {
        OK,
        OVERCROWDED,
        EVACUATING,
        TRAPPED
    }

    /// <summary>
    /// Sentinel zompod distance meaning no zompod path. SetZomPodDistance only accepts smaller
    /// values, so starting here lets any real distance replace it.
    /// </summary>
    private const int NOT_ATTACHED = 10000;
    /// <summary>
    /// Spread level at or below which CleanupInfection treats a link end as cleared.
    /// </summary>
    private const float MIN_LINE_INFECTION = 0.05f;
    
	private string						m_locationName			= string.Empty;
	private Quaternion					m_coords				= Quaternion.identity;
	private eLocale						m_locale				= (eLocale)0;
	private int 						m_id					= -1;
	
    /// <summary>
    /// Links on which this location is end A (index 0), so the neighbour is the link's location B;
    /// m_linksB mirrors this for end B (index 1). Every neighbour loop walks both lists with the
    /// matching accessor.
    /// </summary>
    private List<GlobeLocationLinkData> m_linksA                = new List<GlobeLocationLinkData>(4);
    private List<GlobeLocationLinkData> m_linksB                = new List<GlobeLocationLinkData>(4);
    /// <summary>
    /// Smallest distance offered through SetZomPodDistance since the last ClearZomPodDistance;
    /// NOT_ATTACHED means no zompod link.
    /// </summary>
    private int                         m_zompodDistance        = NOT_ATTACHED;

	/// <summary>
	/// Air-strike health: 1 when fresh, and pinned to -1 once AttackInfectionFromAir destroys it.
	/// Infect, StartOutbreak and regaining a feeding link set it back to 1.
	/// </summary>
	private float                       m_health			= 1f;

    /// <summary>
    /// Above zero means infected; feeding, node and spread updates are skipped at zero.
    /// </summary>
    private float                       m_infectionLevel        = 0f;
    /// <summary>
    /// Countdown to firing the next outbreak node while outbreaking, refilled at random around the
    /// configured interval.
    /// </summary>
    private float                       m_timeForOutbreakRandomNode = 0f;
    private float                       m_lastOutbreakTime      = -1f;
    private bool                        m_isLinkedToFeedingLocation = false;
    private bool                        m_isOutbreaking         = false;
    private bool                        m_isZompod              = false;
    private bool                        m_isPotentialOutbreak   = false;
    /// <summary>
    /// Outbreak bar from 0 to 1. While a zompod is not outbreaking, feeding links fill it; during
    /// an outbreak it falls as queued nodes are fired.
    /// </summary>
    private float                       m_outbreakLevel         = 0f;
    /// <summary>
    /// Set from outside by SetZompodFeedingStats; it controls how fast the outbreak bar fills.
    /// </summary>
    private int                         m_numFeedingLocations   = 0;
    /// <summary>
    /// Total outbreak nodes queued by StartOutbreak, used as the denominator when UpdateZomPod
    /// drains the bar.
    /// </summary>
    private int                         m_nodesThisOutbreak     = 0;


	//Population
    private float                       m_maxPopulation         = 1f;
    private float                       m_startPopulation       = 0.7f;
    private float                       m_currentPopulation     = 0.7f;
    /// <summary>
    /// Countdown to the next evacuation batch, decremented only while the population state is not
    /// OK.
    /// </summary>
    private float                       m_timeToNextEvacuation  = 0f;
	private bool						m_nuked					= false;
    private ePopulationState            m_populationState       = ePopulationState.OK;
    /// <summary>
    /// Running total removed by KillSomePeople; it is saved and cleared by Reset.
    /// </summary>
    private float                       m_totalKilled           = 0f;

    //Side Mission
    private int                         m_sideMissionID         = -1;
	/// <summary>
	/// Counts every CreateSideMission call; cancelling or finishing a mission does not lower it.
	/// </summary>
	private int                         m_numSideMissionsStarted = 0;

    //Protection Mission
    private bool 						m_isDoomsdayProtected 			= false;
    /// <summary>
    /// -1 means no protection mission; any index of zero or more counts as signed up.
    /// </summary>
    private int                         m_protectionMissionSpecIndex    = -1;
    /// <summary>
    /// Counts down while the location is uninfected; a negative value means the payday is ready.
    /// </summary>
    private float                       m_secondsTillProtectionPayday = 0f;
    private float                       m_hoursBetweenPaydays = 0.1f;
    /// <summary>
    /// Cached 1 / payday period in seconds, so GetProtectionMissionPercentage needs no division. It
    /// is recomputed on sign-up and on load.
    /// </summary>
    private float                       m_recipSecondsForProtectionPayday = 0f;
    
    //Helicopter Strikes
    private int                         m_helicopterIndex               = -1;

    //Sort Score
    private float                       m_sortScore             = -1f;

	private eLocationType     m_type                = eLocationType.CITY;


    //Last Update Checking
    private bool m_stateDirty = false;
    /// <summary>
    /// Simulation time of the last ApplyTimeLapse. It stays negative until the first call, so that
    /// call keeps the dt it was given.
    /// </summary>
    private float 					m_lastUpdateTime = -1f;
    /// <summary>
    /// Shared tuning data read by every location. It must be assigned before any location updates,
    /// since the update paths dereference it without checks.
    /// </summary>
    public static PopulationParams      g_populationParams      = null;
	public static ZompodParams          g_zompodParams          = null;
	public static InfectionParams       g_infectionParams       = null;

    /// <summary>
    /// One scratch list shared by all instances to avoid allocation. Each user clears it before
    /// filling it, so its contents are only valid inside the method that just filled it.
    /// </summary>
    private static List<GlobeLocationLinkData> g_linksScratch = new List<GlobeLocationLinkData>(8);



	/// <summary>
	/// Sets identity and placement and resets the type to CITY; population and links are set by
	/// separate calls.
	/// </summary>
	public void Init(int id, string locationName, eLocale locale, Quaternion coords, Vector3 position)
	{
		m_locationName				= locationName;
		m_id						= id;
        m_locale                    = locale;
		m_coords					= coords;

		m_type						= eLocationType.CITY;

		transform.position = position;
	}

	/// <summary>
	/// Sets the capacity and the value that Reset restores; it does not change the current
	/// population.
	/// </summary>
	public void SetStartPopulation(float maxPopulation, float startPopulation)
	{
		m_maxPopulation = maxPopulation;
        m_startPopulation = startPopulation;
	}

    public void SetCurrentPopulation(float population)
    {
        m_currentPopulation = population;
    }

    public float GetCurrentPopulation()
    {
        return m_currentPopulation;
    }

    public float GetStartPopulation()
    {
        return m_startPopulation;
    }

    public float GetMaxPopulation()
    {
        return m_maxPopulation;
    }

    public float GetOutbreakLevel()
    {
        return m_outbreakLevel;
    }

    /// <summary>
    /// Adds to the outbreak bar, unclamped, and starts an outbreak once the bar reaches 1 unless
    /// one is already running.
    /// </summary>
    public void IncreaseOutbreakLevel(float amount)
    {
        m_outbreakLevel += amount;
        if (m_outbreakLevel >= 1f && !m_isOutbreaking)
        {
            StartOutbreak();
        }
    }

    public void SetLocationType(eLocationType type)
	{
		m_type = type;
	}

    public eLocationType GetLocationType()
	{
		return m_type;
	}

	public int	GetID()
	{
		return m_id;
	}

    public eLocale GetLocale()
    {
        return m_locale;
    }

    /// <summary>
    /// Returns mission, population and timer state to their starting values for a new run. Fields
    /// not assigned here, including links, zompod distance, health and outbreak level, keep their
    /// values.
    /// </summary>
    public void Reset()
    {
        m_infectionLevel = 0f; ;

        m_protectionMissionSpecIndex = -1;
		m_isDoomsdayProtected = false;
        m_helicopterIndex = -1;
        m_isPotentialOutbreak = false;
        m_isOutbreaking = false;
		m_isZompod 						= false;
        
        m_currentPopulation = m_startPopulation;
        m_nuked = false;
        m_sideMissionID = -1;
		m_numSideMissionsStarted 		= 0;
		m_hoursBetweenPaydays 			= 0.1f;
		m_secondsTillProtectionPayday 	= 0f;
		m_recipSecondsForProtectionPayday = 0f;
		m_totalKilled 					= 0f;

		// Makes the next ApplyTimeLapse resync its clock instead of measuring time since the
		// previous run.
		m_lastUpdateTime 				= -1f;
    }

	/// <summary>
	/// Reads or writes state in a section named after the location, so two locations with the same
	/// name share one section. The string keys are what gets stored; renaming a key loses that
	/// value from existing saves.
	/// </summary>
	public void Serialise(HashTableSerialiser profile)
	{
		if (profile.Push(m_locationName))
		{			
			profile.Serialise("m_infectionLevel", ref m_infectionLevel);
            profile.Serialise("m_isZompod", ref m_isZompod);
            profile.Serialise("m_isPotentialOutbreak", ref m_isPotentialOutbreak);
            profile.Serialise("m_timeForOutbreakRandomNode", ref m_timeForOutbreakRandomNode);
            profile.Serialise("m_outbreakLevel", ref m_outbreakLevel);
            profile.Serialise("m_totalKilled", ref m_totalKilled);
			profile.Serialise("m_lastOutbreakTime", ref m_lastOutbreakTime);
            profile.Serialise("m_nodesThisOutbreak", ref m_nodesThisOutbreak);
            profile.Serialise("m_health", ref m_health);

            // The key name differs from the field name; the key is what is stored.
            profile.Serialise("m_signedUpMissionSpecIndex", ref m_protectionMissionSpecIndex);           
			profile.Serialise("m_isDoomsdayProtected", ref m_isDoomsdayProtected);
            profile.Serialise("m_helicopterIndex", ref m_helicopterIndex);

            profile.Serialise("m_timeToNextEvacuation", ref m_timeToNextEvacuation);
            profile.Serialise("m_currentPopulation", ref m_currentPopulation);
	        profile.Serialise("m_nuked", ref m_nuked);

            profile.Serialise("m_secondsTillPayday", ref m_secondsTillProtectionPayday);
			profile.Serialise("m_hoursBetweenPaydays", ref m_hoursBetweenPaydays);
            profile.Serialise("m_sideMissionID", ref m_sideMissionID);
            profile.Serialise("m_numSideMissionsStarted", ref m_numSideMissionsStarted);
            profile.Serialise("m_isOutbreaking", ref m_isOutbreaking);
            // The reciprocal is not stored, so it is rebuilt from the loaded period so that
            // progress percentages match after loading.
            if (profile.IsReading())
            {
				m_recipSecondsForProtectionPayday = 1f / MathUtils.HoursToSeconds(m_hoursBetweenPaydays);
            }

        }
        // Pop runs whether or not Push returned true.
        profile.Pop();
	}

    /// <summary>
    /// Keeps the smallest distance offered; ClearZomPodDistance must run first for the distance to
    /// grow again.
    /// </summary>
    public void SetZomPodDistance(int distance)
    {
        if (distance < m_zompodDistance)
        {
            m_zompodDistance = distance;
        }
    }

    public int GetZomPodDistance()
    {
        return m_zompodDistance;
    }

    /// <summary>
    /// Sums neighbour zompod distances with each one capped at 5, so an unattached neighbour adds 5
    /// rather than 10000. Neighbours at 1, 2 and NOT_ATTACHED give 1 + 2 + 5 = 8.
    /// </summary>
    public int GetTotalSurroundingZomPodDistance()
    {
        int totalDist = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            totalDist += Mathf.Min(link.GetLocationB().GetZomPodDistance(), 5); ;
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            totalDist += Mathf.Min(link.GetLocationA().GetZomPodDistance(), 5); ;
        }
        return totalDist;
    }

    public void ClearZomPodDistance()
    {
        m_zompodDistance = NOT_ATTACHED;
    }

    /// <summary>
    /// Returns the first neighbour whose link reports feeding a zompod, searching A-end links
    /// before B-end links; returns null when none does.
    /// </summary>
    public GlobeLocationData GetFirstNeighbourAttackableByAir()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsFeedingZompod())
            {
                return link.GetLocationB();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFeedingZompod())
            {
                return link.GetLocationA();
            }
        }
        return null;
    }

    /// <summary>
    /// True if any neighbour is a zompod that is currently outbreaking.
    /// </summary>
    public bool IsLinkedToOutbreakingZompod()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB().IsOutbreakInProgress())
            {
                return true;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA().IsOutbreakInProgress())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsLinkedToZomPod()
    {
        return m_zompodDistance != NOT_ATTACHED;
    }

    public bool IsSideMissionLocation()
    {
        return m_type == eLocationType.SIDE_MISSION;
    }

    public int GetNumLinks()
    {
        return m_linksA.Count + m_linksB.Count;
    }


    /// <summary>
    /// Counts links whose target spread is fully infected. GetNumInfectedNeighbours instead checks
    /// whether the neighbour locations themselves are infected.
    /// </summary>
    public int GetNumFullyInfectedLinks()
    {
        int numInfected = 0;
        foreach(GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsTargetSpreadFullyInfected())
            {
                numInfected++;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsTargetSpreadFullyInfected())
            {
                numInfected++;
            }
        }
        return numInfected;
    }

    public int GetNumInfectedNeighbours()
    {
        int numInfected = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB().IsInfected())
            {
                numInfected++;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA().IsInfected())
            {
                numInfected++;
            }
        }
        return numInfected;
    }

    public int GetNumLinksA()
    {
        return m_linksA.Count;
    }

    /// <summary>
    /// Finds the link to the given neighbour and reports its target-spread state. It logs an error
    /// and returns false when no link joins the two.
    /// </summary>
    private bool IsLinkToLocationFullyInfected(GlobeLocationData otherLocation)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB() == otherLocation)
            {
                return link.IsTargetSpreadFullyInfected();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == otherLocation)
            {
                return link.IsTargetSpreadFullyInfected();
            }
        }
        Debug.LogError("Couldn't find link from " + name + " to " + otherLocation.name);
        return false;
    }

    /// <summary>
    /// Returns the link to a neighbour along with the end indices that link methods take: 0 is end
    /// A and 1 is end B. A match in m_linksA means this location is end A. Returns null and -1 for
    /// both indices when the two are not linked.
    /// </summary>
    public GlobeLocationLinkData GetLinkToLocation(GlobeLocationData otherLocation, out int myEndIndex, out int otherEndIndex)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetLocationB() == otherLocation)
            {
                myEndIndex = 0;
                otherEndIndex = 1;
                return link;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == otherLocation)
            {
                myEndIndex = 1;
                otherEndIndex = 0;
                return link;
            }
        }
        myEndIndex = -1;
        otherEndIndex = -1;
        return null;
    }

    /// <summary>
    /// Indexes m_linksA directly, so i must be below GetNumLinksA.
    /// </summary>
    public GlobeLocationData GetLinkedLocationA(int i)
    {
        return m_linksA[i].GetLocationB();
    }

    public GlobeLocationLinkData GetLinkA(int i)
    {
        return m_linksA[i];
    }

    /// <summary>
    /// Appends every link, A-end links first; the list is not cleared and duplicates are not
    /// checked.
    /// </summary>
    public void AddLinksToList(ref List<GlobeLocationLinkData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            listToAddTo.Add(link);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            listToAddTo.Add(link);
        }
    }

    /// <summary>
    /// Adds each neighbour once, skipping any already present; Contains makes each check linear in
    /// the list length.
    /// </summary>
    public void AddLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!listToAddTo.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!listToAddTo.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }
    }

    /// <summary>
    /// Works like the overload above but also skips neighbours found in listToExclude.
    /// </summary>
    public void AddLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo, ref List<GlobeLocationData> listToExclude)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!listToAddTo.Contains(link.GetLocationB()) && !listToExclude.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!listToAddTo.Contains(link.GetLocationA()) && !listToExclude.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }
    }

    /// <summary>
    /// Adds a neighbour only when its link target is fully infected and the neighbour is itself
    /// infected.
    /// </summary>
    public void AddFullyInfectedLinkedCitiesToList(ref List<GlobeLocationData> listToAddTo)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsTargetSpreadFullyInfected() && link.GetLocationB().IsInfected() && !listToAddTo.Contains(link.GetLocationB()))
            {
                listToAddTo.Add(link.GetLocationB());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsTargetSpreadFullyInfected() && link.GetLocationA().IsInfected() && !listToAddTo.Contains(link.GetLocationA()))
            {
                listToAddTo.Add(link.GetLocationA());
            }
        }

    }
    public int GetNumLinksB()
    {
        return m_linksB.Count;
    }


    public GlobeLocationData GetLinkedLocationB(int i)
    {
        return m_linksB[i].GetLocationA();
    }

    public GlobeLocationLinkData GetLinkB(int i)
    {
        return m_linksB[i];
    }

    public void SetSortScore(float score)
    {
        m_sortScore = score;
    }

    public float GetSortScore()
    {
        return m_sortScore;
    }

    /// <summary>
    /// Comparison for List.Sort that gives descending score order. For scores 3 and 1 it returns
    /// -1, so 3 sorts first; equal scores return 0.
    /// </summary>
    public static int SortByScore(GlobeLocationData a, GlobeLocationData b)
    {
        if (a.GetSortScore() > b.GetSortScore())
        {
            return -1;
        }

        if (b.GetSortScore() > a.GetSortScore())
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Records the mission and counts it; any existing mission ID is overwritten.
    /// </summary>
    public void CreateSideMission(int missionID)
    {
        Debug.Log("Side Mission Created At " + GetLocationName());
        m_sideMissionID = missionID;
        m_numSideMissionsStarted++;
    }

    /// <summary>
    /// The signal is sent while the mission ID is still set; the ID is cleared afterwards.
    /// </summary>
    public void CancelSideMission()
    {
        SigslotController.SendSignal("OnMissionCancelled", this);
        m_sideMissionID = -1;
    }

    public int GetSideMissionID()
    {
        return m_sideMissionID;
    }

    public bool IsSideMissionActive()
    {
        return m_sideMissionID != -1;
    }

    public int GetNumSideMissionsStarted()
    {
        return m_numSideMissionsStarted;
    }

    public int GetHelicopterID()
    {
        return m_helicopterIndex;
    }

	public string GetLocationName()
	{
		return m_locationName;
	}

    public void SetLocationName(string locationName)
	{
        m_locationName = locationName;
	}

	public Quaternion GetCoords()
	{
		return m_coords;
	}

    /// <summary>
    /// Asks the sun-direction singleton for the time of day at this location's coordinates.
    /// </summary>
    public eTimeOfDay GetTimeOfDay()
    {
        return GlobeSunDirection.Instance().GetTimeOfDay(m_coords);
    }

    /// <summary>
    /// A zompod accepts a ground team only when it is not outbreaking and not feeding. Any other
    /// location accepts one only while a side mission is active.
    /// </summary>
    public bool CanAGroundTeamGoIn()
    {
        if (IsZompod())
        {
            return (!IsOutbreakInProgress() && !IsLinkedToFeedingLocation());
        }
        else
        {
            return IsSideMissionActive();
        }
    }

    public void AddLinkA(GlobeLocationLinkData link)
    {
        m_linksA.Add(link);
    }

    public void AddLinkB(GlobeLocationLinkData link)
    {
        m_linksB.Add(link);
    }

    /// <summary>
    /// Advances the infection nodes on links at a fixed step. Only cities run it, and
    /// UpdateInfectionNodes does nothing unless the location is infected.
    /// </summary>
    public void ApplyFixedTimeLapse(float dt)
    {
        if (m_type != eLocationType.CITY) return;

        UpdateInfectionNodes(dt);

    }

    /// <summary>
    /// Runs one simulation step for a city. Later steps use results from earlier ones: the feeding
    /// state reads the infection level just computed, and the population state just chosen drives
    /// UpdatePopulation.
    /// </summary>
    public void ApplyTimeLapse(float dt, float currentTime)
    {
        if (m_type != eLocationType.CITY) return;

        // The given dt is used only on the first call after a reset or when the clock has moved
        // backwards. Otherwise dt becomes the real time since the last call, capped at 30: a last
        // time of 100 gives 30 at a current time of 145 and 10 at 110.
        if (m_lastUpdateTime < 0f || m_lastUpdateTime > currentTime)
        {
            m_lastUpdateTime = currentTime;
        }
        else
        {
            dt = Mathf.Min(currentTime - m_lastUpdateTime, 30f);
            m_lastUpdateTime = currentTime;
        }

        // Any location with a zompod distance loses people, whatever its own infection level.
        if (IsLinkedToZomPod())
        {
            KillSomePeople(dt);
        }

        UpdateInfectionSpread(dt);

        // A zompod's infection level is set from outside by SetZompodFeedingStats, so only
        // non-zompods recompute it from their links.
        if (m_isZompod)
        {
            UpdateZomPod(dt);
        }
        else
        {
            UpdateInfectionLevel(dt);
        }

        UpdateFeedingState();

        UpdatePopulationState();

        UpdatePopulation(dt);

        UpdateProtectionMission(dt);


        // Signals this location and every neighbour and marks each link dirty, so listeners for
        // either end of a changed link receive an update.
        if (m_stateDirty)
        {

            SigslotController.SendSignal("OnLocationInfectionUpdated", this);
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                SigslotController.SendSignal("OnLocationInfectionUpdated", link.GetLocationB());
                link.MarkDirty();
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                SigslotController.SendSignal("OnLocationInfectionUpdated", link.GetLocationA());
                link.MarkDirty();
            }
            m_stateDirty = false;

        }
        
    }

    /// <summary>
    /// The payday timer counts down only while the location is uninfected, signed up and not yet
    /// ready. Once the timer goes negative it stops, so the ready signal is sent once per period;
    /// Infect and SignUpForProtectionMission restart it.
    /// </summary>
    private void UpdateProtectionMission(float dt)
    {
        if (m_infectionLevel <= 0f && IsProtectionMission() && !IsPaydayReady())
        {
            m_secondsTillProtectionPayday -= dt;
            if (IsPaydayReady())
            {
                SigslotController.SendSignal("OnLocationPaydayReady", this);
            }
        }
    }

    /// <summary>
    /// While outbreaking, fires one queued outbreak node per randomised interval onto a random link
    /// that still has nodes queued at this location's end. The bar drains as the share of queued
    /// nodes left, and the outbreak stops when none remain. When not outbreaking, feeding links
    /// fill the bar, and reaching 1 starts a new outbreak.
    /// </summary>
    private void UpdateZomPod(float dt)
    {
        if (m_isOutbreaking)
        {
            m_timeForOutbreakRandomNode -= dt;
            if (m_timeForOutbreakRandomNode < 0f)
            {
                // The next interval is 90% to 110% of the configured time; a 2 second setting
                // gives between 1.8 and 2.2.
                m_timeForOutbreakRandomNode = UnityEngine.Random.Range(g_zompodParams.m_timeForOutbreakingNode * 0.9f, g_zompodParams.m_timeForOutbreakingNode * 1.1f);
                g_linksScratch.Clear();
                int connectionsWithOutbreakNodes = 0;
                foreach (GlobeLocationLinkData link in m_linksA)
                {
                    // Queued counts are summed before this tick's node is created below.
                    connectionsWithOutbreakNodes += link.GetOutbreakNodesToFire(0);
                    if (link.HasOutbreakNodesToFire(0))
                    {
                        g_linksScratch.Add(link);
                    }
                }
                foreach (GlobeLocationLinkData link in m_linksB)
                {
                    connectionsWithOutbreakNodes += link.GetOutbreakNodesToFire(1);
                    if (link.HasOutbreakNodesToFire(1))
                    {
                        g_linksScratch.Add(link);
                    }
                }

                if(g_linksScratch.Count > 0)
                {
                    int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
                    GlobeLocationLinkData chosenLink = g_linksScratch[randomLinkIndex];
                    // Fires from this location's end toward the other end: 0 to 1 when this
                    // location is end A, 1 to 0 otherwise.
                    if(chosenLink.GetLocationA() == this)
                    {

                        chosenLink.CreateOutbreakInfectionNode(0, 1, g_zompodParams.m_outbreakingNodeHealth, g_zompodParams.m_outbreakNodeSpeed);

                    }
                    else
                    {
                        chosenLink.CreateOutbreakInfectionNode(1, 0, g_zompodParams.m_outbreakingNodeHealth, g_zompodParams.m_outbreakNodeSpeed);
                    }

                    // For example, 12 nodes still queued out of 20 queued at the start gives a
                    // level of 0.6. m_nodesThisOutbreak is set by StartOutbreak, which runs before
                    // outbreaking begins.
                    m_outbreakLevel = (float)connectionsWithOutbreakNodes / (float)m_nodesThisOutbreak;
                }
                else
                {
                    StopOutbreak();
                    m_outbreakLevel = 0f;
                }
            }
        }
        else if(m_numFeedingLocations > 0)
        {
            // The configured mapping turns the feeding count into minutes, and multiplying by 60
            // gives seconds. At 2 minutes the bar gains dt / 120 per step, so a 1 second step adds
            // about 0.0083; a result of 1 second or less adds nothing.
            float secondsToFillBar = g_zompodParams.m_connectionsToMinsToFillOutbreakBar.Evaluate(m_numFeedingLocations) * 60f;
            if(secondsToFillBar > 1f)
            {
                m_outbreakLevel += dt / secondsToFillBar;
            }
            if(m_outbreakLevel >= 1f)
            {
                StartOutbreak();
            }
        }
    }

    /// <summary>
    /// Sets a zompod's infection level to one sixth per connected location, clamped to 0.1..1.
    /// Three connections give 0.5, zero give 0.1, and six or more give 1.
    /// </summary>
    public void SetZompodFeedingStats(int connectedLocations, int numFeeding)
    {
        m_numFeedingLocations = numFeeding;
        m_infectionLevel = Mathf.Clamp(connectedLocations / 6f, 0.1f, 1f);
    }

    /// <summary>
    /// Sends a node down the highest-scoring link if that score beats 0.25; otherwise sends it down
    /// a random link.
    /// </summary>
    private void CreateSpreadingNode(float health, float speed, bool fromZompod)
    {
        int startEndIndex, endEndIndex;
        float bestScore;
        GlobeLocationLinkData bestLink = GetBestLinkForSendingInfectionNodeOut(null, out startEndIndex, out endEndIndex, out bestScore);
        // Any unfilled, populated target scores over 100 and passes the threshold. A fallback
        // score also passes when it sums above 0.25; for example, three open empty links beyond
        // the target add 0.1 each, giving 0.3.
        if (bestLink != null && bestScore > 0.25f)
        {
            bestLink.CreateInfectionNode(startEndIndex, endEndIndex, health, speed, fromZompod);
        }
        else
        {
            CreateRandomInfectionNode(health, speed, fromZompod);
        }
    }

    /// <summary>
    /// Picks uniformly from all links and fires from this location's end. It expects at least one
    /// link, since it indexes into the combined list.
    /// </summary>
    private void CreateRandomInfectionNode(float health, float speed, bool fromZompod)
    {
        g_linksScratch.Clear();
        AddLinksToList(ref g_linksScratch);
        

        int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
        GlobeLocationLinkData chosenLink = g_linksScratch[randomLinkIndex];
        if (chosenLink.GetLocationA() == this)
        {
            chosenLink.CreateInfectionNode(0, 1, health, speed, fromZompod);
        }
        else
        {
            chosenLink.CreateInfectionNode(1, 0, health, speed, fromZompod);
        }
    }

    /// <summary>
    /// Sums the infection travelling from this location's end of each link.
    /// </summary>
    private float GetTotalInfectionTravelling()
    {
        float infectionTotal = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            infectionTotal += link.GetInfectionTravellingA();
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            infectionTotal += link.GetInfectionTravellingB();
        }
        return infectionTotal;
    }

    /// <summary>
    /// Adds the infection level of each neighbour reached over a fully infected link.
    /// </summary>
    private float GetSurroundingLinkedInfection()
    {
        float infectionTotal = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if(link.IsFullyInfected())
            {
                infectionTotal += link.GetLocationB().GetInfectionLevel();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                infectionTotal += link.GetLocationA().GetInfectionLevel();
            }
        }
        return infectionTotal;
    }

    /// <summary>
    /// Sums the neighbours' current populations, reading their fields directly.
    /// </summary>
    private float GetSurroundingPopulation()
    {
        float total = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            total += link.GetLocationB().m_currentPopulation;
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            total += link.GetLocationA().m_currentPopulation;
        }
        return total;
    }

    /// <summary>
    /// Called on the destination of a candidate link. If the link is not yet fully infected and the
    /// destination has people, the score is 100 plus its population, twice the square of the link's
    /// total spread, and up to randomness extra; for population 0.7 and spread 0.5 that is 100 +
    /// 0.7 + 0.5 = 101.2. Otherwise it scores the territory beyond, adding 0.1 plus the population
    /// for each of the destination's other links that are not fully infected.
    /// </summary>
    private float ScoreForInfectionSpreadDestination(GlobeLocationLinkData targetLink, float randomness)
    {
        
        if(!targetLink.IsFullyInfected() && m_currentPopulation > 0f)
        {
            float score = m_currentPopulation;
            score += targetLink.GetTotalSpread() * targetLink.GetTotalSpread() * 2f;
            score += UnityEngine.Random.Range(0f, randomness);
            return 100f + score;            
        }
        else
        {
            float score = 0f;
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                if (link != targetLink && !link.IsFullyInfected())
                {
                    GlobeLocationData location = link.GetLocationB();
                    score += 0.1f + location.GetCurrentPopulation();
                }
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                if (link != targetLink && !link.IsFullyInfected())
                {
                    GlobeLocationData location = link.GetLocationA();
                    score += 0.1f + location.GetCurrentPopulation();
                }
            }
            return score;
        }
        
    }

    /// <summary>
    /// Among fully infected links, keeps those whose neighbour has the smallest zompod distance,
    /// collects ties and picks one at random. Because bestDist starts at 1000, neighbours at
    /// NOT_ATTACHED never qualify. Returns null and -1 indices when no link qualifies.
    /// </summary>
    public GlobeLocationLinkData GetBestLinkForSendingInfectionNodeBack(out int startEndIndex, out int otherEndIndex)
    {
        g_linksScratch.Clear();
        int bestDist = 1000;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsFullyInfected())
            {
                int dist = link.GetLocationB().GetZomPodDistance();
                
                // A strictly smaller distance discards the earlier ties before this link is added.
                if(dist < bestDist)
                {
                    g_linksScratch.Clear();
                }
                if (dist <= bestDist)
                {
                    g_linksScratch.Add(link);
                    bestDist = dist;
                }
            }
        }

        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                int dist = link.GetLocationA().GetZomPodDistance();

                if (dist < bestDist)
                {
                    g_linksScratch.Clear();
                }
                if (dist <= bestDist)
                {
                    g_linksScratch.Add(link);
                    bestDist = dist;
                }
            }
        }

        if (g_linksScratch.Count == 0)
        {
            startEndIndex = -1;
            otherEndIndex = -1;
            return null;
        }
        else
        {
            int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);

            GlobeLocationLinkData link = g_linksScratch[randomLinkIndex];

            if (link.GetLocationA() == this)
            {
                startEndIndex = 0;
                otherEndIndex = 1;
            }
            else
            {
                startEndIndex = 1;
                otherEndIndex = 0;
            }
            return link;
        }
    }

    /// <summary>
    /// Scores every neighbour not in the exclusion list (null excludes none) with zero randomness
    /// and keeps the first highest score, so A-end links win ties. When no neighbour is eligible,
    /// bestScore stays -1 and the link is null, while the indices default to 0 and 1.
    /// </summary>
    public GlobeLocationLinkData GetBestLinkForSendingInfectionNodeOut(List<int> excludeLocationIDs, out int startEndIndex, out int otherEndIndex, out float bestScore)
    {
        GlobeLocationLinkData bestLink = null;
        bestScore = -1f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (excludeLocationIDs == null || !excludeLocationIDs.Contains(link.GetLocationB().GetID()))
            {
                float linkScore = link.GetLocationB().ScoreForInfectionSpreadDestination(link, 0f);
                if (linkScore > bestScore)
                {
                    bestScore = linkScore;
                    bestLink = link;
                }
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (excludeLocationIDs == null || !excludeLocationIDs.Contains(link.GetLocationA().GetID()))
            {
                float linkScore = link.GetLocationA().ScoreForInfectionSpreadDestination(link, 0f);
                if (linkScore > bestScore)
                {
                    bestScore = linkScore;
                    bestLink = link;
                }
            }
        }

        startEndIndex = 0;
        otherEndIndex = 1;
        if (bestLink != null && bestLink.GetLocationA() != this)
        {
            startEndIndex = 1;
            otherEndIndex = 0;
        }
        return bestLink;
    }





    /// <summary>
    /// Removes killRate × dt people, never more than remain. With a rate of 0.01 and dt 5 at
    /// population 0.03, the full 0.05 would overshoot, so only 0.03 is removed and added to the
    /// total killed.
    /// </summary>
    private void KillSomePeople(float dt)
    {
        if (m_currentPopulation > 0f)
        {
            float killAmount = Mathf.Min(g_infectionParams.m_killRate * dt, m_currentPopulation);
            m_currentPopulation -= killAmount;
            m_totalKilled += killAmount;

            // float.Epsilon is the smallest positive float, so this effectively tests for zero. It
            // fires on the step that empties the location, and the outer check skips the block on
            // later steps.
            if (m_currentPopulation < float.Epsilon)
            {
                OutbreakDataController.Instance().InfectionStateChanged();
            }
        }
    }

    /// <summary>
    /// Counts this location's own population as one connection while any people remain, plus one
    /// per link feeding a zompod.
    /// </summary>
    public int GetNumFeedingConnections()
    {
        int numConnections = 0;

        if(m_currentPopulation > 0f)
        {
            numConnections++;
        }

        foreach(GlobeLocationLinkData link in m_linksA)
        {
            if(link.IsFeedingZompod())
            {
                numConnections++;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFeedingZompod())
            {
                numConnections++;
            }
        }
        return numConnections;
    }

    public bool IsLinkedToFeedingLocation()
    {
        return m_isLinkedToFeedingLocation;
    }

    /// <summary>
    /// Only infected locations are updated. The flag is compared rather than simply assigned, so
    /// the state change and the follow-up actions run only when it actually flips.
    /// </summary>
    private void UpdateFeedingState()
    {
        if (m_infectionLevel > 0f)
        {
            bool feeding;

            if (IsZompod())
            {
                // A zompod feeds while it is outbreaking or when its links pass
                // CheckLinksForFeeding.
                feeding = IsOutbreakInProgress() || CheckLinksForFeeding();
            }
            else
            {
                // A zompod distance alone is not enough: the location must also have people of its
                // own or a feeding neighbour farther out.
                feeding = IsLinkedToZomPod() && (m_currentPopulation > 0f || CheckLinksForFeeding());
            }

            if (m_isLinkedToFeedingLocation != feeding)
            {
                NotifyStateUpdated();
                m_isLinkedToFeedingLocation = feeding;
                // Regaining a feeding link revives a location destroyed from the air (health -1)
                // and starts any potential outbreak waiting here.
                if (m_isLinkedToFeedingLocation)
                {
                    //restore health when linking back up
                    if (m_health < 0f)
                    {
                        m_health = 1f;
                    }

                    if(m_isPotentialOutbreak)
                    {
                        StartOutbreak();
                    }
                }                
            }
        }
    }

    /// <summary>
    /// Looks only at fully infected links. A feeding neighbour farther from a zompod returns true
    /// at once. Otherwise feeding zompod neighbours are counted, and two or more return true; a
    /// single zompod neighbour alone does not.
    /// </summary>
    private bool CheckLinksForFeeding()
    {
        int myZompodDist = GetZomPodDistance();

        int numZompodConnected = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsFullyInfected())
            {
                GlobeLocationData otherLocation = link.GetLocationB();

                if(otherLocation.GetZomPodDistance() > myZompodDist && otherLocation.IsLinkedToFeedingLocation())
                {
                    return true;
                }
                else if(otherLocation.IsZompod() && otherLocation.IsLinkedToFeedingLocation())
                {
                    numZompodConnected++;
                }
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                GlobeLocationData otherLocation = link.GetLocationA();
                if (otherLocation.GetZomPodDistance() > myZompodDist && otherLocation.IsLinkedToFeedingLocation())
                {
                    return true;
                }
                else if (otherLocation.IsZompod() && otherLocation.IsLinkedToFeedingLocation())
                {
                    numZompodConnected++;
                }
            }
        }
        if(numZompodConnected > 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Blends this location's own link infection (80%) with infection from neighbours reached over
    /// fully infected links (20%), then caps the result at 1. Own infection is the summed link
    /// infection divided by the link count plus 2, with that divisor capped at 5.
    /// </summary>
    private void UpdateInfectionLevel(float dt)
    {
        float surroundingInfectionLevels = 0f;
        int totalLinks = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            GlobeLocationData otherLocation = link.GetLocationB();
            if (link.IsFullyInfected())
            {
                //this location is infected
                surroundingInfectionLevels += otherLocation.GetTotalLinkInfection();
            }
            // Every neighbour's link count is added, infected or not, to form the denominator of
            // the surrounding average.
            totalLinks += otherLocation.GetNumLinks();
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            GlobeLocationData otherLocation = link.GetLocationA();
            if (link.IsFullyInfected())
            {
                //this location is infected
                surroundingInfectionLevels += otherLocation.GetTotalLinkInfection();                
            }
            totalLinks += otherLocation.GetNumLinks();
        }
        // Example: 3 links with total infection 1.5 give 1.5 / min(5, 5) = 0.3. With 2.0 of
        // surrounding infection over 10 neighbour links, the result is 0.3 × 0.8 + 0.2 × 0.2 =
        // 0.28. A single link at total 1 gives 1 / 3 ≈ 0.33 before blending.
        m_infectionLevel = GetTotalLinkInfection() / Mathf.Min(GetNumLinks() + 2, 5);
        m_infectionLevel = (m_infectionLevel * 0.8f) + ((surroundingInfectionLevels / totalLinks) * 0.2f);
        m_infectionLevel = Mathf.Min(m_infectionLevel, 1f);
    }

    /// <summary>
    /// A fully infected link counts as 1; any other link adds only the spread from this location's
    /// end.
    /// </summary>
    public float GetTotalLinkInfection()
    {
        float total = 0f;
        foreach(GlobeLocationLinkData link in m_linksA)
        {
            if(link.IsFullyInfected())
            {
                total += 1f;
            }
            else
            {
                total += link.GetSpreadFromA();
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                total += 1f;
            }
            else
            {
                total += link.GetSpreadFromB();
            }
        }
        return total;
    }

   

    private float GetInfectionFromLink(GlobeLocationLinkData link, GlobeLocationData otherLocation)
    {
        float linkInfection = 0f;
        
        if(otherLocation.IsZompod())
        {
            linkInfection += 0.1f;
        }
        return linkInfection;
    }

    /// <summary>
    /// Advances the nodes on this location's end of each link and flags a state change on every
    /// fixed step while infected.
    /// </summary>
    private void UpdateInfectionNodes(float dt)
    {
        if(m_infectionLevel > 0f)
        {
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.UpdateInfectionA(dt);
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.UpdateInfectionB(dt);
            }
            NotifyStateUpdated();
        }
    }

    /// <summary>
    /// Advances spread from this location's end of every link. It flags a change each tick while
    /// infected, so infected cities signal their neighbours every step.
    /// </summary>
    private void UpdateInfectionSpread(float dt)
    {
        if (m_infectionLevel > 0f)
        {
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.UpdateInfectionSpreadA(dt);
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.UpdateInfectionSpreadB(dt);
            }
            NotifyStateUpdated();
        }
    }

    public bool IsEvacuating()
    {
        return m_populationState == ePopulationState.EVACUATING;
    }

    public bool IsPopulationTrapped()
    {
        return m_populationState == ePopulationState.TRAPPED;
    }

    /// <summary>
    /// Checks populated locations in priority order. A location is trapped when no neighbour is
    /// uninfected, including when it has no neighbours at all. It is evacuating when CanEvacuate
    /// passes at 0.9, overcrowded above the midpoint of start and max population, and OK otherwise;
    /// with start 0.7 and max 1, overcrowding begins above 0.85.
    /// </summary>
    private void UpdatePopulationState()
    {
        if(m_currentPopulation > 0f)
        {

            if (!IsAnyLinkedLocationUnInfected())
            {                
                m_populationState = ePopulationState.TRAPPED;
            }
            else if (CanEvacuate(0.9f))
            {
                m_populationState = ePopulationState.EVACUATING;
                // Entering or staying in evacuation lowers the countdown to at most one interval,
                // so a longer overcrowded wait carried over does not delay it.
                m_timeToNextEvacuation = Mathf.Min(m_timeToNextEvacuation, g_populationParams.m_timeBetweenEvacuations);
            }
            else if(m_currentPopulation > (m_startPopulation + m_maxPopulation) * 0.5f)
            {
                m_populationState = ePopulationState.OVERCROWDED;
            }
            else
            {
                m_populationState = ePopulationState.OK;
            }
        }
        else
        {
            m_populationState = ePopulationState.OK;            
        }
    }

    /// <summary>
    /// Logs this location's evacuation score, then the score of each neighbour reached over a link
    /// that is not fully infected.
    /// </summary>
    public void DebugPrintEvacuationScores()
    {
        float score = ScoreForEvacuationDestination();
        Debug.Log("THIS " + name + "=" + score);
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if(!link.IsFullyInfected())
            {
                GlobeLocationData location = link.GetLocationB();
                float otherScore = location.ScoreForEvacuationDestination();
                Debug.Log(location.name + "=" + otherScore);
            }
            
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected())
            {
                GlobeLocationData location = link.GetLocationA();
                float otherScore = location.ScoreForEvacuationDestination();
                Debug.Log(location.name + "=" + otherScore);
            }
        }
    }

    public void DebugPrintInfectionScores()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {          
            GlobeLocationData location = link.GetLocationB();
            float score = location.ScoreForInfectionSpreadDestination(link, 0f);
            Debug.Log(location.name + "=" + score);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {           
            GlobeLocationData location = link.GetLocationA();
            float score = location.ScoreForInfectionSpreadDestination(link, 0f);
            Debug.Log(location.name + "=" + score);
        }
    }

    /// <summary>
    /// Higher is better: 2 if the location is not evacuating, plus 1 minus the strongest incoming
    /// spread, plus free space. A calm location with incoming spread 0.4 and free space 0.3 scores
    /// 2 + 0.6 + 0.3 = 2.9.
    /// </summary>
    private float ScoreForEvacuationDestination()
    {
        float score = 0f;
        //If it isn't evacuating
        if(!IsEvacuating())
        {
            score += 2f;
        }
        //How strongly infected are incoming links
        float maxIncomingInfection = GetMaxIncomingLinkInfection();
        score += 1f - maxIncomingInfection;
        
        //free population space
        float freeSpace = GetFreePopulationSpace();
        score += freeSpace;
        return score;
    }

    /// <summary>
    /// Sends one standard batch and restarts the interval without the random jitter that
    /// UpdatePopulation applies.
    /// </summary>
    public void Evacuate()
    {
        Evacuate(g_populationParams.m_evacuationPerNode);
        m_timeToNextEvacuation = g_populationParams.m_timeBetweenEvacuations;
    }

    /// <summary>
    /// Sends up to population people to the best neighbour. A neighbour qualifies only if it is
    /// uninfected, not waiting for an outbreak, and has free space strictly above the amount. It
    /// must also outscore this location, because the search starts from this location's own score.
    /// People leave only when the controller creates the travelling node, and the destination is
    /// not credited here.
    /// </summary>
    public void Evacuate(float population)
    {
        // An empty location clips the amount to 0, which the check below then skips.
        population = Mathf.Min(population, m_currentPopulation);
        //evacuate to any unevacuated one
        GlobeLocationLinkData bestLink = null;
        GlobeLocationData bestDest = null;
        float bestScore = ScoreForEvacuationDestination();
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            GlobeLocationData location = link.GetLocationB();
            if (location.GetFreePopulationSpace() > population && !location.IsInfected() && !location.IsOutbreakWaiting())
            {
                float otherScore = location.ScoreForEvacuationDestination();
                if (otherScore > bestScore)
                {
                    bestScore = otherScore;
                    bestLink = link;
                    bestDest = location;
                }
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            GlobeLocationData location = link.GetLocationA();
            if (location.GetFreePopulationSpace() > population && !location.IsInfected() && !location.IsOutbreakWaiting())
            {
                float otherScore = location.ScoreForEvacuationDestination();
                if (otherScore > bestScore)
                {
                    bestScore = otherScore;
                    bestLink = link;
                    bestDest = location;
                }
            }
        }
        if (bestLink != null)
        {
            population = Mathf.Min(population, bestDest.GetFreePopulationSpace());
            if (population > 0f)
            {
                bool success = PopulationNodeDataController.Instance().CreateNode(bestLink.GetID(), g_populationParams.m_populationNodeSpeed,
                    population, GetID(), transform.position, bestDest.GetID(), bestDest.transform.position);
                if (success)
                {
                    m_currentPopulation -= population;
                }
            }
        }
    }

    /// <summary>
    /// When the countdown passes zero, evacuating and overcrowded locations each send a batch and
    /// restart the countdown at 90% to 110% of their own interval. A trapped location's countdown
    /// keeps running but sends nothing.
    /// </summary>
    private void UpdatePopulation(float dt)
    {
        if (m_populationState == ePopulationState.OK)
            return;

        if (m_currentPopulation > 0f)
        {
            m_timeToNextEvacuation -= dt;
            if (m_timeToNextEvacuation < 0f)
            {
                
                if (m_populationState == ePopulationState.EVACUATING)
                {
                    Evacuate(g_populationParams.m_evacuationPerNode);
                    m_timeToNextEvacuation = UnityEngine.Random.Range((float)g_populationParams.m_timeBetweenEvacuations * 0.9f, (float)g_populationParams.m_timeBetweenEvacuations * 1.1f);
                }
                else if (m_populationState == ePopulationState.OVERCROWDED)
                {
                    Evacuate(g_populationParams.m_evacuationPerNode);
                    m_timeToNextEvacuation = UnityEngine.Random.Range((float)g_populationParams.m_timeBetweenOvercrowdedEvacuation * 0.9f, (float)g_populationParams.m_timeBetweenOvercrowdedEvacuation * 1.1f);
                }
                
            }   
     
            // Tells the controller on the step that empties the location; on later steps the outer
            // check skips this block.
            if (m_currentPopulation < float.Epsilon)
            {
                OutbreakDataController.Instance().InfectionStateChanged();
            }
        }
    }

    /// <summary>
    /// Goes negative when a location holds more than its max, which AddPopulation allows.
    /// </summary>
    public float GetFreePopulationSpace()
    {
        return m_maxPopulation - m_currentPopulation;
    }

    public void AddPopulation(float population)
    {
        m_currentPopulation += population;
    }

    /// <summary>
    /// Returns false when there are no links.
    /// </summary>
    public bool IsAnyLinkedLocationUnInfected()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            GlobeLocationData location = link.GetLocationB();
            if (!location.IsInfected())
            {
                return true;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            GlobeLocationData location = link.GetLocationA();
            if (!location.IsInfected())
            {
                return true;
            }
        }
        return false;
    }


    public bool IsAnyLinkedLocationPotentialOrZomPod()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            GlobeLocationData location = link.GetLocationB();
            if (location.IsOutbreakWaiting() || location.IsZompod())
            {
                return true;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            GlobeLocationData location = link.GetLocationA();
            if (location.IsOutbreakWaiting() || location.IsZompod())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true for a location with no links, since no link fails the check.
    /// </summary>
    public bool IsFullyInfected()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if(!link.IsFullyInfected())
            {
                return false;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected())
            {
                return false;
            }
        }
        return true;
    }

    public void Infect()
    {
        Infect(0.1f);
    }

    /// <summary>
    /// Applies only to locations that are uninfected or have no zompod distance. The level never
    /// drops, health and the payday timer restart, every link starts spreading from this end, and
    /// any waiting outbreak is reported to the controller.
    /// </summary>
    public void Infect(float infectionLevel)
	{
		if (!IsInfected() || !IsLinkedToZomPod())
		{
            // Max keeps a stronger existing level; the parameterless overload infects at 0.1.
            m_infectionLevel = Mathf.Max(infectionLevel, m_infectionLevel);
            m_health = 1f;

            //restart the savings timer
            m_secondsTillProtectionPayday = MathUtils.HoursToSeconds(m_hoursBetweenPaydays);

            foreach (GlobeLocationLinkData link in m_linksA)
            {
                link.StartInfectionA(0.1f, 0.2f);
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                link.StartInfectionB(0.1f, 0.2f);
            }

            // Reported before OnLocationInfected, while the potential-outbreak flag is still set.
            if (IsOutbreakWaiting())
            {
                OutbreakDataController.Instance().PotentialOutbreakLocationInfected(this);
            }
                        
            OutbreakDataController.Instance().OnLocationInfected();
            NotifyStateUpdated();
            SigslotController.SendSignal("OnLocationNewlyInfected", this);

		}
	}

    /// <summary>
    /// Fully infects the first link to the given location and does nothing if the two are not
    /// linked.
    /// </summary>
    public void InfectLinkToLocation(GlobeLocationData location)
    {
        foreach(GlobeLocationLinkData link in m_linksA)
        {
            if(link.GetLocationB() == location)
            {
                link.FullyInfect();
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetLocationA() == location)
            {
                link.FullyInfect();
                return;
            }
        }
    }

    public void KillAllInfectionNodes()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            link.KillAllInfectionNodes(0);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.KillAllInfectionNodes(1);
        }
    }

    public void MakeDoomsdayProtected()
    {
        m_isDoomsdayProtected = true;
        NotifyStateUpdated();
        SigslotController.SendSignal("OnLocationDoomsdayProtected", this);
    }

    /// <summary>
    /// Marks the location as waiting to outbreak with a partly filled bar, after cancelling any
    /// protection mission. The outbreak later starts through IncreaseOutbreakLevel, the zompod bar,
    /// or UpdateFeedingState when feeding links up.
    /// </summary>
    public void CreatePotentialOutbreak(float outbreakLevel)
	{
		Debug.Log("Created Potential Outbreak at " + name, this);
        m_isPotentialOutbreak = true;
        m_outbreakLevel = outbreakLevel;
        StopProtectionMission();       
		OutbreakDataController.Instance().AddPotentialOutbreakLocation(this);
        SigslotController.SendSignal("OnOutbreakCreated", this);
        NotifyStateUpdated();
    }

    /// <summary>
    /// Before any outbreak, m_lastOutbreakTime is -1, so this returns the time passed plus 1.
    /// </summary>
    public float GetTimeSinceLastOutbreak()
    {
        return TimeData.Instance().GetTimePassed() - m_lastOutbreakTime;
    }

    /// <summary>
    /// Turns the location into an outbreaking zompod. It queues outbreak nodes on int(spread)
    /// random link picks, each worth a fixed count, then gives every link still without queued
    /// nodes a small random batch. All of these are summed into m_nodesThisOutbreak for
    /// UpdateZomPod to drain, and the first node fires once the one-second timer runs out.
    /// </summary>
    public void StartOutbreak()
    {
        // A waiting potential outbreak uses the primary spread; an outbreak started any other way
        // uses the secondary one.
        float outbreakScore = m_isPotentialOutbreak ? g_zompodParams.m_outbreakSpread : g_zompodParams.m_secondaryOutbreakSpread;
        m_nodesThisOutbreak = 0;
        m_isOutbreaking = true;
        m_isPotentialOutbreak = false;
        m_timeForOutbreakRandomNode = 1f;
        m_health = 1f;
        m_outbreakLevel = 1f;
        m_lastOutbreakTime = TimeData.Instance().GetTimePassed();
        
        SetZomPod(true);
        // Ensures the new zompod counts as infected, so its feeding and node updates run.
        m_infectionLevel = Mathf.Max(m_infectionLevel, 0.1f);

        //work out how many nodes are by how much it is spreading
        g_linksScratch.Clear();
        AddLinksToList(ref g_linksScratch);
        // Each pick queues enough hits to fill a link: a max spread per hit of 0.25 gives ceil(4)
        // = 4. A spread of 3.7 makes 3 picks and so 12 nodes, and one link can be picked more than
        // once.
        int nodesPerOutbreakNode = Mathf.CeilToInt(1f / g_zompodParams.m_maxLinkSpreadOnHit);
        for (int linkNum = 0;linkNum < (int)outbreakScore;linkNum++)
        {
            int randomLinkIndex = UnityEngine.Random.Range(0, g_linksScratch.Count);
            GlobeLocationLinkData link = g_linksScratch[randomLinkIndex];
            if(link.GetLocationA() == this)
            {
                link.AddOutbreakNodesToFire(0, nodesPerOutbreakNode);
            }
            else
            {
                link.AddOutbreakNodesToFire(1, nodesPerOutbreakNode);
            }
            m_nodesThisOutbreak += nodesPerOutbreakNode;
        }

        //spread the infection to all the links connected from this
        int nodesPerRandomLinkUsed = Mathf.FloorToInt(nodesPerOutbreakNode * 0.5f);
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            // Every link starts spreading from this end, whether or not it received outbreak
            // nodes.
            link.StartInfectionA(0.1f, 0.3f);
            if (!link.HasOutbreakNodesToFire(0))
            {
                int r = UnityEngine.Random.Range(2, nodesPerRandomLinkUsed);
                link.AddOutbreakNodesToFire(0, r);
                m_nodesThisOutbreak += r;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.StartInfectionB(0.1f, 0.3f);
            if (!link.HasOutbreakNodesToFire(1))
            {
                int r = UnityEngine.Random.Range(2, nodesPerRandomLinkUsed);
                link.AddOutbreakNodesToFire(1, r);
                m_nodesThisOutbreak += r;
            }
        }        
        OutbreakDataController.Instance().AddOutbreakingLocation(this);
        SigslotController.SendSignal("OnOutbreakStarted", this);
        NotifyStateUpdated();
    }

    /// <summary>
    /// Clears only the outbreaking flag. The zompod flag stays set, so IsOutbreakInProgress turns
    /// false while IsZompod stays true.
    /// </summary>
    public void StopOutbreak()
    {
        m_isOutbreaking = false;
        OutbreakDataController.Instance().RemoveOutbreakingLocation(this);
        SigslotController.SendSignal("OnOutbreakStopped", this);
    }

    /// <summary>
    /// Re-signing resets the period and timer but sends the sign-up signal only the first time; an
    /// existing mission just flags a state change.
    /// </summary>
    public void SignUpForProtectionMission(int specIndex, float hoursBetweenPaydays)
    {
		bool wasSignedUp = IsProtectionMission();
		m_hoursBetweenPaydays = hoursBetweenPaydays;
        m_protectionMissionSpecIndex = specIndex;
		m_secondsTillProtectionPayday = MathUtils.HoursToSeconds(m_hoursBetweenPaydays);
        m_recipSecondsForProtectionPayday = 1f / m_secondsTillProtectionPayday;

		if (!wasSignedUp)
		{
            SigslotController.SendSignal("OnLocationSignedUp", this);
        }
        else
        {
            NotifyStateUpdated();
        }
    }

    /// <summary>
    /// With the index at -1, IsProtectionMission is false, so UpdateProtectionMission stops
    /// counting down.
    /// </summary>
    public void StopProtectionMission()
    {
        m_secondsTillProtectionPayday = -1f;
        m_protectionMissionSpecIndex = -1;
    
        GlobeProtectionMissionDataController.Instance().OnMissionFinished(this);
        NotifyStateUpdated();
    }

    /// <summary>
    /// Progress runs from 0 to 1. With a 360 second period and 90 seconds left it is 1 - 90/360 =
    /// 0.75, and a ready payday, with negative time left, gives more than 1.
    /// </summary>
    public float GetProtectionMissionPercentage()
    {
        return 1f - (m_secondsTillProtectionPayday * m_recipSecondsForProtectionPayday);
    }    

    public float GetProtectionMissionTime()
    {
        return m_secondsTillProtectionPayday;
    }

	public bool IsSaved()
	{
        return !IsInfected() && !m_nuked;
	}

    public bool IsInfected()
    {
        return m_infectionLevel > 0f;
    }

    public bool IsOutbreakWaitingOrInProgress()
    {
        return IsOutbreakInProgress() || IsOutbreakWaiting();
    }

    public bool IsOutbreakWaiting()
    {
        return m_isPotentialOutbreak;
    }

    /// <summary>
    /// Both flags are required, so a zompod that has stopped outbreaking is not in progress.
    /// </summary>
    public bool IsOutbreakInProgress()
    {
        return m_isZompod && m_isOutbreaking;
    }

    public bool IsZompod()
    {
        return m_isZompod;
    }

    public void OnNodeHitZompodDestination(float nodeHealth)
    {
        
        Debug.LogError("Nodes no longer sent back");
        
    }

    public bool IsProtectionMission()
    {
        return m_protectionMissionSpecIndex >= 0;
    }

    public bool IsPaydayReady()
    {
        return m_secondsTillProtectionPayday < 0f;
    }

    public bool IsLinked()
    {
        return GetNumLinksA() > 0 || GetNumLinksB() > 0;
    }

    /// <summary>
    /// An outbreak can only be placed on a linked location with no protection mission and no
    /// outbreak already waiting or running.
    /// </summary>
    public bool IsAvailableForOutbreak()
    {
        return !IsProtectionMission() && !IsOutbreakWaitingOrInProgress() && IsLinked();
    }

    /// <summary>
    /// Zompods and locations waiting for an outbreak cannot take a protection mission.
    /// </summary>
    public bool IsAvailableForProtectionMission()
    {
        return !IsProtectionMission() && !m_isZompod && !IsOutbreakWaiting();
    }

    /// <summary>
    /// A location counts as active through infection on any link, a protection mission, doomsday
    /// protection, or an outbreak waiting or in progress.
    /// </summary>
    public bool IsActive()
    {
        return IsAnyLinkInfected() || IsProtectionMission() || m_isDoomsdayProtected || IsOutbreakWaitingOrInProgress();
    }

    public bool IsDoomsdayProtected()
    {
        return m_isDoomsdayProtected;
    }

    /// <summary>
    /// A location with no links is never infected by this test, even with an infection level.
    /// Otherwise its own infection counts, as does infection at the neighbour's end of any link.
    /// </summary>
    public bool IsAnyLinkInfected()
    {
        if (m_linksA.Count == 0 && m_linksB.Count == 0)
            return false;

        if (IsInfected())
            return true;

        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsInfectedB())
                return true;
        }

        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsInfectedA())
                return true;
        }

        return false;
    }

    public int GetNumInfectionNodes()
    {
        int num = 0;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            num += link.GetNumInfectionNodesA();
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            num += link.GetNumInfectionNodesB();
        }
        return num;
    }

    /// <summary>
    /// Strongest spread arriving from neighbours: the B-end spread on A-end links and the A-end
    /// spread on B-end links.
    /// </summary>
    public float GetMaxIncomingLinkInfection()
    {
        float maxInfection = 0f;
        foreach(GlobeLocationLinkData link in m_linksA)
        {
            maxInfection = Mathf.Max(maxInfection, link.GetSpreadFromB());
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            maxInfection = Mathf.Max(maxInfection, link.GetSpreadFromA());
        }
        return maxInfection;
    }

    /// <summary>
    /// Strongest spread leaving this location, read from its own end of each link.
    /// </summary>
    public float GetMaxLinkInfection()
    {
        float maxInfection = 0f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            maxInfection = Mathf.Max(maxInfection, link.GetSpreadFromA());
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            maxInfection = Mathf.Max(maxInfection, link.GetSpreadFromB());
        }
        return maxInfection;
    }

    /// <summary>
    /// Smallest positive outgoing spread, with 100 as a not-found marker; returns 0 when nothing
    /// has spread. Spreads of 0, 0.4 and 0.2 give 0.2.
    /// </summary>
    public float GetMinLinkInfection()
    {
        float maxInfection = 100f;
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetSpreadFromA() > 0f)
            {
                maxInfection = Mathf.Min(maxInfection, link.GetSpreadFromA());
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetSpreadFromB() > 0f)
            {
                maxInfection = Mathf.Min(maxInfection, link.GetSpreadFromB());
            }
        }
        if (maxInfection != 100f)
        {
            return maxInfection;
        }
        return 0f;
    }
    public float GetInfectionLevel()
    {
        return m_infectionLevel;
    }

    /// <summary>
    /// Floors the level at 0.1, so a tower set this way always counts as infected.
    /// </summary>
    public void SetTowerInfectionLevel(float infectionLevel)
    {
        m_infectionLevel = Mathf.Max(0.1f, infectionLevel);
    }

    /// <summary>
    /// Applies one cleanup dose in priority order. It clears everything if the strongest spread
    /// would drop to the minimum; otherwise it reduces the first partly infected link above 0.3,
    /// then shrinks the first fully infected link to a small random level, then reduces the first
    /// link still above the minimum. Only one link changes per call.
    /// </summary>
    public void CleanupInfection(float amount)
    {
        NotifyStateUpdated();
        
        // With a strongest spread of 0.3 and a dose of 0.26, 0.3 - 0.26 = 0.04 is at most 0.05, so
        // every link is cleared in one step.
        float maxInfectionValue = GetMaxLinkInfection();
        //If it'll completely clear it next serum by killing all nodes and setting infection to minimal
        if (maxInfectionValue - amount <= MIN_LINE_INFECTION)
        {
            // A reduction of 2, twice the value a fully infected link counts for in
            // GetTotalLinkInfection, is applied to both ends of every link.
            ReduceLinkInfection(2f);
            KillAllInfectionNodes();       
            OutbreakDataController.Instance().InfectionStateChanged();
            return;
        }

        //Firstly reduce an uninfected array
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!link.IsFullyInfected() && link.GetTargetSpreadFromA() > 0.3f)
            {
                link.ReduceA(amount);
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected() && link.GetTargetSpreadFromB() > 0.3f)
            {
                link.ReduceB(amount);
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.IsFullyInfected())
            {
                ReduceLinkToSmallInfection(link);
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.IsFullyInfected())
            {
                ReduceLinkToSmallInfection(link);
                return;
            }
        }

        //Otherwise reduce the first link still carrying infection
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (link.GetSpreadFromA() > MIN_LINE_INFECTION)
            {
                link.ReduceA(amount);
                return;
            }
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (link.GetSpreadFromB() > MIN_LINE_INFECTION)
            {
                link.ReduceB(amount);
                return;
            }
        }
    }

    private void ReduceLinkInfection(float amount)
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            link.ReduceA(amount);
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            link.ReduceB(amount);
        }
        NotifyStateUpdated();
    }

    /// <summary>
    /// Can only lower the level and never raise it. Reaching zero ends zompod status and cuts
    /// feeding.
    /// </summary>
    public void SetInfectionLevelFromMission(float newLevel)
    {       
        // An equal level is accepted and still flags a state change.
        if(newLevel > m_infectionLevel)
        {
            return;
        }
        m_infectionLevel = newLevel;

        if(newLevel <= 0f)
        {
            m_isLinkedToFeedingLocation = false;
            if(m_isZompod)
            {
                SetZomPod(false);
                StatsData.Instance().OnOutbreakCleared();
            }
            OutbreakDataController.Instance().InfectionStateChanged();
            KillAllInfectionNodes();
            KillAllFeedingLinks();        
        }
        
        NotifyStateUpdated();
    }

    /// <summary>
    /// Evacuation is allowed when any one of four conditions holds: an outbreak is waiting here,
    /// the location is infected, incoming spread is above the threshold, or a neighbouring zompod
    /// is outbreaking.
    /// </summary>
    public bool CanEvacuate(float incomingLinkSpreadToEvacuate)
    {
        return IsOutbreakWaiting() || IsInfected() || GetMaxIncomingLinkInfection() > incomingLinkSpreadToEvacuate || IsLinkedToOutbreakingZompod();
    }

    /// <summary>
    /// Air attacks target living, non-zompod locations that have a zompod distance. A health of -1
    /// from an earlier strike blocks further attacks until health is restored.
    /// </summary>
    public bool CanBeAttackedFromAir()
    {
        return m_health > 0f && !IsZompod() && IsLinkedToZomPod();
    }

    /// <summary>
    /// Disinfection needs infection and no zompod distance.
    /// </summary>
    public bool CanBeDisinfected()
    {
        return IsInfected() && !IsLinkedToZomPod();
    }   

    public bool IsHelicopterOnRoute()
    {
        return m_helicopterIndex != -1;
    }

    public void OnHelicopterOnRoute(int helicopterIndex)
    {
        m_helicopterIndex = helicopterIndex;
        NotifyStateUpdated();
    }

    public void OnHelicopterCancelled(int helicopterIndex)
    {
        m_helicopterIndex = -1;
        NotifyStateUpdated();
    }

    /// <summary>
    /// The signal is sent before the side mission ID is cleared.
    /// </summary>
    public void MissionFinished()
    {
        SigslotController.SendSignal("OnMissionFinished", this);
        
        if (m_sideMissionID != -1)
        {
            m_sideMissionID = -1;
        }
    }

    public float GetHealth()
    {
        return m_health;
    }

    /// <summary>
    /// Damage subtracts from health; at zero or below, health is pinned to -1 and every feeding
    /// link is cut. From health 1, damages of 0.6 and then 0.5 leave 0.4 and then -1.
    /// </summary>
    public void AttackInfectionFromAir(float damage)
    {
        m_health -= damage;
        
        if(m_health <= 0f)
        {
            m_health = -1f;
            KillAllFeedingLinks();
        }
        NotifyStateUpdated();
    }

    /// <summary>
    /// First shrinks every partly infected link. Then, for up to five passes while the location
    /// still has a zompod distance, it shrinks links to neighbours at the same or smaller distance
    /// and tells the controller. Finally it removes the nodes from every link. Shrinking only ever
    /// lowers targets, so repeated passes never raise a link.
    /// </summary>
    private void KillAllFeedingLinks()
    {
        foreach (GlobeLocationLinkData link in m_linksA)
        {
            if (!link.IsFullyInfected())
            {
                ReduceLinkToSmallInfection(link);
            }            
        }
        foreach (GlobeLocationLinkData link in m_linksB)
        {
            if (!link.IsFullyInfected())
            {
                ReduceLinkToSmallInfection(link);
            }
        }

        // The loop ends after five passes or once the distance returns to NOT_ATTACHED; nothing
        // inside the loop resets the distance directly.
        for (int i = 0; IsLinkedToZomPod() && i < 5; i++)
        {
            int myDist = GetZomPodDistance();
            foreach (GlobeLocationLinkData link in m_linksA)
            {
                if (myDist >= link.GetLocationB().GetZomPodDistance())
                {
                    ReduceLinkToSmallInfection(link);
                }
            }
            foreach (GlobeLocationLinkData link in m_linksB)
            {
                if (myDist >= link.GetLocationA().GetZomPodDistance())
                {
                    ReduceLinkToSmallInfection(link);
                }
            }
            OutbreakDataController.Instance().InfectionStateChanged();
        }
        KillAllInfectionNodes();
        NotifyStateUpdated();
    }

    /// <summary>
    /// Only lowers the link's targets: this location's end becomes a random 0.1 to 0.2, and the
    /// neighbour's end a random 0.1 to 0.3, each capped by its current target. A current target of
    /// 0.15 at this end therefore stays at most 0.15.
    /// </summary>
    private void ReduceLinkToSmallInfection(GlobeLocationLinkData link)
    {
        float linkA = UnityEngine.Random.Range(0.1f, 0.2f);
        float linkB = UnityEngine.Random.Range(0.1f, 0.3f);
        if(link.GetLocationA() == this)
        {
            link.SetTargetInfectionA(Mathf.Min(linkA, link.GetTargetSpreadFromA()));
            link.SetTargetInfectionB(Mathf.Min(linkB, link.GetTargetSpreadFromB()));
        }
        else
        {
            link.SetTargetInfectionB(Mathf.Min(linkA, link.GetTargetSpreadFromB()));
            link.SetTargetInfectionA(Mathf.Min(linkB, link.GetTargetSpreadFromA()));
        }
    }
    
    public void ProtectionMissionFinished()
    {
        m_protectionMissionSpecIndex = -1;
        NotifyStateUpdated();
    }

    public int GetProtectionMissionSpecIndex()
    {
        return m_protectionMissionSpecIndex;
    }

    /// <summary>
    /// Stops any outbreak before clearing infection, then zeroes the population and sets the nuked
    /// flag, which keeps IsSaved false even with no infection.
    /// </summary>
    public void Nuke()
    {
        if (IsOutbreakInProgress())
        {
            StopOutbreak();
        }

        SetInfectionLevelFromMission(0f);
        SetCurrentPopulation(0f);
        m_nuked = true;
    }

    /// <summary>
    /// Registers or unregisters the location with the controller as a zompod; clearing the flag
    /// also stops any outbreak.
    /// </summary>
    private void SetZomPod(bool toggle)
    {
        m_isZompod = toggle;
        if (m_isZompod)
        {
			OutbreakDataController.Instance().AddZompodLocation(this);
        }
        else
        {
            StopOutbreak();
			OutbreakDataController.Instance().RemoveZompodLocation(this);
        }

    }

    /// <summary>
    /// Only raises the flag; the signals go out at the end of ApplyTimeLapse.
    /// </summary>
    private void NotifyStateUpdated()
    {
        m_stateDirty = true;
    }
}
