/*
 * Logs a "deprecated" error, tagged with its game object, on Awake and does nothing else.
 */
using UnityEngine;

internal class HudFade : MonoBehaviour {

	void Awake () {		
		Debug.LogError("RYO: deprecated", gameObject);
	}
}
