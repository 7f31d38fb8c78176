/*
 * Tracks whether the mission has started and finished, and starts or stops a GameModeTimer found
 * in the scene at those points.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    private static GameState g_instance = null;
    public static GameState Instance() { return g_instance; }

    bool m_hasStarted = false;
    bool m_hasFinished = false;

    void Awake()
    {
        // Instance returns the most recently awakened GameState.
        g_instance = this;
    }

    public void SetStarted()
    {
        m_hasStarted = true;

        // We can now start the timer
        GameModeTimer timer = GameObject.FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;
        if (timer)
        {
            timer.StartTimer();
        }
    }

    public bool HasStarted()
    {
        return m_hasStarted;
    }

    public void SetFinished()
    {
        m_hasFinished = true;

        // We can now stop the timer
        GameModeTimer timer = GameObject.FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;
        if (timer)
        {
            timer.StopTimer();
        }
    }

    public bool HasFinished()
    {
        return m_hasFinished;
    }
}
