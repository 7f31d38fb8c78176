/*
 * Plays a random clip from m_clips through AudioManager when OnHurt or OnKilled arrives, with
 * every clip preloaded at Start. Hurt sounds come at most once per two seconds and skip the last
 * hurt clip; the kill sound may use any clip.
 */
using UnityEngine;

class PlayAudioClipOnHurt : MonoBehaviour
{
	public AudioClip[] m_clips;
	
	public float m_volume = 1.0f;
	
	/// <summary>
	/// Starts far in the past so the first hurt plays.
	/// </summary>
	float m_lastPlayTime = -1000.0f;
	
	void Start()
	{		
		foreach(AudioClip c in m_clips)
		{
			AudioManager.Instance().PreloadClip(c);
		}
	}
	
	void OnKilled(bool causedByPlayer)
	{
		int index = Random.Range(0, m_clips.Length);
		AudioManager.Instance().PlayOneShotRelativeToPlayer(m_clips[index]
															, m_volume
															, transform.position
															, 2.0f
															, 35.0f
															, false);
	}
	
	void OnHurt(OnHurtParams hurtParams)
	{
		if(Time.time - m_lastPlayTime <= 2.0f)
		{
			// time hasn't elapsed
			return;
		}
		int index = Random.Range(1, m_clips.Length);
		
		AudioClip clip = m_clips[index];
		
		AudioManager.Instance().PlayOneShotRelativeToPlayer(clip
															, m_volume
															, transform.position
															, 2.0f
															, 25.0f
															, false);
		
		// Swaps the played clip into slot 0, which the pick from index 1 skips, so the next hurt
		// sound differs.
		m_clips[index] = m_clips[0];
		m_clips[0] = clip;
		m_lastPlayTime = Time.time;
	}
}
