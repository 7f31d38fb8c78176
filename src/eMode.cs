/// <summary>
/// Ground mission modes. The order is the row order of LocaleHelper's scene table, of
/// ObjectiveWidget's icons and of MissionSpecController's spec slots.
/// </summary>
public enum eMode
{
	RESCUE = 0,
	ESCORT,
	REPAIR,
	EXTERMINATE,
	REINFORCEMENT,
	TUTORIAL,
}
