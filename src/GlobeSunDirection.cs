/*
 * Spins this object about its y axis by one full turn per day of visual time from TimeData,
 * starting from the configured midnight angles. It sorts a coordinate into night, morning, day or
 * evening by comparing the coordinate's yaw with the object's yaw. Awake stores a static instance
 * for other scripts.
 */
using UnityEngine;

public enum eTimeOfDay
{
	NIGHT, 
	MORNING,
	DAY,
	EVENING,
}

public class GlobeSunDirection : MonoBehaviour
{
	public Vector3 m_angleAtMidnightGMT = Vector3.zero;
	
	private static GlobeSunDirection g_instance = null;
	
	void Awake()
	{
		g_instance = this;
	} 
	
	void Update() 
	{
		if(TimeData.Instance() != null)
		{
			Vector3 angle = m_angleAtMidnightGMT;
			// A quarter of a day adds 90°. Repeat keeps the yaw within 0..360.
			angle.y = Mathf.Repeat(angle.y + 360.0f * MathUtils.SecondsToDays(TimeData.Instance().GetVisualSecondsElapsed()), 360.0f);
			transform.eulerAngles = angle;
		}
	}
	
	public eTimeOfDay GetTimeOfDay(Quaternion coords)
	{
		float locationAngle = MathUtils.Wrap(coords.eulerAngles.y, -180.0f, 180.0f);
		float sunAngle = MathUtils.Wrap(transform.eulerAngles.y, -180.0f, 180.0f);
		
		// Signed gap between sun and location yaw, in -180..180. For example, sun 30 and location
		// -30 give 60, which is EVENING.
		float toCenter = MathUtils.Wrap(sunAngle - locationAngle, -180.0f, 180.0f);
		
		// Four 90° bands centred on the sun. Gaps beyond +135 or below -135 both count as NIGHT.
		if(toCenter > 135.0f)
		{
			return eTimeOfDay.NIGHT;
		}
		else if(toCenter > 45.0f)
		{
			return eTimeOfDay.EVENING;
		}
		else if(toCenter > -45.0f)
		{
			return eTimeOfDay.DAY;
		}
		else if(toCenter > -135.0f)
		{
			return eTimeOfDay.MORNING;
		}
		else
		{
			return eTimeOfDay.NIGHT;
		}
	}
	
	public static GlobeSunDirection Instance()	{ return g_instance; }
}
