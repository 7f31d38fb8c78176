/*
 * Logs a "deprecated" error, tagged with its game object, when the component wakes, and has no
 * other behaviour.
 */
using UnityEngine;

internal class CharacterUpgradePanel : MonoBehaviour {

	void Awake () {
		Debug.LogError("RYO: deprecated", gameObject);
	}
}
