/*
 * Edit-mode tool that replays child particle emitters. Ticking m_Play starts every emitter, then
 * stops them after the active time of the DisableAfterTime component. Timing uses
 * realtimeSinceStartup and the time recorded at the previous Update.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class ParticlePreview : MonoBehaviour {
	
	public bool	m_Play = false;
	private float m_Timer = 0.0f;
	private float m_LastUpdateTime = 0.0f;
	
	// Use this for initialization
	void Start () {
		List<ParticleEmitter> Emitters = new List<ParticleEmitter>( gameObject.GetComponentsInChildren<ParticleEmitter>() );
		for( int EmitterIndex = 0; EmitterIndex < Emitters.Count; EmitterIndex++ )
		{
			Emitters[EmitterIndex].emit = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Outside the editor Update returns at once, so no emitter is touched.
		if( !Application.isEditor )
		{
			return;	
		}
			
		if( m_Play )
		{
			m_Play = false;
			
			// Needs a DisableAfterTime component on the same object. Its active time sets how long
			// the preview runs.
			m_Timer = gameObject.GetComponent<DisableAfterTime>().m_activeTime;
			List<ParticleEmitter> Emitters = new List<ParticleEmitter>( gameObject.GetComponentsInChildren<ParticleEmitter>() );
			for( int EmitterIndex = 0; EmitterIndex < Emitters.Count; EmitterIndex++ )
			{
				Emitters[EmitterIndex].emit = true;
			}
		}
	
		if( m_Timer > 0.0f )
		{
			// Subtracts the real time elapsed since the previous Update, which the last line of
			// this method records.
			m_Timer -= ( Time.realtimeSinceStartup - m_LastUpdateTime );
			if( m_Timer <= 0.0f )
			{
				List<ParticleEmitter> Emitters = new List<ParticleEmitter>( gameObject.GetComponentsInChildren<ParticleEmitter>() );
				for( int EmitterIndex = 0; EmitterIndex < Emitters.Count; EmitterIndex++ )
				{
					Emitters[EmitterIndex].emit = false;
				}
			}
		}
		m_LastUpdateTime = Time.realtimeSinceStartup;
	}
}
