/*
 * Component for a location's protected-state visuals; its Init takes no action.
 */
using UnityEngine;

public class GlobeLocationProtectedState : MonoBehaviour
{
	public void Init( GlobeLocationData data )
	{
	}	
}
