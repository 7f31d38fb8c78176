/*
 * Plays m_clip through AudioManager when OnAnimationEvent receives an ID listed in m_eventIDs,
 * either relative to the player or as a plain clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayAudioOnAnimEvent : MonoBehaviour
{
	public List<string> m_eventIDs;
	
	public AudioClip m_clip;
	
	public float m_volume = 1.0f;
	
	public bool m_playRelativeToPlayer = true;
	
	void OnAnimationEvent(string eventID)
	{
		// Events whose IDs are not in the list are ignored.
		if(m_eventIDs.Contains(eventID))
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
}
