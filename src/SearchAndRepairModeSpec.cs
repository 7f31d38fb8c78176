/*
 * Holds inspector-tuned search-and-repair settings: enemy spawn count, squad health bias and spawn
 * rate gradient.
 */
using UnityEngine;

public class SearchAndRepairModeSpec : MonoBehaviour
{
	public IntLinearProgression m_numOfEnemiesToSpawn = new IntLinearProgression(7, 15,0,20);
    public IntLinearProgression m_numEnemiesSquadHealthBias = new IntLinearProgression(0, 10, 0, 4);

    public float m_enemySpawnRateGradient = 0.3f;
}
