/*
 * Holds one killed callback and one enabled callback per enemy object. It forwards Unity's enable
 * event and the OnKilled message to them. Setting a callback replaces the previous one.
 */
using UnityEngine;

public delegate void OnKilledCallback(GameObject enemy, bool causedByPlayer);
public delegate void OnEnabledCallback(GameObject enemy);

public class EnemyCallbacks : MonoBehaviour 
{
	private OnKilledCallback m_onKilledCallback;
	private OnEnabledCallback m_onEnabledCallback;
	
	public void SetOnKilledCallback( OnKilledCallback callback )
	{
		m_onKilledCallback = callback;
	}
	
	public void SetOnEnabledCallback( OnEnabledCallback callback )
	{
		m_onEnabledCallback = callback;
	}
	
	// Unity
	void OnEnable()
	{
		if ( m_onEnabledCallback != null )
			m_onEnabledCallback( this.gameObject );
	}
	
	// Callbacks
	
	void OnKilled( bool causedByPlayer )
	{
		// Does nothing when no callback was set.
		if ( m_onKilledCallback != null )
			m_onKilledCallback( this.gameObject, causedByPlayer );
	}
}
