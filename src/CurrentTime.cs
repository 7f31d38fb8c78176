using System;

/// <summary>
/// The wall clock (UTC), counted from 1 January 1970, for timers that run on while the game is
/// closed.
/// </summary>
public static class CurrentTime
{
	static readonly DateTime g_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double GetCurrentTimeInSeconds()
	{
		return (DateTime.UtcNow - g_epoch).TotalSeconds;
	}

	public static double GetCurrentTimeInMinutes()
	{
		return GetCurrentTimeInSeconds() / 60.0;
	}

	public static float GetCurrentTimeInDays()
	{
		return (float)(GetCurrentTimeInSeconds() / 86400.0);
	}
}
