/*
 * Registers itself as the static instance in Awake; its tweak save and load handlers read and
 * write nothing.
 */
using UnityEngine;

public class WarPointParams : MonoBehaviour
{
	private static WarPointParams g_instance = null;

	public static WarPointParams Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
	}
	
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
	}
	
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
	}
}
