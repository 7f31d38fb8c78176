/*
 * Destroys its own game object when OnDestroyClicked is invoked.
 */
using UnityEngine;

class SuicideWidget : MonoBehaviour
{
	void OnDestroyClicked()
	{
		Destroy(gameObject);
	}
}
