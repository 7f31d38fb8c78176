/*
 * Counts down the time left until doomsday as days and hours:minutes, with a shown value that runs
 * toward the real value instead of jumping to it. Pressing and holding the widget speeds up time,
 * and a looping sound follows that state. Once the display shows under ten hours it sends warning
 * pulses, closer together as time runs out, to the PlayMaker FSM on the same object. The same FSM
 * gets a level-up event when a meteor is destroyed.
 */
using UnityEngine; 

class StageTimeWidget : MonoBehaviour
{
	private UILabel m_daysLabel;
	private UILabel m_hoursMinutesLabel;

    private bool m_isAccelerationOn;

    /// <summary>
    /// Time currently shown; -1 until OnEnable sets it.
    /// </summary>
    private float m_shownTime = -1.0f;

	/// <summary>
	/// Minute count at or below which the next warning fires; -1 forces a recalculation.
	/// </summary>
	private int m_nextBlipMinute = -1;
	private float m_lastRealtimeBlip = -1.0f;

	void Awake()
	{
		m_daysLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_DaysLabel");
		m_hoursMinutesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_HoursMinutesLabel");
		
		SigslotController.RegisterSlot(this, "OnMeteorDestroyed");
	}
    
    void OnEnable()
    {
        // Speed-up is stopped on both enable and disable, so it never lasts past the widget being
        // shown or hidden.
        TimeData.Instance().StopTimeAcceleration();

        // Snapping to the real value keeps the count from running down from an old value.
        m_shownTime = TimeData.Instance().GetTimeToDoomsday();

        m_nextBlipMinute = -1;
    }

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnMeteorDestroyed");
	}

    void OnDisable()
    {
        TimeData.Instance().StopTimeAcceleration();

        if (m_isAccelerationOn && GeneralAudioManager.Instance() != null)
        {
            GeneralAudioManager.Instance().StopClip("TimeBar");
        }
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            TimeData.Instance().StartTimeAcceleration();
        }
        else
        {
            TimeData.Instance().StopTimeAcceleration();
        }
    }
    
	void OnMeteorDestroyed(GlobeMeteorLocationData data)
	{
		PlayMakerFSM releaseingFsm = gameObject.GetComponent<PlayMakerFSM>();
		releaseingFsm.SendEvent("ON_LEVELUP");
		
	}

    void Update()
    {
        TimeData timeData = TimeData.Instance();

        //Need to spin up the display timer so it looks like it is counting down
        m_shownTime = Mathf.MoveTowards(m_shownTime, timeData.GetTimeToDoomsday(), TimeData.SECONDS_IN_MINUTE * 30.0f * Time.deltaTime);
        m_shownTime = Mathf.Max(0, m_shownTime);

        int days;
        int hours;
        int minutes;

        TimeData.GetVisualTime(m_shownTime, out days, out hours, out minutes);

        m_daysLabel.text = string.Format("{0:00}", days);
        m_hoursMinutesLabel.text = string.Format("{0:00}:{1:00}", hours, minutes);

        // Compared with the cached flag so the clip starts and stops only on a change.
        if (m_isAccelerationOn != timeData.IsAccelerating())
        {
            m_isAccelerationOn = timeData.IsAccelerating();
            if (m_isAccelerationOn)
            {
                GeneralAudioManager.Instance().PlayClip("TimeBar", 1.0f, true);
            }
            else
            {
                GeneralAudioManager.Instance().StopClip("TimeBar");
            }
        }

		// Uses the shown days and hours, so warnings begin when the display drops under ten hours.
		if (timeData.GetTimeToDoomsday() >= 0 && (days == 0) && (hours < 10))
		{
			int minutesRemaining = minutes + (hours * TimeData.MINUTES_IN_HOUR);
			if (m_nextBlipMinute < 0)
			{
				CalculateNextBlipMinute(minutesRemaining);
			}

			if (minutesRemaining <= m_nextBlipMinute)
			{
				// Only play the sound if we've changed our displayed
				// time, but always do the visual blip.
				if (Time.time - m_lastRealtimeBlip >= 1.0f)
				{
					GeneralAudioManager.Instance().PlayClip("FailWarning");
				}

				PlayMakerFSM releaseingFsm = this.gameObject.GetComponent<PlayMakerFSM>();
				releaseingFsm.SendEvent("ON_PULSE");

				CalculateNextBlipMinute(minutesRemaining);
			}
		}
    }
    
    private void CalculateNextBlipMinute(int minutesRemaining)
    {
        // Above 300 minutes the first target is fixed at 300.
        if (minutesRemaining > 300)
        {
            m_nextBlipMinute = 300;
            return;
        }

        int resolution = 1;
        
        if (minutesRemaining <= 10)
        {
            resolution = 1;
        }
        else if (minutesRemaining <= 30)
        {
            resolution = 5;
        }
        else if (minutesRemaining <= 60)
        {
            resolution = 10;
        }
        else if (minutesRemaining <= 300)
        {
            resolution = 60;
        }
        
        // Steps back one resolution and snaps to a multiple of it: 47 minutes uses 10 and gives
        // round(3.7) * 10 = 40; 120 uses 60 and gives 60; 25 uses 5 and gives 20.
        m_nextBlipMinute = minutesRemaining - resolution;
        
        m_nextBlipMinute = Mathf.RoundToInt((float)m_nextBlipMinute / resolution);
        m_nextBlipMinute = m_nextBlipMinute * resolution;

		// Records the time, so the warning sound is held back for one second after any
		// recalculation.
		m_lastRealtimeBlip = Time.time;
    }
}
