/*
 * Holds a pool of enemy specs with coverage and difficulty settings, and hands out one spec chosen
 * uniformly at random.
 */
using UnityEngine;

public class EnemyProgressionSpec : MonoBehaviour
{   
    public EnemySpec[] m_enemySpecs;
    public bool m_isGuaranteedCoverage = true;
    public FloatCurveProgression m_maxCoverage = new FloatCurveProgression(0.0f, 1.0f, 0.0f, 20.0f);
    public float m_perceivedDifficulty = 1.0f;

    public EnemySpec GetEnemySpec()
    {
        // The int overload of Range excludes the top value, so every index is valid. An empty
        // array makes the lookup fail.
        int index = Random.Range(0, m_enemySpecs.Length);
        return m_enemySpecs[index];
    }
}
