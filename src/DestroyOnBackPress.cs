using UnityEngine;

class DestroyOnBackPress : MonoBehaviour
{

	// Update is called once per frame
	void Update()
	{
		// Escape is also what the Android back button sends.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// quit up
			Destroy(gameObject);
		}
	}
}
