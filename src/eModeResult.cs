/// <summary>
/// A mission mode's outcome, as its ModeResults reports it.
/// </summary>
public enum eModeResult
{
	GOLD = 0,
	FAILED,
}
