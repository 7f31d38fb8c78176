/*
 * Loads the ExtractionData15 scene additively when no ExtractionData instance exists, then
 * destroys itself.
 */
using UnityEngine;

class CreateExtractionData15 : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (ExtractionData.Instance() == null) {
			Device.ClearShaderCache();
			Application.LoadLevelAdditive( "ExtractionData15" );
		}

		Destroy( gameObject );
	}
}
