/*
 * Counts down the seconds to extraction, but only while started, and formats times for display.
 */
using UnityEngine;

public class GameModeTimer : MonoBehaviour
{
	float       m_extractionTime = 5.0f * 60.0f;
	float       m_timeToExtraction;
    bool        m_isStarted = false;

    public void SetTime(float modeTime)
    {
        m_extractionTime = modeTime;
        m_timeToExtraction = modeTime;
    }
    
    void Update()
    {
        if (m_isStarted)
        {
            // The value is not clamped, so it goes negative after expiry, and ExterminateMode uses
            // that as its time-up test.
            m_timeToExtraction -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns minutes, seconds and hundredths. For example, 90.5 gives 1, 30 and 50, formatted as
    /// 01:30:50; zero or less gives all zeros.
    /// </summary>
    public string NiceTime(float time)
    {
        if (time <= 0)
        {
            return "00:00:00";
        }

        int minutes = Mathf.FloorToInt(time / 60.0F);
        int seconds = Mathf.FloorToInt(time - minutes * 60);
        int fraction = Mathf.FloorToInt((time - seconds - (minutes * 60)) * 100.0f);
        
        return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
    }

    public float GetTimeToExtraction()
    {
        return m_timeToExtraction;
    }

    public float GetTimeElapsed()
    {
        return m_extractionTime - m_timeToExtraction;
    }

    public void StartTimer()
    {
        m_isStarted = true;
    }

    public void StopTimer()
    {
        m_isStarted = false;
    }
}
