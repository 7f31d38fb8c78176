/*
 * Keeps an adaptive difficulty value plus counts of missions played and failed, reached through a
 * static instance set in Awake. Start registers OnMissionFinished with SigslotController, and
 * OnDestroy unregisters it. Each time a mission finishes, the average health loss per soldier is
 * mapped through a difficulty curve and added to the difficulty, and the update is logged to
 * analytics. OnSerialise saves the difficulty and both counters but not the hardcore flag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

internal class InGameProgressionData : MonoBehaviour
{
    private float m_difficulty;
    private bool m_hardcore;
    private int m_numMissionsPlayed;
    private int m_numMissionsFailed;
    private static InGameProgressionData g_instance;

    private void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// The progression argument is not read. The played count is forced to 10, the failed count is
    /// left as it was, and the difficulty is stored unclamped.
    /// </summary>
    public void DebugSetProgression(float progression, float difficulty, bool hardcore)
    {
        m_hardcore = hardcore;
        m_difficulty = difficulty;
        m_numMissionsPlayed = 10;
    }

    public float GetDifficulty()
    {
        // Difficulty is clamped again on read because DebugSetProgression can store a value
        // outside 0–1.
        return Mathf.Clamp01(m_difficulty);
    }

    public int GetNumMissionsFailed()
    {
        return m_numMissionsFailed;
    }

    public int GetNumMissionsPlayed()
    {
        return m_numMissionsPlayed;
    }

    public static InGameProgressionData Instance()
    {
        return g_instance;
    }

    public bool IsHardcoreMode()
    {
        return m_hardcore;
    }

    private void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnMissionFinished");
    }

    private void OnMissionFinished(GlobeLocationData location)
    {
        CurrentMissionResults results = CurrentMissionResults.Instance();
        float soldierHealthLoss = results.GetSoldierHealthLoss();
        int numSoldiers = results.GetNumSoldiers();
        if (!results.IsSuccess())
        {
            m_numMissionsFailed++;
        }
        // Taking the max with 1 avoids dividing by zero when no soldiers took part. For example,
        // 150 lost across 3 soldiers gives 50, while 20 lost with 0 soldiers gives 20.
        float averageHealthLoss = soldierHealthLoss / Mathf.Max(numSoldiers, 1);
        // The curve output is added rather than assigned, so a negative curve value lowers the
        // difficulty.
        float difficultyDelta = DifficultySettings.Instance().m_averageHealthLossToDifficultyDelta.Evaluate(averageHealthLoss);
        m_difficulty += difficultyDelta;
        m_difficulty = Mathf.Clamp(m_difficulty, 0f, 1f);
        // Mathf.Clamp leaves NaN unchanged because every comparison with NaN is false. A NaN, for
        // example from a NaN curve output, is therefore reset to the midpoint 0.5.
        if (float.IsNaN(m_difficulty))
        {
            m_difficulty = 0.5f;
        }
        m_numMissionsPlayed++;
        // Dictionary.Add throws if any of these keys is already present in the returned
        // dictionary.
        Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
        paramsDictionary.Add("NumMissionsPlayed", string.Empty + m_numMissionsPlayed);
        paramsDictionary.Add("MissionResult", string.Empty + results.IsSuccess());
        paramsDictionary.Add("AverageHealthLoss", string.Empty + averageHealthLoss);
        paramsDictionary.Add("DifficultyDelta", string.Empty + difficultyDelta);
        paramsDictionary.Add("Difficulty", string.Empty + m_difficulty);
        AnalyticsTracker.Instance().LogEvent("DifficultyUpdated", paramsDictionary);
    }

    private void OnSerialise(HashTableSerialiser profile)
    {
        profile.Serialise("m_difficulty", ref m_difficulty);
        profile.Serialise("m_numMissionsPlayed", ref m_numMissionsPlayed);
        profile.Serialise("m_numMissionsFailed", ref m_numMissionsFailed);
    }

    /// <summary>
    /// Reset clears the difficulty and both counters but leaves the hardcore flag as it was.
    /// </summary>
    public void Reset()
    {
        m_difficulty = 0f;
        m_numMissionsPlayed = 0;
        m_numMissionsFailed = 0;
    }

    private void Start()
    {
        SigslotController.RegisterSlot(this, "OnMissionFinished");
    }
}
