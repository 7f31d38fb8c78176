/*
 * Logs a "deprecated" error, tagged with its game object, on Awake and does nothing else.
 */
using UnityEngine;

public class HudButton : MonoBehaviour {
	
	void Awake () {		
		Debug.LogError("RYO: deprecated", gameObject);
	}
}
