/// <summary>
/// The device the game runs on: a desktop PC.
/// </summary>
public static class Device
{
	public static bool IsPC()
	{
		return true;
	}

	/// <summary>
	/// A desktop keeps no shader cache to clear.
	/// </summary>
	public static void ClearShaderCache()
	{
	}
}
