using UnityEngine;

/// <summary>
/// The icon over a targeted enemy. Icons made by TargetReticles come from its pool (set on the
/// pooled prefab); others sit on the enemy and are only hidden.
/// </summary>
public class TargetIcon : MonoBehaviour
{
	public bool m_isPooled = false;

	/// <summary>
	/// Called when the enemy dies.
	/// </summary>
	public void RemoveIcon()
	{
		if (TargetReticles.Instance() != null)
		{
			TargetReticles.Instance().RemoveTargetIcon(transform.parent, this);
		}
		else
		{
			GameObjectUtils.ToggleRendering(transform, false);
		}
	}
}
