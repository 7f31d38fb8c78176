using UnityEngine;

/// <summary>
/// Rebuilds the UIPanel on its object after its contents have changed.
/// </summary>
public class UIPanelRebuilder : MonoBehaviour
{
	public void Rebuild()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Refresh();
		}
	}
}
