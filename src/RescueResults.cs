/*
 * Reports a rescue mission through ModeResults as civilians saved out of civilians present. Saving
 * at least one civilian earns GOLD, the reward is the saved fraction, and ApplyResults changes
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RescueResults : ModeResults
{
    public int m_numCivilians;
    public int m_numSaved;
    private string[] m_panels = new string[] { "RescueResults" };

    public RescueResults(int numSaved, int numCivilians)
    {
        m_numCivilians = numCivilians;
        m_numSaved = numSaved;
    }

    public void ApplyResults(bool teamExtracted)
    {
    }

    public eModeResult GetResult(bool isUnlockMission)
    {
        if (m_numSaved > 0)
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
        return m_numSaved;
    }

    public float GetRewardPercentage()
    {
        // For example, 2 of 8 saved gives 0.25. With 0 civilians the float division yields NaN or
        // infinity instead of throwing.
        return (((float) m_numSaved) / ((float) m_numCivilians));
    }

    public int GetTarget()
    {
        return m_numCivilians;
    }
}
