/*
 * Keeps a time pause request registered for as long as this component is enabled.
 */
using UnityEngine;

public class PauseGlobeTimeWhileActive : MonoBehaviour
{
	private void OnEnable()
	{
		if(TimeData.Instance() != null)
		{
			TimeData.Instance().AddPauseRequest(this);
		}
	}
	
	private void OnDisable()
	{
		if(TimeData.Instance() != null)
		{
			TimeData.Instance().RemovePauseRequest(this);
		}
	}
}
