/*
 * Wraps an AudioSource created at Awake so that GlobeAudioManager controls its volume. Each play
 * call starts the source silent and registers it with the manager. The manager then sets the
 * volume every frame from how far the source lies from the camera's direction, and Stop
 * unregisters it. If no manager exists, play calls do nothing. m_playOnEnable makes enabling start
 * the clip, looped or one-shot, and disabling stop it.
 */
using UnityEngine;

public class GlobeAudioClip : MonoBehaviour 
{ 
	public	AudioClip	m_clip;
	public	bool		m_playOnEnable;
	public	bool		m_loopOnEnable;

	public	float		m_pitch = 1.0f;
	
	public	float		m_baseVolume = 1.0f;
	/// <summary>
	/// Degrees between the camera direction and this object's position at which the manager's
	/// volume reaches zero.
	/// </summary>
	public	float		m_fallOffAngle = 30.0f;

	private AudioSource m_source;
	
	//--------------------------------------------------------------------------------------
	
	void Awake()
	{
		// Created in Awake because Unity calls Awake before OnEnable, and OnEnable may play at
		// once.
		m_source = gameObject.AddComponent<AudioSource>();
		m_source.clip = m_clip;
		m_source.playOnAwake = false;
		// Starts silent. Only the manager sets an audible volume.
		m_source.volume = 0.0f;
		m_source.Stop();
	}
	
	//--------------------------------------------------------------------------------------

	void OnEnable()
	{
		if(m_playOnEnable)
		{
			if(m_loopOnEnable)
			{
				PlayLooped();
			}
			else
			{
				PlayOneShot();
			}
		}
	}
	
	//--------------------------------------------------------------------------------------

	void OnDisable()
	{
		// Only clips that play automatically on enable are stopped here. A clip started by hand
		// keeps its manager registration until Stop or until its object goes inactive.
		if(m_playOnEnable)
		{
			Stop();
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	void OnDestroy()
	{
		Stop();
	}
	
	//--------------------------------------------------------------------------------------
	
	public AudioSource Source()
	{
		return m_source;
	}
	
	//--------------------------------------------------------------------------------------
	
	public virtual void PlayLooped()
	{
		m_source.loop = true;
		// Volume is reset to zero on every play. The manager's next Update sets the real level.
		m_source.volume = 0.0f;
		m_source.pitch = m_pitch;
		
		// Without a manager the source is set up but never started.
		if(GlobeAudioManager.Instance() != null)
		{
			m_source.Play();
			GlobeAudioManager.Instance().ManageSource(this);
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	public void PlayOneShot()
	{
		// The setup lives in a protected virtual method so subclasses can change parameters before
		// playback.
		SetupAndPlayOneShot();
	}
	
	protected virtual void SetupAndPlayOneShot()
	{
		m_source.loop = false;
		m_source.volume = 0.0f;
		m_source.pitch = m_pitch;
		
		if(GlobeAudioManager.Instance() != null)
		{
			m_source.Play();
			GlobeAudioManager.Instance().ManageSource(this);
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	public void Stop()
	{
		m_source.Stop();
		// Uses Unity's object-to-bool conversion, which is false for a missing or destroyed
		// manager.
		if(GlobeAudioManager.Instance())
		{
			GlobeAudioManager.Instance().RemovedManagedSource(this);
		}
	}
	
	//--------------------------------------------------------------------------------------
	
	public bool IsPlaying()
	{
		return m_source.isPlaying;
	}
}
