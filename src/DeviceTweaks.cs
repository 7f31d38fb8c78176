using UnityEngine;

/// <summary>
/// Per-device settings: the frame rate cap, stepped between 30 and 120.
/// </summary>
public class DeviceTweaks
{
	const int MIN_FRAMERATE = 30;
	const int MAX_FRAMERATE = 120;
	const int FRAMERATE_STEP = 10;
	const int DEFAULT_FRAMERATE = 60;

	static DeviceTweaks g_instance = new DeviceTweaks();

	public static DeviceTweaks Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Only the Samsung Galaxy S3 needed its own tweaks; a desktop is never one.
	/// </summary>
	public static bool IsSamsungS3Model()
	{
		return false;
	}

	public void IncreaseTargetFramerate()
	{
		SetTargetFramerate(GetTargetFramerate() + FRAMERATE_STEP);
	}

	public void DecreaseTargetFramerate()
	{
		SetTargetFramerate(GetTargetFramerate() - FRAMERATE_STEP);
	}

	/// <summary>
	/// No cap set (-1) counts as the default cap.
	/// </summary>
	int GetTargetFramerate()
	{
		return Application.targetFrameRate > 0 ? Application.targetFrameRate : DEFAULT_FRAMERATE;
	}

	void SetTargetFramerate(int framerate)
	{
		Application.targetFrameRate = Mathf.Clamp(framerate, MIN_FRAMERATE, MAX_FRAMERATE);
	}
}
