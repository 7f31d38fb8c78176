/*
 * Holds inspector-tuned linear progressions for reinforcement mode: soldier count, wave count,
 * enemies per wave and time between spawns.
 */
using UnityEngine;

public class ReinforcementModeSpec : MonoBehaviour
{
	public IntLinearProgression m_numOfSoldiers = new IntLinearProgression(3, 8,0, 20);
	public IntLinearProgression m_numOfWaves = new IntLinearProgression(2, 6,5, 20);
	public IntLinearProgression m_numEnemiesPerWaves = new IntLinearProgression(20, 30,5, 20);
	public FloatLinearProgression m_timeBetweenSpawns = new FloatLinearProgression(2.0f, 0.5f,5, 20);
}
