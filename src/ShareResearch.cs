using UnityEngine;

/// <summary>
/// Passes a finished research message on to further objects, so one unlock can upgrade several
/// items.
/// </summary>
public class ShareResearch : MonoBehaviour
{
	public GameObject[] m_targets;

	//called by Researchable when an item is unlocked
	public void OnResearchFinished()
	{
		foreach(GameObject target in m_targets)
		{
			target.SendMessage("OnResearchFinished");
		}
	}
}
