/*
 * Plays m_clip through AudioManager each time the component is enabled, relative to the player at
 * this object's position or as a plain clip.
 */
using UnityEngine;

public class PlayAudioOnEnable : MonoBehaviour
{
	public AudioClip m_clip;
	
	public float m_volume = 1.0f;
	
	public bool m_playRelativeToPlayer = true;
	
	void OnEnable()
	{
		if(m_playRelativeToPlayer)
		{
			AudioManager.Instance().PlayOneShotRelativeToPlayer(m_clip
																, m_volume
																, transform.position
																, 10.0f
																, 50.0f
																, true);
		}
		else
		{
			AudioManager.Instance().PlayClip(m_clip, m_volume, true);
		}
	}
}
