/*
 * Jumps the default animation clip to a random time so that copies don't play in step.
 */
using UnityEngine;

public class StartAnimationAtRandomTime : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		if( animation.clip != null )
		{
			AnimationState ClipState = animation[animation.clip.name];
			if( ClipState != null )
			{
				ClipState.time = Random.Range(0f,ClipState.length);
			}
		}
	}
}
