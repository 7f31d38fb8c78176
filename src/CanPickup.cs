/*
 * Marker component that pickups look for on a collider before they award anything.
 */
using UnityEngine;

class CanPickup : MonoBehaviour 
{	
	void Awake()
	{	
	}
}
