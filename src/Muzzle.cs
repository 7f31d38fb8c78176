using UnityEngine;

/// <summary>
/// The end of a gun barrel: where shots and their effects start, and the flash shown on each shot.
/// </summary>
public class Muzzle : MonoBehaviour
{
	public float m_flashTime = 0.05f;

	/// <summary>
	/// Negative while no flash shows.
	/// </summary>
	float m_hideTime = -1.0f;

	/// <summary>
	/// Restarts the flash animation when the muzzle has one; otherwise shows the flash meshes for
	/// m_flashTime.
	/// </summary>
	public void PlayAnimation()
	{
		Animation flash = animation;
		if (flash != null)
		{
			flash.Stop();
			flash.Play();
			return;
		}
		GameObjectUtils.ToggleRendering(transform, true);
		m_hideTime = Time.time + m_flashTime;
	}

	void Update()
	{
		if (m_hideTime >= 0.0f && Time.time >= m_hideTime)
		{
			GameObjectUtils.ToggleRendering(transform, false);
			m_hideTime = -1.0f;
		}
	}
}
