/*
 * Keeps a list of registered GlobeAudioClips and sets their volumes each frame from the camera.
 * Volume falls off with the angle between the camera's direction from the world origin and each
 * clip's position. Looping clips are stopped while silent and restarted once audible, without
 * leaving the list. Entries whose object is destroyed or inactive are dropped. Awake sets the
 * static instance that clips use to register.
 */
using UnityEngine;
using System.Collections.Generic;

class GlobeAudioManager : MonoBehaviour 
{
	private static GlobeAudioManager g_instance = null;
	public static GlobeAudioManager Instance()	{ return g_instance; }
	
	List<GlobeAudioClip> m_managedSources = new List<GlobeAudioClip>(64);
	
	//--------------------------------------------------------------------------------------

	void Awake()
	{
		g_instance = this;
	}
	
	//--------------------------------------------------------------------------------------
	
	public void ManageSource(GlobeAudioClip source)
	{
		// Contains stops a replayed clip from being added twice. It costs a linear scan.
		if(!m_managedSources.Contains(source))
		{
			source.Source().volume = 0.0f;
			m_managedSources.Add(source);
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	public void RemovedManagedSource(GlobeAudioClip source)
	{
		m_managedSources.Remove(source);
	}
	
	//--------------------------------------------------------------------------------------
	
	void Update() 
	{
		// we can get here between levels - if no camera exists, just bail
		if(GlobeCamera.Instance() == null)
		{
			return;
		}
		
		Vector3 cameraPos = GlobeCamera.Instance().transform.position;
		Vector3 cameraDirection = cameraPos.normalized;

		// Iterates backwards so RemoveAt(i) does not shift entries still to be visited.
		for(int i = m_managedSources.Count - 1 ; i >= 0 ; i--)
		{
			GlobeAudioClip sourceParams = m_managedSources[i];
			
			// The null test also catches destroyed Unity objects, which compare equal to null.
			if(sourceParams != null && sourceParams.gameObject.activeInHierarchy)
			{
				
				AudioSource source = sourceParams.Source();
				
				// Silent loops are stopped but stay managed, so they restart by themselves when
				// the camera turns back toward them.
				if(source.loop)
				{
					SetVolume(sourceParams, cameraDirection);
					
					if(source.volume > 0.0f)
					{
						if(!source.isPlaying)
						{
							source.Play();
						}
					}
					else
					{
						source.Stop();
					}
				}
				else 
				{
					// Finished one-shots are skipped here. They stay in the list until Stop is
					// called or their object goes inactive.
					if(source.isPlaying)
					{
						SetVolume(sourceParams, cameraDirection);
					}
				}
			}
			else
			{
				m_managedSources.RemoveAt(i);
			}
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	private void SetVolume(GlobeAudioClip sourceParams, Vector3 cameraDirection)
	{
		// Angle between the camera direction and the source position, both taken from the world
		// origin. For example, with a fall-off of 30° and d = 15°, InverseLerp gives 0.5. Any d of
		// 30° or more gives 0. That factor is then scaled by base volume and the player's sfx
		// volume.
		float d = Vector3.Angle(cameraDirection, sourceParams.transform.position);
		sourceParams.Source().volume = sourceParams.m_baseVolume * Mathf.InverseLerp(sourceParams.m_fallOffAngle, 0.0f, d) * PlayerPreferences.Instance().sfxVolume; 
	} 
}
