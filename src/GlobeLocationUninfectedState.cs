/*
 * Component for a location's uninfected-state visuals; its Init takes no action.
 */
using UnityEngine;

public class GlobeLocationUninfectedState : MonoBehaviour
{
	public void Init( GlobeLocationData data )
	{
	}
}
