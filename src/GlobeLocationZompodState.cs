/*
 * Shows a zompod marker. UpdateState sends a state code to a PlayMaker machine whenever the code
 * changes, and Update scales the model with infection and runs an outbreak siren.
 */
using UnityEngine;

public class GlobeLocationZompodState : MonoBehaviour
{
	private enum eState
	{
		OPEN = 0,
		CLOSED,
		OUTBREAKING,
		WAITING,
		DYING,
		NUM
	};
	
	private GlobeLocationData m_data;
	private PlayMakerFSM m_fsm;
	public Animation m_sizeAnim;
	private AnimationState m_sizeAnimState;
	private GlobeAudioClip m_siren;
	
	private eState m_state = eState.NUM;
	/// <summary>
	/// Set to -1 so the first Update always samples the size animation.
	/// </summary>
	private float m_infection = -1.0f;
	
	public void Init( GlobeLocationData data )
	{
		m_data = data;
		m_infection = -1.0f;
		
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		
		m_sizeAnimState = m_sizeAnim["FE_ZompodSizeAnim"];
		m_siren = gameObject.GetComponent<GlobeAudioClip>();
		
		UpdateState();
		
		m_fsm.SendEvent("ON_INITIALIZE");
	}
	
	private eState GetState()
	{
		// Checked in priority order: a waiting outbreak, then an outbreak in progress, then a
		// feeding link; otherwise the state is OPEN.
		if (m_data.IsOutbreakWaiting())
		{
			return eState.WAITING;
		}
		
		if (m_data.IsOutbreakInProgress())
		{
			return eState.OUTBREAKING;
		}
		
		if (m_data.IsLinkedToFeedingLocation())
		{
			return eState.CLOSED;
		}

		return eState.OPEN;
	}
		
	public void UpdateState()
	{	
		eState state = GetState();
		if (state != m_state)
		{
			m_state = state;

			// hasZompod is false only while an outbreak is waiting. zompodState carries the enum
			// value, so CLOSED sends 1.
			m_fsm.Fsm.GetFsmBool("hasZompod").Value = (m_state != eState.WAITING);
			m_fsm.Fsm.GetFsmInt("zompodState").Value = (int)state;
			m_fsm.SendEvent("ON_CHANGED");
		}
	}

	// This is bad form - constantly updating every frame but there is no other way to
	// get constant upates as a zompod attracts/removes locations from it
	void Update()
	{
		if (m_infection != m_data.GetInfectionLevel())
		{
			m_infection = m_data.GetInfectionLevel();
			m_sizeAnim.Play();
			// Poses the size clip at the infection fraction of its length: infection 0.4 on a 2
			// second clip samples 0.8 seconds, and Stop leaves that pose without playing on.
			m_sizeAnimState.time = m_sizeAnimState.length * m_data.GetInfectionLevel();
			m_sizeAnim.Sample();
			m_sizeAnim.Stop();
		}
		
		if (m_data.IsOutbreakInProgress() )
		{
			if (!m_siren.IsPlaying())
			{
				m_siren.PlayLooped();
				m_siren.m_baseVolume = 1;
			}
		}
		else
		if (m_siren.m_baseVolume > 0.0f)
		{
			// After an outbreak the volume fades by 0.2 per second, taking 5 seconds to go from 1
			// to 0, and then the siren stops.
			m_siren.m_baseVolume -= 0.2f*Time.deltaTime;
			if (m_siren.m_baseVolume <= 0.0f)
			{
				m_siren.Stop();
			}
		}
		
	}
}
