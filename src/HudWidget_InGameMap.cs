/*
 * While this object is enabled the in-game map is on and the audio mix is set to 0. Disabling it
 * turns the map off and sets the mix back to 1. Each call is skipped if its singleton is missing.
 */
using UnityEngine;

public class HudWidget_InGameMap : MonoBehaviour
{
	private void OnEnable()
	{
		if(InGameMap.Instance() != null)
		{
			InGameMap.Instance().EnableMap();
		}
		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().SetMix(0.0f);
		}
	}
	
	private void OnDisable()
	{
		if(InGameMap.Instance() != null)
		{
			InGameMap.Instance().DisableMap();
		}
		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().SetMix(1.0f);
		}
	}
}
