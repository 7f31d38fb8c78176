/*
 * Keeps one location's population display in step with its data. It moves a population animation
 * to the pose for current population over maximum, and it sets a named state on a child state
 * machine. The component stays disabled from Awake until Init supplies the data, so Update never
 * runs before m_data exists. Start caches the animation state, the nearest culler up the hierarchy
 * and the child state machine. Update does nothing while there is no culler or the culler is not
 * rendering, so population and state changes are only picked up while visible.
 */
using UnityEngine;

public class GlobeLocationPopulationWidget : MonoBehaviour
{
	///////////////////////////////////////
	///////////////////////////////////////
	/// Widget
	///////////////////////////////////////
	///////////////////////////////////////
	
	private enum eState
	{
		EVACUATING,
		EVACUATED,
		KILLED,
		NORMAL,
		STUCK,
	};
		
	////////////////////////////////
	/// Private
	
	private Animation 							m_animation;
	private AnimationState 						m_animState;
	
	private GlobeLocationData 					m_data;
	private GlobeCulledObject 					m_culler;
	private SimpleStateMachine 					m_simpleStateMachine;
	
	
	////////////////////////////////
	/// Editable
	
	public string 								m_animName = "PopulationLevel_Large";
	/// <summary>
	/// Reciprocal of the maximum population, set in Init so Update can multiply instead of divide.
	/// A maximum of zero gives positive infinity in float division.
	/// </summary>
	private float 								m_invMaxPopulation = 1.0f;
	
	
	void Awake()
	{
		// Off until Init, because Update reads m_data without checking it.
		enabled = false;
	}
	

	void Start ()
	{		
		// Init animation
		m_animation = animation;
		m_animState = m_animation[m_animName];

		// Making the named state's clip the default and stopping it leaves the animation idle;
		// Update applies poses by hand.
		m_animation.clip = m_animState.clip;
		m_animation.Stop();
		
		m_culler = GameObjectUtils.FindComponentInParents(transform, typeof(GlobeCulledObject)) as GlobeCulledObject;
		
		m_simpleStateMachine = gameObject.GetComponentInChildren<SimpleStateMachine>();
	}
	
	public void Init(GlobeLocationData data)
	{
		m_data = data;
		
		m_invMaxPopulation = 1.0f / (float)m_data.GetMaxPopulation();
		
		enabled = true;
	}
	
	/// <summary>
	/// Starts at -1 so the first rendered Update differs from any real population and samples the
	/// animation once.
	/// </summary>
	private float m_currentPopulation = -1.0f;
	void Update ()
	{				
		if (m_culler == null || m_culler.IsRendering() == false)
			return;
		
		if (m_currentPopulation != m_data.GetCurrentPopulation())
		{
			m_currentPopulation = m_data.GetCurrentPopulation();
			
			// Fraction of the clip to show, e.g. 250 of a 1000 maximum gives 0.25, so the pose is
			// taken a quarter of the way into the clip.
			float animPercent = m_currentPopulation * m_invMaxPopulation;
	
			// Play, set time, Sample, then Stop applies the pose at that time once without letting
			// the clip run on.
			m_animation.Play();
			m_animState.time = m_animation.clip.length * animPercent;
			m_animation.Sample();
			m_animation.Stop();
		}
		
		// The checks run in priority order and the first match returns, so evacuated outranks
		// killed, killed outranks stuck, and stuck outranks evacuating; NORMAL is only reached
		// when none match.
		if (m_currentPopulation <= float.Epsilon)
		{
			// evacuated
			m_simpleStateMachine.SetState(eState.EVACUATED.ToString(), false);
			return;
		}
		
		if (m_currentPopulation > 0.0f && m_data.IsLinkedToZomPod())
		{
			// killed by zom pods
			m_simpleStateMachine.SetState(eState.KILLED.ToString(), false);
			return;
		}
		
		if (m_data.IsPopulationTrapped())
		{
			// trapped by zom pods
			m_simpleStateMachine.SetState(eState.STUCK.ToString(), false);
			return;
		}
		
		if (m_data.IsEvacuating())
		{
			// evacuating
			m_simpleStateMachine.SetState(eState.EVACUATING.ToString(), false);
			return;
		}
		
		m_simpleStateMachine.SetState(eState.NORMAL.ToString(), false);
	}
}
