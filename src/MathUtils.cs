using UnityEngine;

/// <summary>
/// Time unit conversions and small numeric helpers.
/// </summary>
public static class MathUtils
{
	public static float MinutesToSeconds(float minutes)
	{
		return minutes * 60.0f;
	}

	public static float HoursToSeconds(float hours)
	{
		return hours * 3600.0f;
	}

	public static float DaysToSeconds(float days)
	{
		return days * 86400.0f;
	}

	public static float SecondsToMinutes(float seconds)
	{
		return seconds / 60.0f;
	}

	public static float SecondsToHours(float seconds)
	{
		return seconds / 3600.0f;
	}

	public static float SecondsToDays(float seconds)
	{
		return seconds / 86400.0f;
	}

	/// <summary>
	/// True when a and b differ by no more than tolerance.
	/// </summary>
	public static bool SloppyCompare(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) <= tolerance;
	}

	/// <summary>
	/// Wraps value into [min, max), e.g. an angle into -180..180.
	/// </summary>
	public static float Wrap(float value, float min, float max)
	{
		return min + Mathf.Repeat(value - min, max - min);
	}

	/// <summary>
	/// Wraps value into min..max inclusive, e.g. an index one past the last back to the first.
	/// </summary>
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min + 1;
		int offset = (value - min) % range;
		return min + (offset < 0 ? offset + range : offset);
	}
}
