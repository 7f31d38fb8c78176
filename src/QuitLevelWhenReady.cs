/*
 * Persistent helper for automatic debug runs. After each level load it waits until the world grid
 * reports ready, lets the level run for twenty seconds, then reloads the DebugLoadLevel scene.
 */
using System.Collections;
using UnityEngine;

class QuitLevelWhenReady : MonoBehaviour
{
	void OnLevelWasLoaded(int levelIndex)
	{
		// Restarting on every load means only one quit countdown is ever pending.
		StopAllCoroutines();
		StartCoroutine(QuitWhenReady());
	}
	
	IEnumerator QuitWhenReady()
	{
		while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
		{
			yield return 0;
		}

		yield return new WaitForSeconds(20.0f);
        Application.LoadLevel("DebugLoadLevel");
	}
}
