/*
 * Turns the credit and research budgets released over campaign time into whole pickup counts for a
 * mission, one static instance serving callers. Each call samples its pot at the current campaign
 * proportion, converts the pot's amount into pickups, caps the count and spends only what the
 * pickups cost, so leftovers carry to later missions. StartCampaign clears both pots, and
 * OnSerialise saves them under their own keys.
 */
using UnityEngine;

public class MissionPickupControl : MonoBehaviour {

    public ResourceAllocationPot m_creditsPot = new ResourceAllocationPot();
    public ResourceAllocationPot m_researchPot = new ResourceAllocationPot();
    public int m_maxCreditPickupsPerMission = 4;
    public int m_maxResearchPickupsPerMission = 3;

    private static MissionPickupControl g_instance = null;
    public static MissionPickupControl Instance()
    {
        return g_instance;
    }

	// Use this for initialization
	void Awake () {
        // The last component to wake becomes the instance; Instance() returns null before any
        // Awake has run.
        g_instance = this;
	}

    public void StartCampaign()
    {
        m_creditsPot.Reset();
        m_researchPot.Reset();
    }
	
    void OnSerialise(HashTableSerialiser profile)
    {
        profile.Push("MissionPickupControl");
        m_creditsPot.Serialise("creditsPot", profile);
        m_researchPot.Serialise("researchPot", profile);
        profile.Pop();
    }

    public int GetNumCreditPickups()
    {
        float currentNormalisedTime = TimeData.Instance().GetMaxTimeProportion();
        float numAvailablePickups = m_creditsPot.Update(currentNormalisedTime);
        // The pot holds an amount of credits, not a count. For example, a pot of 250 with 60
        // credits per pickup gives FloorToInt(4.17) = 4 pickups.
        int actualNumPickups = Mathf.FloorToInt(numAvailablePickups / MetaGameParams.Instance().m_creditsPerPickup);
        actualNumPickups = Mathf.Min(actualNumPickups, m_maxCreditPickupsPerMission);
        // Only the cost of the pickups handed out is spent. In the example 240 is removed and 10
        // stays in the pot, and amounts above the cap also stay for later missions.
        m_creditsPot.Spend(actualNumPickups * MetaGameParams.Instance().m_creditsPerPickup);
        return actualNumPickups;
    }

    public int GetNumResearchPickups()
    {
        float currentNormalisedTime = TimeData.Instance().GetMaxTimeProportion();
        float numAvailablePickups = m_researchPot.Update(currentNormalisedTime);
        int actualNumPickups = Mathf.FloorToInt(numAvailablePickups / MetaGameParams.Instance().m_researchPointsPerPickup);
        actualNumPickups = Mathf.Min(actualNumPickups, m_maxResearchPickupsPerMission);
        m_researchPot.Spend(actualNumPickups * MetaGameParams.Instance().m_researchPointsPerPickup);
        return actualNumPickups;
    }
}
