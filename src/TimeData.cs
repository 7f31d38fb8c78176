/*
 * Runs the stage clock as a scene singleton. OnApplyTimeLapse advances passed time toward a
 * doomsday limit, both stored in real seconds that are one thirtieth of the visual time shown to
 * the player. Time acceleration eases the scale toward a target with SmoothDamp and is cut back to
 * 1 on level load, on application pause, or on reaching doomsday. Pause requests force
 * GetTimeScale to 0 without touching the acceleration. Total minutes played come from the wall
 * clock since Reset, separate from the stage timers.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeData : MonoBehaviour
{
	private const float VISUAL_TIME_MULTIPLIER = 30f;
	public const int SECONDS_IN_MINUTE = 60;
	public const int MINUTES_IN_HOUR = 60;

	private static TimeData g_instance = null;

	public float m_maxTimeScaleAcceleration = 30f;

	public float m_maxAccelSpeed = 5f;

	public float m_smoothTime = 5f;

	private float m_currentTimeScale = 1f;

	private float m_targetTimeScale = 1f;

	private float m_accelSmoothingVelocity;

	private float m_doomsdayTime = -1f;

	private float m_timePassed;

	private float m_maxDoomsdayTime = -1f;

	private double m_gameStartTime;

	private List<MonoBehaviour> m_pauseRequests = new List<MonoBehaviour>();

	private float m_totalStageTime;

	public static TimeData Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	public void Init( float startDays, float m_maxDoomsdayDays )
	{
		// Until this runs, Reset leaves m_maxDoomsdayTime at -1 and OnApplyTimeLapse ignores every
		// call.
		m_maxDoomsdayTime = MathUtils.DaysToSeconds( m_maxDoomsdayDays ) / VISUAL_TIME_MULTIPLIER;
		m_doomsdayTime = MathUtils.DaysToSeconds( startDays ) / VISUAL_TIME_MULTIPLIER;
		m_timePassed = 0f;
	}

	public void Reset()
	{
		m_timePassed = 0f;
		m_doomsdayTime = -1f;
		m_maxDoomsdayTime = -1f;
		m_gameStartTime = CurrentTime.GetCurrentTimeInMinutes();
		m_totalStageTime = 0f;
	}

	private void OnSerialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_timePassed", ref m_timePassed );
		profile.Serialise( "m_doomsdayTime", ref m_doomsdayTime );
		profile.Serialise( "m_maxDoomsdayTime", ref m_maxDoomsdayTime );
		profile.Serialise( "m_gameStartTime", ref m_gameStartTime );
		profile.Serialise( "m_totalStageTime", ref m_totalStageTime );
	}

	private void OnLevelWasLoaded( int levelIndex )
	{
		StopTimeAcceleration();
	}

	private void OnApplicationPause( bool pause )
	{
		StopTimeAcceleration();
	}

	public void SetupNotifications()
	{
		if( NotificationManager.Instance() != null )
		{
		}
	}

	private void OnApplyTimeLapse( float dt )
	{
		if( m_maxDoomsdayTime < 0f )
		{
			return;
		}
		// Once passed time exceeds the doomsday time, the clock stops advancing until
		// AddVisualDays extends it.
		if( m_timePassed <= m_doomsdayTime )
		{
			// With the target back at 1, as StopTimeAcceleration leaves it, the scale snaps to 1
			// and the smoothing velocity is zeroed, so the next acceleration starts from rest.
			if( m_targetTimeScale > 1f )
			{
				// The smoothing uses frame time, while the clock below advances by the dt it was
				// given.
				m_currentTimeScale = Mathf.SmoothDamp( m_currentTimeScale, m_targetTimeScale, ref m_accelSmoothingVelocity, m_smoothTime, m_maxAccelSpeed, Time.deltaTime );
			}
			else
			{
				m_currentTimeScale = 1f;
				m_targetTimeScale = 1f;
				m_accelSmoothingVelocity = 0f;
			}
			m_timePassed += dt;
			m_totalStageTime += dt;
			if( m_timePassed > m_doomsdayTime )
			{
				StopTimeAcceleration();
			}
		}
	}

	public void AddVisualDays( float days )
	{
		m_doomsdayTime += MathUtils.DaysToSeconds( days ) / VISUAL_TIME_MULTIPLIER;
	}

	public void StartTimeAcceleration()
	{
		m_targetTimeScale = m_maxTimeScaleAcceleration;
	}

	public void SkipToTimeAcceleration( float time )
	{
		m_currentTimeScale = time;
		m_targetTimeScale = time;
	}

	public void StopTimeAcceleration()
	{
		m_currentTimeScale = 1f;
		m_targetTimeScale = 1f;
	}

	/// <summary>
	/// Requests are a list, not a set: adding the same owner twice needs two removals before time
	/// resumes.
	/// </summary>
	public void AddPauseRequest( MonoBehaviour owner )
	{
		m_pauseRequests.Add( owner );
	}

	public void RemovePauseRequest( MonoBehaviour owner )
	{
		m_pauseRequests.Remove( owner );
	}

	public bool IsAccelerating()
	{
		return m_currentTimeScale > 1f;
	}

	public float GetTimeScale()
	{
		if( m_pauseRequests.Count > 0 )
		{
			// Pausing reports 0 without changing m_currentTimeScale, so IsAccelerating and the
			// resumed scale are unaffected.
			return 0f;
		}
		return m_currentTimeScale;
	}

	public float GetTimePassed()
	{
		return m_timePassed;
	}

	public float GetTimeToDoomsday()
	{
		return m_doomsdayTime - m_timePassed;
	}

	public float GetMaxTimeProportion()
	{
		// Before Init the divisor is -1, which gives a negated value.
		return m_timePassed / m_maxDoomsdayTime;
	}

	public double GetTotalMinutesPlayed()
	{
		return CurrentTime.GetCurrentTimeInMinutes() - m_gameStartTime;
	}

	public float GetTotalStageTimePlayed()
	{
		return m_totalStageTime;
	}

	public float GetVisualSecondsElapsed()
	{
		return VISUAL_TIME_MULTIPLIER * m_timePassed;
	}

	public float GetVisualSecondsToDoomsday()
	{
		return VISUAL_TIME_MULTIPLIER * GetTimeToDoomsday();
	}

	public static void GetVisualTime( float seconds, out int days, out int hours, out int minutes )
	{
		seconds *= VISUAL_TIME_MULTIPLIER;
		// Visual seconds are split into whole days, hours and minutes, each step removing what the
		// previous one took. Example: 3000 seconds become 90000 visual seconds, giving 1 day with
		// 3600 left over, then 1 hour, then 0 minutes.
		days = Mathf.FloorToInt( seconds * 1.15740739E-05f );
		seconds -= days * 86400f;
		hours = Mathf.FloorToInt( seconds * 0.000277777785f );
		seconds -= hours * 3600f;
		minutes = Mathf.FloorToInt( seconds * 0.0166666675f );
	}

	public static float GetVisualTimeSeconds( float seconds )
	{
		return seconds * VISUAL_TIME_MULTIPLIER;
	}

}
