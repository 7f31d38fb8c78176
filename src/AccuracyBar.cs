/*
 * Logs a "deprecated" error when the component wakes and otherwise does nothing.
 */
using UnityEngine;

internal class AccuracyBar : MonoBehaviour {
 
	void Awake() {
		Debug.LogError("RYO: deprecated");
	}
}
