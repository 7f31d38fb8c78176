/*
 * Reports an extermination mission's outcome through ModeResults, judged only by the infection
 * percentage left at the end. ApplyResults writes that end percentage to the current mission's
 * globe location, and the percentage also decides both the result grade and the reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExterminationResults : ModeResults
{
    private string[] m_panels = new string[] { "ExterminateResults" };
    public int m_progress;
    public float m_startPercentage;
    public float m_endPercentage;
    public int m_target;

    public ExterminationResults(float startPercentage, float endPercentage)
    {
        m_startPercentage = startPercentage;
        m_endPercentage = endPercentage;
    }

    public void ApplyResults(bool teamExtracted)
    {
        CurrentMissionSetup setup = CurrentMissionSetup.Instance();
        GlobeLocationData location = setup.GetLocation();
        // The end percentage is written whether or not the team extracted, because teamExtracted
        // is never read.
        location.SetInfectionLevelFromMission(m_endPercentage);
    }

    public eModeResult GetResult(bool isUnlockMission)
    {
        // Single.Epsilon is the smallest positive float, so only an end percentage of zero or
        // below passes. A leftover of 0.001 already counts as FAILED.
        if (m_endPercentage < Single.Epsilon)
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
        return m_progress;
    }

    public float GetRewardPercentage()
    {
        // The reward is all or nothing and uses the same threshold as GetResult, so a GOLD result
        // pays 1 and anything else pays 0.
        if (m_endPercentage < Single.Epsilon)
        {
            return 1f;
        }
        return 0f;
    }

    public int GetTarget()
    {
        return m_target;
    }
}
