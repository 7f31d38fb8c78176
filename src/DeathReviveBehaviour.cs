/*
 * Lets an enemy get back up after dying, and each death spends one of three lives. Until the lives
 * run out, it plays the death clip, waits, stands up and keeps the owner active. The third death
 * plays the clip passed in and deactivates the owner's whole hierarchy.
 */
using UnityEngine;
using System.Collections;

public class DeathReviveBehaviour : MonoBehaviour 
{
	public Animation m_animatedChild;
	public GameObject m_owner;

	public string m_deathAnimationName = "death1";
	public string m_standUpAnimation = string.Empty;
	
	private int m_lives = 3;

	void OnEnable()
	{
		StopAllCoroutines();
		// Lives refill only once they are spent, so a revived enemy keeps its remaining count.
		if ( m_lives <= 0 )
			m_lives = 3;
	}

	void OnStartDeathSequence( string animationName )
	{
		m_lives--;
		if ( m_lives > 0 )
		{
			m_animatedChild.CrossFade( m_deathAnimationName );
		}
		else
		{
			m_animatedChild.CrossFade( animationName );
		}
	
		StartCoroutine( UpdateDeathSequence() );
	}

	IEnumerator UpdateDeathSequence()
	{
		while( m_animatedChild.isPlaying )
			yield return 0;
		
		
		if ( m_lives > 0 )
		{
			// play stand up animation
			yield return new WaitForSeconds(3.0f); // wait for them to suffer before getting up
			
			m_animatedChild.CrossFade( m_standUpAnimation );
			while( m_animatedChild.isPlaying )
				yield return 0;
			
			m_owner.SetActive( true );
		}
		else
		{
			GameObjectUtils.SetActiveRecursively( m_owner, false );
		}
	}
}
