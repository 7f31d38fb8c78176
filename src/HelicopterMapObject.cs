/*
 * Shows one helicopter on the globe from its HelicopterData. Update moves it to its current
 * coordinates, turns it toward its target and mirrors its status into the PlayMaker int
 * vehicleState. Init must run before Update, since it supplies the data and looks up that
 * variable.
 */
using UnityEngine;

public class HelicopterMapObject : MonoBehaviour
{
	enum eState
	{
		AT_HQ = 0,
		FLYING,
		AT_TARGET_ACTIVE,
		AT_TARGET_IDLE,
	}

	private HelicopterData m_data;
	private PlayMakerFSM m_fsm;
	private HutongGames.PlayMaker.FsmInt m_vehicleState;
	
	public GlobeAudioClip m_chopperSound;

	void Awake()
	{
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		
		// A culler is added only when the prefab lacks one.
		GlobeCulledObject culler = gameObject.GetComponent<GlobeCulledObject>();
		if (culler == null)
		{
			culler = gameObject.AddComponent<GlobeCulledObject>();
			culler.m_viewAngleToCull = 0.3f;		// Always keep visible - small angle
		}
	}
	
	public void Init( HelicopterData data )
	{
		m_data = data;
		Globe.Instance().SetOnGlobe( m_data.GetCurrentCoords(), transform );

		m_vehicleState = m_fsm.FsmVariables.FindFsmInt("vehicleState");
	}
	
	public int GetHelicopterID()
	{
		return m_data.GetID();
	}
	
	void Update()
	{
		if (m_data.IsActive())
		{
			transform.position = Globe.Instance().GetPosition(m_data.GetCurrentCoords());			
			
			// Aims at a point 100 along the path toward the target, using the position as the up
			// vector. The turn is skipped when that point lies within about 3.16 units, a squared
			// distance of 10.
			Vector3 nextPosition = Globe.Instance().GetNextPosition( m_data.GetCurrentCoords(), m_data.GetTargetCoords(), 100.0f ); 		
			Vector3 direction = nextPosition - transform.position;
			if (direction.sqrMagnitude > 10.0f)
				transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( direction, transform.position ), Time.deltaTime );
		}
		UpdateFsmState();
	}
	
	private void UpdateFsmState()
	{
		// Checked in order: at base, not yet at a location (flying), busy at the target, or idle
		// there.
		if (m_data.IsAtBase())
		{
			m_vehicleState.Value = (int)eState.AT_HQ;
		}
		else
		if (!m_data.IsAtLocation())
		{
			m_vehicleState.Value = (int)eState.FLYING;
		}
		else
		if (m_data.IsPerformingAction())
		{
			m_vehicleState.Value = (int)eState.AT_TARGET_ACTIVE;		
		}
		else
		{
			m_vehicleState.Value = (int)eState.AT_TARGET_IDLE;		
		}
		
		// The rotor sound loops whenever the helicopter is away from base.
		if (m_data.IsAtBase())
		{
			if (m_chopperSound.IsPlaying())
				m_chopperSound.Stop();
		}
		else
		{
			if (!m_chopperSound.IsPlaying())
				m_chopperSound.PlayLooped();
		}
				
	}
	
	public void OnHelicopterClicked()
	{
		FrontEndStateController.Instance().OnHelicopterSelected(m_data);
	}
	
	public HelicopterData GetHelicopterData()
	{
		return m_data;
	}
}
