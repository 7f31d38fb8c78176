/*
 * Spawns protection missions on a timer of campaign hours, funded by credit and research pots that
 * fill as the campaign proportion advances. Each due check either waits when too many missions are
 * active, or creates a mission paid for with the whole of both pots once they are big enough.
 * Otherwise it retries shortly after.
 */
using UnityEngine;

public class ProtectionMissionControl : MonoBehaviour {

    public ResourceAllocationPot m_creditsPot = new ResourceAllocationPot();
    public NormalisedAnimationCurve m_creditsForMission = new NormalisedAnimationCurve();
    public ResourceAllocationPot m_researchPot = new ResourceAllocationPot();
    public NormalisedAnimationCurve m_researchForMission = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_protectHours = new NormalisedAnimationCurve();

    public float m_firstMissionHour = 0.4f;
    public float m_minHoursBetweenMissions = 1.0f;
    public float m_maxHoursBetweenMissions = 2.0f;
    public int m_maxNumActiveMissions = 4;

    /// <summary>
    /// This starting value is replaced by m_firstMissionHour in StartCampaign and by the saved
    /// value on load.
    /// </summary>
    float m_nextMissionHour = 0.5f;

    public void StartCampaign()
    {
        m_nextMissionHour = m_firstMissionHour;
        m_creditsPot.Reset();
        m_researchPot.Reset();
    }

    void OnSerialise(HashTableSerialiser profile)
    {
        profile.Push("ProtectionMissionControl");
        profile.Serialise("m_nextMissionHour", ref m_nextMissionHour);
        m_creditsPot.Serialise("creditsPot", profile);
        m_researchPot.Serialise("researchPot", profile);
        profile.Pop();
    }

    void OnApplyTimeLapse(float dt)
    {
        float hoursPassed = MathUtils.SecondsToHours(TimeData.Instance().GetTimePassed());
        // The pots are sampled only when a check is due, which is fine because Update releases the
        // full curve increase since the last sample.
        if (hoursPassed > m_nextMissionHour)
        {
            GlobeProtectionMissionDataController controller = GlobeProtectionMissionDataController.Instance();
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
            // One resource must exceed its full mission cost and the other must exceed half of its
            // own. For example, credits of 120 against a cost of 100 and research of 30 against a
            // cost of 50 pass, because 30 > 25.
            if ((numCreditsAvailable > creditsForMission && numResearchAvailable > (researchForMission * 0.5f))
                || (numResearchAvailable > researchForMission && numCreditsAvailable > (creditsForMission * 0.5f)))
            {
                float hours = Mathf.Floor(m_protectHours.Evaluate(currentNormalisedTime));
                // The mission gets the whole of both pots as its reward, truncated to integers.
                // The protection length is the curve value rounded down to whole hours.
                if (controller.CreateMission(hours, (int)numCreditsAvailable, (int)numResearchAvailable))
                {
                    // The untruncated amounts are spent, so both pots drop to zero, including
                    // their fractional parts.
                    m_creditsPot.Spend(numCreditsAvailable);
                    m_researchPot.Spend(numResearchAvailable);
                    m_nextMissionHour = hoursPassed + Random.Range(m_minHoursBetweenMissions, m_maxHoursBetweenMissions);
                }
                else
                {
                    // A failed creation retries in half an hour. Pots that are too small to fund a
                    // mission retry sooner, after a tenth of an hour.
                    m_nextMissionHour = hoursPassed + 0.5f;
                }
            }
            else
            {
                m_nextMissionHour = hoursPassed + 0.1f;
            }
        }
    }
}
