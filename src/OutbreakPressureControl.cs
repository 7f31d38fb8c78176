/*
 * Schedules the outbreak waves that follow each destroyed meteor. OnMeteorDestroyed adds counts of
 * potential outbreaks and full outbreaks to create, and OnApplyTimeLapse spends them one move at a
 * time once the next-move time has passed. Each move picks a target and a kind of boost in
 * ApplyPressure. IncreaseLocationOutbreakLevel then marks that target as the hit location, and
 * UpdateHitLocation feeds it outbreak level over ten seconds of time lapse. No new move starts
 * while a hit location is set. The current meteor parameter set is also copied into the shared
 * ZompodParams whenever the parameter index changes or a profile loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutbreakPressureControl : MonoBehaviour {
	
    [System.Serializable]
    public class BoostPotentialOutbreakScore
    {
        public NormalisedAnimationCurve m_outbreakLevel = new NormalisedAnimationCurve();
        public NormalisedAnimationCurve m_populationLevel = new NormalisedAnimationCurve();
        public NormalisedAnimationCurve m_distanceToMeteorScore = new NormalisedAnimationCurve();

        /// <summary>
        /// Scores every city by the angle between its position vector and the last epicentre
        /// meteor's, mapped through the distance curve. LocationScoreTools then reduces the list
        /// using a 0.9 threshold, and one survivor is picked uniformly. The list is passed by ref,
        /// so the caller's list is the one reduced.
        /// </summary>
        private GlobeLocationData PickCityCloseToLastMeteor(ref List<GlobeLocationData> locations)
        {
            GlobeMeteorLocationData lastMeteorData = OutbreakDataController.Instance().GetLastEpicentreMeteor();
            foreach (GlobeLocationData locationData in locations)
            {
                //First calculate how close this city is to the cause of the last spike
                float angleToMeteor = Vector3.Angle(lastMeteorData.transform.position, locationData.transform.position);
                float distanceScore = m_distanceToMeteorScore.Evaluate(angleToMeteor);
                locationData.SetSortScore(distanceScore);
            }

            LocationScoreTools.ReduceToGoodScores(ref locations, 0.9f);

            //Then pick from this group
            int index = Random.Range(0, locations.Count);
            return locations[index];
        }

        /// <summary>
        /// Picks a potential outbreak at random, weighted by its outbreak level, then starts its
        /// outbreak. For example, levels 0.2, 0.5 and 0.3 give a total of 1.0. A roll of 0.6
        /// exceeds 0.2, so 0.2 is subtracted, and the remaining 0.4 is within 0.5, so the second
        /// city is chosen.
        /// </summary>
        public GlobeLocationData BoostPotentialOutbreak()
        {
            OutbreakDataController controller = OutbreakDataController.Instance();
            List<GlobeLocationData> locations = controller.GetPotentialOutbreakLocations();

            float totalScore = 0;
            foreach (GlobeLocationData locationData in locations)
            {
                totalScore += locationData.GetOutbreakLevel();
            }
            float rand = Random.Range(0, totalScore);

            foreach (GlobeLocationData locationData in locations)
            {
                if (rand <= locationData.GetOutbreakLevel())
                {
                    ApplyEffect(locationData);
                    return locationData;
                }
                rand -= locationData.GetOutbreakLevel();
            }
            // This fallback is reached only when no city's level covers the roll, and it boosts
            // the first city in the list.
            Debug.LogError("Couldn't choose potential outbreak to boost");
            ApplyEffect(locations[0]);
            return locations[0];
        }

        private void ApplyEffect(GlobeLocationData location)
        {
            location.StartOutbreak();
        }
    };

    [System.Serializable]
    public class CreatePotentialOutbreakScore
    {
        public GlobeLocationData CreatePotentialOutbreak()
        {
            // The creator component is looked up on the pressure controller's own GameObject, so
            // PotentialOutbreakControl must sit alongside it.
            PotentialOutbreakControl poc = OutbreakPressureControl.Instance().GetComponent<PotentialOutbreakControl>();
            GlobeLocationData locationData = poc.CreatePotentialOutbreak();
            return locationData;
        }
    };

    [System.Serializable]
    public class MeteorParams
    {
        /// <summary>
        /// Hidden because UpdateParams overwrites it from the two outbreak counts every time it
        /// runs.
        /// </summary>
        [HideInInspector]
        public float m_pressureToAdd = 0.1f;

        public int m_numPotentialOutbreaks = 2;
        public int m_numOutbreaks = 1;

        public float m_doomsdayDaysToAdd = 1;

        public float m_outbreakSpread = 3.0f;
        public float m_outbreakNodeSpeed = 0.5f;

        public float m_secondaryOutbreakSpread = 1.0f;
        public float m_nodeSpeed = 0.1f;
    }

    /// <summary>
    /// The pressure one outbreak adds, 0.05. Pressure levels are multiples of it, and a single move
    /// drains exactly this amount.
    /// </summary>
    private const float PERCENTAGE_PER_TURN = 5.0f / (100.0f);//Per 10 seconds

    public NormalisedAnimationCurve m_infectionsToMinutesBetweenMoves = new NormalisedAnimationCurve();
    public CreatePotentialOutbreakScore m_createPotentialOutbreak = new CreatePotentialOutbreakScore();
    public BoostPotentialOutbreakScore m_boostPotentialOutbreak = new BoostPotentialOutbreakScore();

    public MeteorParams[] m_meteorParams;

    private static OutbreakPressureControl g_instance = null;
    public static OutbreakPressureControl Instance()
    {
        return g_instance;
    }

    private float m_timeOfNextMove;
    /// <summary>
    /// A value of -1 marks that no move has finished yet, so the 45-minute idle test in
    /// ApplyPressure sees a large gap.
    /// </summary>
    private float m_timeOfLastMove = -1;
    /// <summary>
    /// Index into m_meteorParams. It equals the destroyed-meteor count minus one, clamped to the
    /// array.
    /// </summary>
    private int m_currentParamIndex;

    private GlobeLocationData m_hitLocation;
    private int m_potentialOutbreaksToCreate;
    private int m_outbreaksToCreate;
    private float m_pressureBeingSpent;
    private float m_outbreakLevelToAdd;

    /// <summary>
    /// Seconds of time lapse over which a move's pressure and outbreak level are fed into the hit
    /// location.
    /// </summary>
    private const float TIME_APPLY_PRESSURE = 10.0f;
    private const float TIME_APPLY_PRESSURE_RECIP = 1.0f / TIME_APPLY_PRESSURE;

    void Awake()
    {
        g_instance = this;
        SigslotController.RegisterSlot(this, "OnMeteorDestroyed");
    }
    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnMeteorDestroyed");
    }

    public void StartCampaign()
    {
        // The first move waits five minutes of campaign time.
        m_timeOfNextMove = MathUtils.MinutesToSeconds(5.0f);
        m_timeOfLastMove = -1;
        m_currentParamIndex = 0;
        UpdateParams();
    }
    void OnSerialise(HashTableSerialiser profile)
    {
        profile.Serialise("m_timeOfNextMove", ref m_timeOfNextMove);
        profile.Serialise("m_timeOfLastMove", ref m_timeOfLastMove);
        profile.Serialise("m_currentParamIndex", ref m_currentParamIndex);

        profile.Serialise("m_potentialOutbreaksToCreate", ref m_potentialOutbreaksToCreate);
        // The count is stored under the key "m_zompodsToCreate", so loading an existing profile
        // depends on that key staying as it is.
        profile.Serialise("m_zompodsToCreate", ref m_outbreaksToCreate);
        profile.Serialise("m_pressureBeingSpent", ref m_pressureBeingSpent);

        if (profile.IsReading())
        {
            // An ID of -1 is written when there is no hit location. On reading, the ID is resolved
            // through GlobeDataController, so the location data must already exist when a profile
            // loads.
            int locationID = -1;
            profile.Serialise("hitLocation", ref locationID);
            m_hitLocation = GlobeDataController.Instance().GetLocationData(locationID);
        }
        else
        {
            int locationID = -1;
            if (m_hitLocation != null)
            {
                locationID = m_hitLocation.GetID();
            }
            profile.Serialise("hitLocation", ref locationID);
        }

        // Reapplied after load so ZompodParams matches the restored index.
        UpdateParams();
    }

    void OnMeteorDestroyed(GlobeMeteorLocationData data)
    {
        // This handler runs after the destroyed count has gone up, so the index lands on the
        // meteor just destroyed. With the first meteor destroyed, the count is 1 and the index is
        // 0.
        CalculateAnUpdateParams();
        MeteorParams meteorParam = m_meteorParams[m_currentParamIndex];
        TimeData.Instance().AddVisualDays(meteorParam.m_doomsdayDaysToAdd);

        // The first move of the new wave comes five seconds after the meteor is destroyed.
        m_timeOfNextMove = TimeData.Instance().GetTimePassed() + 5.0f;

        // Max keeps the new count at least the meteor's own amount when leftover counts have
        // dropped below zero. For example, a leftover of -1 plus 2 gives 1, so the count becomes
        // 2.
        m_potentialOutbreaksToCreate = Mathf.Max(meteorParam.m_numPotentialOutbreaks, m_potentialOutbreaksToCreate + meteorParam.m_numPotentialOutbreaks);
        m_outbreaksToCreate = Mathf.Max(meteorParam.m_numOutbreaks, m_outbreaksToCreate + meteorParam.m_numOutbreaks);
    }

    void CalculateAnUpdateParams()
    {
        m_currentParamIndex = OutbreakDataController.Instance().GetNumDestroyedMeteors() - 1;
        UpdateParams();
    }

    void UpdateParams()
    {
        foreach (MeteorParams meteorParam in m_meteorParams)
        {
            // Each set's pressure is its total outbreak count times 0.05. For example, 2 potential
            // outbreaks and 1 outbreak give 0.15.
            meteorParam.m_pressureToAdd = ((meteorParam.m_numPotentialOutbreaks + meteorParam.m_numOutbreaks) * PERCENTAGE_PER_TURN);
        }
        // Clamped so loaded or counted indices past the last meteor reuse the final parameter set.
        m_currentParamIndex = Mathf.Clamp(m_currentParamIndex, 0, m_meteorParams.Length - 1);

        MeteorParams currentParams = m_meteorParams[m_currentParamIndex];
        ZompodParams zompodParams = OutbreakDataController.Instance().m_zompodParams;

        zompodParams.m_outbreakSpread = currentParams.m_outbreakSpread;
        zompodParams.m_outbreakNodeSpeed = currentParams.m_outbreakNodeSpeed;
        zompodParams.m_secondaryOutbreakSpread = currentParams.m_secondaryOutbreakSpread;
        zompodParams.m_nodeSpeed = currentParams.m_nodeSpeed;
        // Init runs after all four values are copied, so zompods pick up the new spread and speed
        // together.
        zompodParams.Init();
    }

    //------------------------------------------------
    //Return the number of days doomsday will be extended
    //------------------------------------------------
    public float GetMaxDoomsdayDays()
    {
        // Sums every meteor's days, giving the total extension if all meteors are destroyed.
        float numHours = 0;
        foreach (MeteorParams meteorParam in m_meteorParams)
        {
            numHours += meteorParam.m_doomsdayDaysToAdd;
        }

        return numHours;
    }
    //------------------------------------------------
    //Return true if it's okay for the next meteor to be destroyed
    //------------------------------------------------
    public bool CanMeteorBeDestroyed()
    {
        return true;
    }
    //------------------------------------------------
    //Calculate what the stats will be after this currently active meteor is destroyed
    //------------------------------------------------
    public MeteorParams GetNextParams()
    {
        int numDestroyed = OutbreakDataController.Instance().GetNumDestroyedMeteors();
        // With n meteors destroyed, the next destruction makes the current index n. Capping at the
        // last index repeats the final set after the list runs out.
        return m_meteorParams[Mathf.Min(numDestroyed, m_meteorParams.Length - 1)];
    }
    //------------------------------------------------
    //Calculate params for the current state
    //------------------------------------------------
    public MeteorParams GetCurrentParams()
    {
        int numDestroyed = OutbreakDataController.Instance().GetNumDestroyedMeteors() - 1;
        // Uses the same index OnMeteorDestroyed computes. Before any meteor is destroyed it clamps
        // -1 up to the first set.
        return m_meteorParams[Mathf.Clamp(numDestroyed, 0, m_meteorParams.Length - 1)];
    }

    //------------------------------------------------
    //Returns a value between 0..1
    //Returns how close the outbreak is to starting a new wave of outbreaks
    //------------------------------------------------
    public float GetPressureLevel()
    {
        // Queued counts plus whatever is still draining from the current move. For example, 1
        // outbreak and 2 potential outbreaks queued while 0.02 drains gives 0.17.
        return ((m_outbreaksToCreate + m_potentialOutbreaksToCreate) * PERCENTAGE_PER_TURN) + m_pressureBeingSpent;
    }

    //------------------------------------------------
    //Returns true while pressure is being applied to a location
    //------------------------------------------------
    public bool IsApplyingPressure()
    {
        return (m_hitLocation != null);
    }

    //------------------------------------------------
    //Return the city that is being done for
    //------------------------------------------------
    public GlobeLocationData GetHitLocation()
    {
        return m_hitLocation;
    }

    void OnApplyTimeLapse(float dt)
    {
        float realTimePassed = TimeData.Instance().GetTimePassed();
        // A move starts only when pressure is queued, no move is in progress and the scheduled
        // time has passed. Draining the current move continues every call regardless.
        if (GetPressureLevel() > 0 && m_hitLocation == null && realTimePassed > m_timeOfNextMove)
        {
            ApplyPressure();
        }

        UpdateHitLocation(dt);
    }

    //------------------------------------------------
    //Start a potential outbreak before any cities are ready
    //------------------------------------------------
    private bool CreatePotentialOutbreak()
    {
        GlobeLocationData locationData = m_createPotentialOutbreak.CreatePotentialOutbreak();
        if (locationData != null)
        {
            // A new potential outbreak receives 0.25 outbreak level over the pressure window.
            IncreaseLocationOutbreakLevel(locationData, 0.25f);
            // Potential-outbreak credit is spent first. When none remains, an outbreak count is
            // spent instead, and that count can fall below zero.
            if (m_potentialOutbreaksToCreate > 0)
            {
                m_potentialOutbreaksToCreate--;
            }
            else
            {
                m_outbreaksToCreate--;
            }
            return true;
        }
        else
        {
            // When no city could be made a potential outbreak, the next attempt waits ten minutes.
            m_timeOfNextMove = TimeData.Instance().GetTimePassed() + 600.0f;
            return false;
        }
    }
    //------------------------------------------------
    //Start a true outbreak on the best potential outbreak
    //------------------------------------------------
    private void BoostPotentialOutbreak()
    {
        // This kind of move spends an outbreak count first, the reverse of
        // CreatePotentialOutbreak.
        if (m_outbreaksToCreate > 0)
        {
            m_outbreaksToCreate--;
        }
        else
        {
            m_potentialOutbreaksToCreate--;
        }

        GlobeLocationData locationData = m_boostPotentialOutbreak.BoostPotentialOutbreak();
        // The chosen city has already started its outbreak and also receives a full 1.0 of
        // outbreak level over the window.
        IncreaseLocationOutbreakLevel(locationData, 1.0f);
    }
    //------------------------------------------------
    //Start a true outbreak on a random zompod
    //------------------------------------------------
    private void BoostRandomZompod(List<GlobeLocationData> zompods)
    {
        if (m_outbreaksToCreate > 0)
        {
            m_outbreaksToCreate--;
        }
        else
        {
            m_potentialOutbreaksToCreate--;
        }

        int makeOutbreakIndex = Random.Range(0, zompods.Count);
        // A zompod's outbreak is started directly. Passing zero level still sets the hit location,
        // so the ten-second window blocks further moves and sends the pressure signal.
        zompods[makeOutbreakIndex].StartOutbreak();
        IncreaseLocationOutbreakLevel(zompods[makeOutbreakIndex], 0.0f);
    }
    //------------------------------------------------
    //Start an outbreak on the oldest running zompod
    //------------------------------------------------
    private bool BoostOldestZompod()
    {
        GlobeLocationData locationData = GetOldestOutbreakingZompod();
        if (locationData != null)
        {
            // This is the zompod with the longest gap since its last outbreak, so when it is under
            // ten minutes every zompod is, and nothing is boosted.
            if (locationData.GetTimeSinceLastOutbreak() < 600.0f) return false;

            if (m_outbreaksToCreate > 0)
            {
                m_outbreaksToCreate--;
            }
            else
            {
                m_potentialOutbreaksToCreate--;
            }
            locationData.StartOutbreak();
            IncreaseLocationOutbreakLevel(locationData, 0.0f);
            return true;
        }
        return false;
    }
    //------------------------------------------------
    //Each time this gets hit, apply the pressure to 
    //some random thing that doesn't have an outbreak yet
    //------------------------------------------------
    private void ApplyPressure()
    {
        OutbreakDataController outbreakController = OutbreakDataController.Instance();
        int numOutbreaks = outbreakController.GetNumZomPods();
        int numPotentialOutbreaks = outbreakController.GetNumPotentialOutbreakLocations();
        // With no zompods or potential outbreaks on the globe, creating a potential outbreak is
        // the only possible move.
        if (numPotentialOutbreaks == 0 && numOutbreaks == 0)
        {
            CreatePotentialOutbreak();
        }
        else
        {
            if (m_outbreaksToCreate == 0)
            {
                CreatePotentialOutbreak();
            }
            else
            {
                List<GlobeLocationData> zompodData = outbreakController.GetZompodLocations();//List of cities with zompods
                List<GlobeLocationData> validZompods = new List<GlobeLocationData>(16);//List of zompods who have been around for at least half an hour
                foreach (GlobeLocationData data in zompodData)
                {
                    // 30 * 60 seconds, so only zompods idle for more than half an hour can be
                    // boosted.
                    if (data.GetTimeSinceLastOutbreak() > 30 * 60)
                    {
                        validZompods.Add(data);
                    }
                }

                // These three values are weights for a roll. For example, 1 outbreak to create, 2
                // valid zompods, 3 potential outbreaks and 1 potential to create give 2, 15 and
                // 10. That is a range of 27, where rolls 0–1 boost a zompod, 2–16 boost a
                // potential outbreak and 17–26 create one.
                int numValidZompods = m_outbreaksToCreate * validZompods.Count;
                int numBoostablePotentialOutbreaks = m_outbreaksToCreate * numPotentialOutbreaks * 5;
                int numCreatablePotentialOutbreaks = m_potentialOutbreaksToCreate * 10;

                // Unity's integer Random.Range excludes the maximum. When all weights are zero it
                // returns 0, and the roll falls through every band to the fallback below.
                int rand = Random.Range(0, numValidZompods + numBoostablePotentialOutbreaks + numCreatablePotentialOutbreaks);
                if (rand < numValidZompods)
                {
                    BoostRandomZompod(validZompods);
                }
                else
                {
                    rand -= numValidZompods;
                    if (rand < numBoostablePotentialOutbreaks)
                    {
                        BoostPotentialOutbreak();
                    }
                    else
                    {
                        rand -= numBoostablePotentialOutbreaks;
                        if (rand < numCreatablePotentialOutbreaks)
                        {
                            CreatePotentialOutbreak();
                        }
                        else
                        {
                            // && binds before ||. The fallback acts either on the last meteor with
                            // under 90 minutes to doomsday, or after more than 45 minutes since
                            // the last move finished.
                            if (IsLastMeteor() && TimeData.Instance().GetTimeToDoomsday() < 90 * 60
                                || TimeData.Instance().GetTimePassed() - m_timeOfLastMove > (45 * 60))
                            {
                                // A two-minute retry is set first. A successful boost resets it,
                                // and a failed CreatePotentialOutbreak overwrites it with a
                                // ten-minute wait.
                                m_timeOfNextMove = TimeData.Instance().GetTimePassed() + (2 * 60);
                                // With outbreaks owed, the oldest zompod is tried before a new
                                // potential outbreak. Otherwise the order is reversed.
                                if (m_outbreaksToCreate > 0)
                                {
                                    if (BoostOldestZompod())
                                    {
                                        return;
                                    }
                                    else if (CreatePotentialOutbreak())
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    if (CreatePotentialOutbreak())
                                    {
                                        return;
                                    }
                                    else if (BoostOldestZompod())
                                    {
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise nothing happens, and the queued counts wait ten
                                // minutes for the next try.
                                m_timeOfNextMove = TimeData.Instance().GetTimePassed() + 600.0f;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    private GlobeLocationData GetOldestOutbreakingZompod()
    {
        List<GlobeLocationData> zompods = OutbreakDataController.Instance().GetZompodLocations();
        GlobeLocationData bestCandidate = null;
        foreach (GlobeLocationData location in zompods)
        {
            // The strict comparison keeps the earliest zompod in the list when gaps tie. The
            // result is null when there are no zompods.
            if (bestCandidate == null || bestCandidate.GetTimeSinceLastOutbreak() < location.GetTimeSinceLastOutbreak())
            {
                bestCandidate = location;
            }
        }
        return bestCandidate;
    }
    //------------------------------------------------
    //Start a new outbreak at this location 
    //------------------------------------------------
    private void IncreaseLocationOutbreakLevel(GlobeLocationData location, float outbreakLevelToAdd)
    {
        m_hitLocation = location;
        m_pressureBeingSpent = PERCENTAGE_PER_TURN;
        m_outbreakLevelToAdd = outbreakLevelToAdd;
        // Setting the time to now has no effect while the hit location is set. SetNextMoveTime
        // replaces it when the window ends.
        m_timeOfNextMove = TimeData.Instance().GetTimePassed();

        SigslotController.SendSignal("OnOutbreakPressure", location);
    }

    //------------------------------------------------
    //Update the value that has been set to apply this increase
    //------------------------------------------------
    private void UpdateHitLocation(float dt)
    {
        if (m_hitLocation == null) return;

        // The fraction of the ten-second window this step covers. For example, dt = 1 gives 0.1,
        // which drains 0.005 of pressure and adds a tenth of the level. After ten seconds in total
        // the pressure reaches zero and the full level has been added.
        float proportion = TIME_APPLY_PRESSURE_RECIP * dt;
        m_pressureBeingSpent -= PERCENTAGE_PER_TURN * proportion;
        m_hitLocation.IncreaseOutbreakLevel(m_outbreakLevelToAdd * proportion);

        if (m_pressureBeingSpent <= float.Epsilon)
        {
            m_hitLocation = null;
            m_pressureBeingSpent = 0;
            // The next move is scheduled from the end of this window, not from its start.
            SetNextMoveTime();
            m_timeOfLastMove = TimeData.Instance().GetTimePassed();

            if (IsLastMeteor() && m_outbreaksToCreate == 0 && m_potentialOutbreaksToCreate == 0)
            {
                //We've run out, send the remaining potential outbreaks to be starting, so the game can be over
                List<GlobeLocationData> potentialOutbreaks = OutbreakDataController.Instance().GetPotentialOutbreakLocations();
                foreach (GlobeLocationData location in potentialOutbreaks)
                {
                    location.StartOutbreak();
                }
            }
        }
    }

    /// <summary>
    /// True once the parameter index reaches the last meteor set, including indices clamped there.
    /// </summary>
    private bool IsLastMeteor()
    {
        return m_currentParamIndex >= (m_meteorParams.Length - 1);
    }

    private void SetNextMoveTime()
    {
        if (IsLastMeteor())
        {
            // On the last meteor, moves come every 60 seconds. Before that, the gap in minutes is
            // read from the curve using the count of linked infections.
            m_timeOfNextMove = 60.0f;
        }
        else
        {
            int numZompods = GlobeDataController.Instance().GetNumLinkedInfections();
            m_timeOfNextMove = MathUtils.MinutesToSeconds(m_infectionsToMinutesBetweenMoves.Evaluate(numZompods));
        }

        m_timeOfNextMove += TimeData.Instance().GetTimePassed();
    }
}
