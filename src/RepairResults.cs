/*
 * Reports a repair mission through ModeResults as installations repaired out of installations
 * present. Repairing any installation earns GOLD, and the reward scales with the repaired
 * fraction. ApplyResults does nothing, so no state is written back when the mission ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepairResults : ModeResults
{
    public int m_numInstallations;
    public int m_numRepaired;
    private string[] m_panels = new string[] { "RepairResults" };

    public RepairResults(int numRepaired, int numInstallations)
    {
        m_numInstallations = numInstallations;
        m_numRepaired = numRepaired;
    }

    public void ApplyResults(bool teamExtracted)
    {
    }

    public eModeResult GetResult(bool isUnlockMission)
    {
        if (m_numRepaired > 0)
        {
            return eModeResult.GOLD;
        }
        return eModeResult.FAILED;
    }

    public void GetPanelsList(ref List<string> panelsOut)
    {
        foreach (string item in m_panels)
        {
            panelsOut.Add(item);
        }
    }

    public int GetProgress()
    {
        return m_numRepaired;
    }

    public float GetRewardPercentage()
    {
        // This uses float division, so 3 of 4 repaired gives 0.75. With 0 installations the result
        // is NaN or infinity rather than an exception.
        return (((float) m_numRepaired) / ((float) m_numInstallations));
    }

    public int GetTarget()
    {
        return m_numInstallations;
    }

    public int GetWarPointsPerRepaired()
    {
        // The payout is a fixed 500 per repaired installation, whatever the counts are.
        return 500;
    }
}
