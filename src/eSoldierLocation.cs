/// <summary>
/// Where a soldier is. Saved as an int, so new values go at the end.
/// </summary>
public enum eSoldierLocation
{
	AT_BASE = 0,
	AT_HQ,
	ON_MISSION,
	ASSIGNED_TO_HELICOPTER,
	RECRUIT,
}
