/// <summary>
/// What a block exit's door needs before it opens; no exit asks for anything yet.
/// </summary>
public enum eDoorRequirements
{
	NONE = 0,
}
