/*
 * Spawns two kinds of side mission on hour-based timers. Unlock missions come from
 * GlobeSideMissionDataController's queue. Resource missions are paid for from credit and research
 * pots and can carry one extra equipment instance. Resource missions appear only once a
 * "Littlebird" helicopter is owned. Both timers and both pots are reset by StartCampaign and saved
 * by OnSerialise.
 */
using UnityEngine;
using System.Collections.Generic;

public class SideMissionControl : MonoBehaviour {

    [System.Serializable]
    public class InventoryUnlock
    {
        public string m_equipID = string.Empty;
        /// <summary>
        /// The value for the destroyed-meteor count is read. Counts past the end reuse the final
        /// entry, so with three entries and five meteors destroyed index 2 is used.
        /// </summary>
        public int[] m_maxInstancesPerMeteor; //how many additional instances can we have up to each meteor
        public int GetMaxInstances( int numMeteors )
        {
            return m_maxInstancesPerMeteor[Mathf.Min(numMeteors, m_maxInstancesPerMeteor.Length-1)];
        }
    }

    /// <summary>
    /// Checked in order, and only the first unlock that still has room is offered.
    /// </summary>
    public InventoryUnlock[] m_inventoryUnlocks;
    public ResourceAllocationPot m_creditsPot = new ResourceAllocationPot();
    public NormalisedAnimationCurve m_creditsForMission = new NormalisedAnimationCurve();
    public ResourceAllocationPot m_researchPot = new ResourceAllocationPot();
    public NormalisedAnimationCurve m_researchForMission = new NormalisedAnimationCurve();

    public float m_minHoursBetweenUnlockMissions = 0.5f;
    public int m_maxNumActiveUnlockMissions = 2;
    /// <summary>
    /// Zero makes the first unlock check happen as soon as any time has passed.
    /// </summary>
    float m_nextUnlockHour = 0;

    public float m_firstMissionHour = 0.25f;
    public float m_minHoursBetweenMissions = 0.5f;
    public int m_maxNumActiveMissions = 4;
    float m_nextMissionHour = 0.25f;

    void Start () {
	
	}

    public void StartCampaign()
    {
        m_nextMissionHour = m_firstMissionHour;
        m_nextUnlockHour = 0;
        m_creditsPot.Reset();
        m_researchPot.Reset();
    }

    void OnSerialise(HashTableSerialiser profile)
    {
        profile.Push("SideMissionControl");
        profile.Serialise("m_nextMissionHour", ref m_nextMissionHour);
        profile.Serialise("m_nextUnlockHour", ref m_nextUnlockHour);

        m_creditsPot.Serialise("creditsPot", profile);
        m_researchPot.Serialise("researchPot", profile);
        profile.Pop();
    }

    //Get the inventory unlocks that can currently be used
    public List<MissionRewards.InventoryUnlock> GetInventoryUnlocks()
    {
        GlobeSideMissionDataController controller = GlobeSideMissionDataController.Instance();
        EquipmentDatabase database = EquipmentDatabase.Instance();

        //iterate through exisitng missions for how many instances these equipment exist
        Dictionary<string, int> numInstances = new Dictionary<string, int>(16);
        // Tallies, per equipment ID, the instances already promised by active missions, so the
        // same allowance is not offered twice.
        for (int missionIndex = 0; missionIndex < controller.GetNumActiveMissions(); missionIndex++)
        {
            GlobeSideMissionData mission = controller.GetActiveMission(missionIndex);
            List<MissionRewards.InventoryUnlock> missionUnlocks = mission.m_rewards.GetInventoryUnlocks();
            foreach (MissionRewards.InventoryUnlock unlock in missionUnlocks)
            {
                int previousInstances = 0;
                if (numInstances.TryGetValue(unlock.m_equipID, out previousInstances ))
                {
                    previousInstances += unlock.m_instances;
                }
                else
                {
                    previousInstances += unlock.m_instances;
                }

                numInstances[unlock.m_equipID] = previousInstances;
            }
        }

        //Lets first see if there are any unlocks that can be used
        int numDestroyed = OutbreakDataController.Instance().GetNumDestroyedMeteors();
        List<MissionRewards.InventoryUnlock> unlocksToReward = new List<MissionRewards.InventoryUnlock>(1);
        // An unlock can be offered only for owned equipment whose per-meteor maximum is above its
        // default. The room left is that excess minus what missions already promise. For example,
        // a maximum of 3 and a default of 1 leave 2. With 1 already promised, 1 can be offered.
        foreach (InventoryUnlock unlock in m_inventoryUnlocks)
        {
            if (database.IsOwned(unlock.m_equipID))
            {
                Equipment equipmentToUnlock = database.FindEquipment(unlock.m_equipID);
                int maxInstances = unlock.GetMaxInstances(numDestroyed);
                int defaultMaxInstances = equipmentToUnlock.GetMaxAllowedInstances();
                if (maxInstances > defaultMaxInstances)
                {
                    int difference = maxInstances - defaultMaxInstances;
                    int missionInstances = 0;
                    if (numInstances.TryGetValue(unlock.m_equipID, out missionInstances))
                    {
                        difference -= missionInstances;
                    }
                    if (difference > 0)
                    {
                        unlocksToReward.Add(new MissionRewards.InventoryUnlock(unlock.m_equipID, difference));
                        // The loop stops at the first unlock with room left, so the list holds at
                        // most one entry.
                        break;
                    }
                }
            }
        }

        if( unlocksToReward.Count == 0 )
        {
            // Null rather than an empty list signals that there is nothing to add. It is passed
            // as-is to CreateResourceMission.
            return null;
        }
        else
        {
            // Each mission grants at most one instance, even when more room remains.
            unlocksToReward[0].m_instances = Mathf.Min(unlocksToReward[0].m_instances, 1);
            return unlocksToReward;
        }
    }

    void OnApplyTimeLapse(float dt)
    {
        GlobeSideMissionDataController controller = GlobeSideMissionDataController.Instance();

        float hoursPassed = MathUtils.SecondsToHours(TimeData.Instance().GetTimePassed());
        // Unlock missions run on their own timer, checked before the helicopter gate, so they keep
        // appearing without a Littlebird.
        if (hoursPassed > m_nextUnlockHour)
        {
            if (controller.GetNumActiveUnlockMissions() < m_maxNumActiveUnlockMissions) 
            {
                GlobeSideMissionData locationData = controller.GetNextAvailableUnlockMission();
                if (locationData != null)
                {
                    Debug.LogWarning("TODO - Set infection level on side mission");
                    if (controller.CreateUnlockMission(locationData))
                    {
                        m_nextUnlockHour = hoursPassed + m_minHoursBetweenUnlockMissions;
                        return;
                    }
                }
                // No unlock mission was available, or creation failed, so it retries after 0.01
                // hours, which is 36 seconds.
                m_nextUnlockHour = hoursPassed + 0.01f;
            }
            else
            {
                m_nextUnlockHour = hoursPassed + m_minHoursBetweenUnlockMissions;
            }
        }

        // Without a Littlebird helicopter no resource mission is scheduled, and the pots are not
        // sampled.
        if (HelicopterDataController.Instance().GetInstancesOfHelicopterType("Littlebird") == 0)
        {
            return;
        }

        if (hoursPassed > m_nextMissionHour)
        {
            if (controller.GetNumActiveMissions() >= m_maxNumActiveMissions)
            {
                m_nextMissionHour = hoursPassed + m_minHoursBetweenMissions;
                return;
            }

            float currentNormalisedTime = TimeData.Instance().GetMaxTimeProportion();
            float numCreditsAvailable = m_creditsPot.Update(currentNormalisedTime);
            float numResearchAvailable = m_researchPot.Update(currentNormalisedTime);

            float creditsForMission = m_creditsForMission.Evaluate(currentNormalisedTime);
            float researchForMission = m_researchForMission.Evaluate(currentNormalisedTime);
            // Each resource is compared by how many missions' worth it holds, and the more
            // plentiful one pays the main reward.
            float currentCreditsRatio = numCreditsAvailable / creditsForMission;
            float currentResearchRatio = numResearchAvailable / researchForMission;

            // For example, credits of 150 against a cost of 100 give a ratio of 1.5. Research of
            // 40 against 80 gives 0.5. Credits win, and the research added is min(40, 40 × 0.2) =
            // 8.
            if (numCreditsAvailable > creditsForMission && currentCreditsRatio > currentResearchRatio)
            {
                float researchToAdd = Mathf.Min(researchForMission * 0.5f, numResearchAvailable * 0.2f);
                // Only the mission cost is spent, not the whole pot, so any surplus stays for
                // later missions.
                if (controller.CreateResourceMission((int)creditsForMission, (int)researchToAdd, GetInventoryUnlocks()))
                {
                    m_creditsPot.Spend(creditsForMission);
                    m_researchPot.Spend(researchToAdd);
                    m_nextMissionHour = hoursPassed + m_minHoursBetweenMissions;
                }
            }
            else if (numResearchAvailable > researchForMission)
            {
                float creditsToAdd = Mathf.Min(creditsForMission * 0.5f, numCreditsAvailable * 0.2f);
                if (controller.CreateResourceMission((int)creditsToAdd, (int)researchForMission, GetInventoryUnlocks()))
                {
                    m_creditsPot.Spend(creditsToAdd);
                    m_researchPot.Spend(researchForMission);
                    m_nextMissionHour = hoursPassed + m_minHoursBetweenMissions;
                }
            }
            else
            {
                // Neither pot can cover a mission yet, so it checks again after a tenth of an
                // hour.
                m_nextMissionHour = hoursPassed + 0.1f;
            }

        }
    }
}
