using UnityEngine;

/// <summary>
/// The device's location. The engine here has no location service, so the device answers at once
/// that it has no fix: the status is FAILED, GetSuccessful is false and LocationSearchScreen takes
/// its fallback locations. Created on first use, as LocationSearchScreen uses it without a check.
/// </summary>
public class GPSController
{
	public enum eStatus
	{
		INITIALISING,
		FAILED,
	}

	private static GPSController g_instance = null;

	public static GPSController Instance()
	{
		if (g_instance == null)
		{
			g_instance = new GPSController();
		}
		return g_instance;
	}

	public bool GetSuccessful()
	{
		return false;
	}

	public eStatus GetStatus()
	{
		return eStatus.FAILED;
	}

	/// <summary>
	/// Longitude in x, latitude in y; with no fix this is zero.
	/// </summary>
	public Vector2 GetLonLat()
	{
		return Vector2.zero;
	}
}
