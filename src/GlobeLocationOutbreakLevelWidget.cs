using UnityEngine;

public class GlobeLocationOutbreakLevelWidget : MonoBehaviour
{
	public string m_animName = "PopulationLevel_Large";
	
	private Animation m_animation;
	private AnimationState m_animState;

	private float m_currentLevel = -1.0f;

	private GlobeLocationData m_data;

	private GlobeCulledObject m_culler;

	private void Awake()
	{
	    // Stays disabled until Init supplies data, so Update never runs without m_data.
	    enabled = false;
	}

	private void Start()
	{
		m_animation = animation;

        m_animState = m_animation[m_animName];
		m_animation.clip = m_animState.clip;
		
		m_animation.Stop();

		m_culler = GameObjectUtils.FindComponentInParents(transform, typeof(GlobeCulledObject)) as GlobeCulledObject;
	}

	public void Init(GlobeLocationData data)
	{
		m_data = data;
		enabled = true;
	}

	void Update()
	{
		// No updates while culled; m_currentLevel stays stale, so the gauge catches up when
		// visible again.
		if ( m_culler == null || !m_culler.IsRendering() )
		{
			return;
		}

		if ( m_currentLevel != m_data.GetOutbreakLevel() )
		{
			m_currentLevel = m_data.GetOutbreakLevel();
			m_animation.Play();
			// The level scales to a time in the clip, e.g. 0.5 of a 2-second clip samples at 1
			// second, and the pose is held by stopping right after sampling.
			m_animState.time = m_animation.clip.length * m_currentLevel;
			m_animation.Sample();
			m_animation.Stop();
		}
	}
};
