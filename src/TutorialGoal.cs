/// <summary>
/// Abstract base whose derived types each decide when Complete returns true.
/// </summary>
public abstract class TutorialGoal
{
	public abstract bool Complete();
}
