/*
 * Plays a death animation on a child and, when m_disableWhenKilled is set, deactivates the owner
 * once that animation stops playing.
 */
using UnityEngine;
using System.Collections;

public class DeathBehaviour : MonoBehaviour 
{
	public Animation m_animatedChild;
	public GameObject m_owner;
	public string m_animationName = string.Empty;
	public bool m_disableWhenKilled = true;
	
	void OnEnable()
	{
		// Clears any coroutine left from an earlier death when the object is enabled again.
		StopAllCoroutines();
	}
	
	void OnStartDeathSequence( string animationName )
	{
		m_animationName = animationName;
		StartDeathSequence();
	}
	
	public void StartDeathSequence()
	{		
		m_animatedChild.CrossFade( m_animationName );
		
		if ( m_disableWhenKilled )
			StartCoroutine( UpdateDeathSequence() );
	}

	IEnumerator UpdateDeathSequence()
	{
		while( m_animatedChild.isPlaying )
			yield return 0;
		
		m_owner.SetActive( false );
	}
}
