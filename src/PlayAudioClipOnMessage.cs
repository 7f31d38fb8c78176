/*
 * Plays m_clip through AudioManager on explosion or death, either relative to the player or as a
 * plain clip; m_played blocks repeats until the component is enabled again.
 */
using UnityEngine;

class PlayAudioClipOnMessage : MonoBehaviour
{
	public AudioClip m_clip;
	
	public float m_volume = 1.0f;
	
	public bool m_playRelativeToPlayer = true;
	
	bool m_played = false;

	void OnEnable()
	{
		m_played = false;
	}
	
	void OnKilled(bool causedByPlayer)
	{
		// Killing routes through OnExplode so both share the one-play guard.
		OnExplode();
	}
	
	void OnExplode()
	{
		if(m_played)
		{
			return;
		}
		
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
		
		m_played = true;
	}
	
}
