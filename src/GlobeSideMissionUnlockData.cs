/*
 * Holds optional thresholds that gate an unlock side mission: elapsed time, helicopter count,
 * destroyed meteors, zompods with infected links and unlinked infections.
 */
using UnityEngine;

public class GlobeSideMissionUnlockData : MonoBehaviour
{
    public int m_numHelicopters = 0;
    public int m_numFeedingZompods = 0;
    public int m_numDestroyedMeteors = 0;
    public int m_numDyingInfections = 0;
    public float m_minHoursPassed = 0;

    /// <summary>
    /// Any threshold of zero or less is skipped, and every set threshold must be met. For example,
    /// m_minHoursPassed of 2 requires elapsed time of at least two hours once converted to seconds,
    /// and with all fields zero this always returns true.
    /// </summary>
    public bool IsAvailable()
    {
        var outbreakDB = OutbreakDataController.Instance();
        if (m_minHoursPassed > 0)
        {
            if (TimeData.Instance().GetTimePassed() < MathUtils.HoursToSeconds(m_minHoursPassed))
            {
                return false;
            }
        }

        if (m_numHelicopters > 0)
        {
            if (HelicopterDataController.Instance().GetNumHelicopters() < m_numHelicopters)
            {
                return false;
            }
        }

        if (m_numDestroyedMeteors > 0)
        {
            if (outbreakDB.GetNumDestroyedMeteors() < m_numDestroyedMeteors)
            {
                return false;
            }
        }

        if (m_numFeedingZompods > 0)
        {
            if (outbreakDB.GetNumZompodsWithInfectedLinks() < m_numFeedingZompods)
            {
                return false;
            }
        }

        if (m_numDyingInfections > 0)
        {
            if (outbreakDB.GetNumUnlinkedInfections() < m_numDyingInfections)
            {
                return false;
            }
        }

        return true;
    }
}
