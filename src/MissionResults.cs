/*
 * Holds a mission's outcome figures and grades them. Full success needs every civilian saved,
 * every object repaired, danger at or under target, extraction and the goal met; plain success
 * needs only extraction and the goal.
 */
using UnityEngine;

public class MissionResults
{
    // Template data for grading
    public int   m_civiliansSaved;
    public int   m_totalNumCivilians;       // Max number
    public int   m_objectsRepaired;
    public int   m_totalNumObjectsToRepair; // Max number
    /// <summary>
    /// Lower is better: 0.2 against a target of 0.3 passes the danger test, while 0.35 fails it.
    /// </summary>
    public float m_dangerPercentage;        // Post mission
    public float m_targetDangerPercentage;  // Target (success)
    public int   m_numEnemiesToKill;
    public bool  m_playerExtracted;
    
    public int   m_moneyEarnt;

    public int   m_reputationBonus;

    /// <summary>
    /// Defaults to true, so a result counts as goal-met unless this field is cleared.
    /// </summary>
    public bool m_goalAchieved = true;
    
    public MissionResults(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, float targetDangerPercentage, bool playerExtracted, bool goalAchieved, LevelSpec levelSpec)
    {
        Init(civiliansSaved, totalNumCivilians, objectsRepaired, totalNumObjectsToRepair, dangerPercentage, targetDangerPercentage, playerExtracted, goalAchieved, levelSpec);
    }

    public MissionResults(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, float targetDangerPercentage, bool playerExtracted, bool goalAchieved)
    {
        // This overload looks up a LevelSpec in the scene by type instead of taking one as a
        // parameter.
        LevelSpec levelSpec = GameObject.FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
        Init(civiliansSaved, totalNumCivilians, objectsRepaired, totalNumObjectsToRepair, dangerPercentage, targetDangerPercentage, playerExtracted, goalAchieved, levelSpec);
    }

    void Init(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, float targetDangerPercentage, bool playerExtracted, bool goalAchieved, LevelSpec levelSpec)
    {
    }

    public bool IsCompleteSuccess()
    {
        // For example, 4 of 5 civilians saved fails this test even with extraction, while
        // IsSuccess can still pass.
        return (m_civiliansSaved == m_totalNumCivilians) && (m_objectsRepaired == m_totalNumObjectsToRepair) && (m_dangerPercentage <= m_targetDangerPercentage) && m_playerExtracted && m_goalAchieved;
    }

    public bool IsSuccess()
    {
        return m_playerExtracted && m_goalAchieved;
    }
}
