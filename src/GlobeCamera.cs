/*
 * Orbits the camera at a fixed 3641 units from the origin, placed by longitude and latitude in the
 * same Euler(lat, -long) form as Globe. Callers set target angles, a target zoom scale and a
 * per-frame interpolation fraction. Update eases the current values toward the targets, clamps
 * latitude, reapplies position and look-at, and resets all values if any becomes NaN. Zoom scale 0
 * means maximum FOV and 1 means minimum FOV.
 */
using UnityEngine;

public class GlobeCamera : MonoBehaviour 
{
	/// <summary>
	/// Latitude limits, applied to the target in Update rather than when it is set.
	/// </summary>
	const float MAX_LAT = 68.0f;
	const float MIN_LAT = -50.0f;
	private float m_long = 0.0f;
	private float m_lat = 0.0f;

	private float m_targetLong = 0.0f;
	private float m_targetLat = 0.0f;

	public float m_minFOV = 35.0f;
	public float m_maxFOV = 85.0f;
	private float m_targetFOV = 0.0f;
	private float m_FOV = 0.0f;

	/// <summary>
	/// A per-frame lerp fraction, not a rate per second.
	/// </summary>
	float m_intepSpeed = 1.0f;
	
	float m_distanceFromGlobe = 0.0f;
	private Transform m_transform;
	private Camera m_camera;
	
	private static GlobeCamera g_instance = null;
	
	public static GlobeCamera Instance()	{ return g_instance; }

	void Awake()
	{
		g_instance = this;
		m_transform = transform;
		m_camera = camera;
		
		// Starts fully zoomed out, with current, target and camera FOV all at the maximum.
		m_camera.fieldOfView = m_FOV = m_targetFOV = m_maxFOV;
		
		// With a globe radius of 2160, this leaves the camera 1481 units above the surface.
		m_distanceFromGlobe = 3641.0f; 
	}
	
	public Camera GetCamera()
	{
		return m_camera;
	}
	
	public void SetCullingMask(LayerMask mask)
	{
		m_camera.cullingMask = mask;
	}

	public void SetTargetZoomScale(float zoomScale)
	{
		// For example, 0.5 gives 60 with the default 85 to 35 range.
		m_targetFOV = Mathf.Lerp(m_maxFOV, m_minFOV, zoomScale);
	}
	
	public float GetTargetZoomScale()
	{
		return Mathf.InverseLerp(m_maxFOV, m_minFOV, m_targetFOV);
	}
	
	public float GetZoomScale()
	{
		return Mathf.InverseLerp(m_maxFOV, m_minFOV, m_FOV);
	}

	public float GetLong()
	{
		return m_long;
	}

	public float GetLat()
	{
		return m_lat;
	}

	public bool IsAtTarget()
	{
		// DeltaAngle makes 359 and 1 count as 2° apart. Latitude uses a plain difference.
		return Mathf.Abs(Mathf.DeltaAngle(m_targetLong, m_long)) < 0.1f && Mathf.Abs (m_targetLat - m_lat) < 0.1f;
	}

	public void AddDelta(float longDelta, float latDelta, float interpSpeed)
	{
		// Offsets from the current angles, so a second call before Update replaces the first
		// target instead of adding to it.
		m_targetLong = m_long+longDelta;
		m_targetLat = m_lat+latDelta;		
		m_intepSpeed = interpSpeed;
	}

	public void SetTarget(float longT, float latT, float interpSpeed)
	{
		m_targetLong = longT;
		m_targetLat = latT;
		// Wraps latitude into -180..180, for example 350 becomes -10. Callers pass eulerAngles.x,
		// which is in 0..360.
		m_targetLat = Mathf.DeltaAngle(0.0f, latT);
		m_intepSpeed = interpSpeed;
	}

	public void SetPosition(float longT, float latT, float zoomScale)
	{ 
		m_targetLong = longT;
		m_targetLat = latT;
		// Current values are snapped to the target so Update has nothing to ease and the camera
		// jumps at once.
		m_long = m_targetLong;
		m_lat = m_targetLat;

		SetTargetZoomScale(zoomScale);
		m_FOV = m_targetFOV;
		
		Vector3 pos = Quaternion.Euler(m_lat, -m_long, 0.0f) * (Vector3.back * m_distanceFromGlobe);
		m_transform.localPosition = pos;
		m_transform.LookAt(Vector3.zero);

		m_camera.fieldOfView = m_FOV;
	}

	public void Zoom(float fovDelta)
	{
		// Changes the current FOV directly and matches the target to it, so zoom input takes
		// effect without easing. A positive delta widens the view.
		m_FOV += fovDelta;
		m_FOV = Mathf.Clamp(m_FOV, m_minFOV, m_maxFOV);
		m_targetFOV = m_FOV;
	}

	void Update()
	{
		// Skips frames with no unscaled time, where the MoveTowards steps below would be zero.
		if(Time.unscaledDeltaTime < float.Epsilon)
		{
			return;
		}
		
		if( float.IsNaN(m_long) || 			float.IsNaN(m_targetLong) || 
			float.IsNaN(m_lat) || 			float.IsNaN(m_targetLat) ||
			float.IsNaN(m_targetFOV) || 	float.IsNaN(m_FOV))
		{
			//---- Send an analytics event to record the camera data that has been corrupted
			AnalyticsTracker.Instance().LogEvent("Bad camera data", null);
			
			// set the camera to its default positions
			m_long = m_targetLong = m_lat = m_targetLat = 0.0f;
			// Current FOV resets to the minimum while the target becomes the maximum, so the view
			// then eases out.
			m_FOV = m_minFOV;
			
			SetTargetZoomScale(0.0f);
		}

		// Position is only rebuilt while long or lat still differs from its target.
		if(Mathf.Abs(Mathf.DeltaAngle(m_long, m_targetLong)) > 0.00001f ||
			Mathf.Abs(m_lat - m_targetLat) > 0.00001f)
		{
			// For example, a target latitude of 80 becomes 68 before any easing.
			m_targetLat = Mathf.Clamp(m_targetLat, MIN_LAT, MAX_LAT);
			
			m_long = Mathf.LerpAngle(m_long, m_targetLong, m_intepSpeed);
			// The lerp alone only approaches the target asymptotically. MoveTowardsAngle adds up
			// to unscaledDeltaTime degrees, about 0.016 at 60 fps, so the camera actually arrives.
			m_long = Mathf.MoveTowardsAngle(m_long, m_targetLong, Time.unscaledDeltaTime);
		
			m_lat = Mathf.Lerp(m_lat, m_targetLat, m_intepSpeed);
			m_lat = Mathf.MoveTowards(m_lat, m_targetLat, Time.unscaledDeltaTime);
		
			Vector3 pos = Quaternion.Euler(m_lat, -m_long, 0.0f) * (Vector3.back * m_distanceFromGlobe);
			m_transform.localPosition = pos;
			m_transform.LookAt(Vector3.zero);
		}
	
		// FOV closes 1% of the gap per frame, plus up to unscaledDeltaTime degrees, so it reaches
		// the target.
		m_FOV = Mathf.Lerp(m_FOV, m_targetFOV, 0.01f);
		m_FOV = Mathf.MoveTowards(m_FOV, m_targetFOV, Time.unscaledDeltaTime);
		m_camera.fieldOfView = m_FOV;		
	}
}
