/*
 * Releases a resource budget along a curve of the cumulative amount against normalised campaign
 * time. Update adds to the pot only the increase since the last sample, and Spend removes from it.
 * Reset and Serialise keep the sampling state consistent across campaigns and saves.
 */
using UnityEngine;

[System.Serializable]
public class ResourceAllocationPot
{
    public NormalisedAnimationCurve m_allocationOverStage = new NormalisedAnimationCurve();

    private float m_pot;
    private float m_spent;
    /// <summary>
    /// The normalised time of the last sample. Update ignores any time at or before it.
    /// </summary>
    private float m_lastSampleTime;
    /// <summary>
    /// The highest cumulative curve value released so far.
    /// </summary>
    private float m_previouslySampled;


    public void Reset()
    {
        m_pot = 0;
        m_spent = 0;
        m_previouslySampled = 0;
        m_lastSampleTime = 0.0f;
    }

    public void Serialise(string id, HashTableSerialiser serialiser)
    {
        serialiser.Push(id);
        serialiser.Serialise("m_pot", ref m_pot);
        serialiser.Serialise("m_spent", ref m_spent);
        serialiser.Serialise("m_lastSampleTime", ref m_lastSampleTime);
        serialiser.Serialise("m_previouslySampled", ref m_previouslySampled);
        serialiser.Pop();

        // After loading, the sampled total is raised to at least the curve value so curve edits do
        // not release resources twice.
        if (serialiser.IsReading() && m_previouslySampled > float.Epsilon)
        {
            m_previouslySampled = Mathf.Max(m_previouslySampled, m_allocationOverStage.Evaluate(m_lastSampleTime));
        }
    }

    //currentNormalisedTime between 0 and 1
    public float Update(float currentNormalisedTime)
    {
        if (currentNormalisedTime > m_lastSampleTime)
        {
            // Max keeps the released total from ever going down. For example, with 10 already
            // released and the curve at 25, the pot gains 15. A later curve value of 20 keeps the
            // total at 25 and adds nothing.
            float total = Mathf.Max(m_allocationOverStage.Evaluate(currentNormalisedTime), m_previouslySampled);
            m_pot += total - m_previouslySampled;
            m_previouslySampled = total;
            m_lastSampleTime = currentNormalisedTime;
        }
        return m_pot;
    }

    public float GetPotSize()
    {
        return m_pot;
    }

    public void Spend( float amount )
    {
        m_spent += amount;
        m_pot -= amount;
    }

    public void WriteValues(CSVLogger logger)
    {
        // The labels are fixed, so a research pot is logged under the same credit headings.
        m_allocationOverStage.WriteValues(logger, "Credits Points Rewarded", "Hour", "Total Rewarded", 1.0f);
    }
}
