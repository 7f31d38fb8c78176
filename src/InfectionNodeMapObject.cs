/*
 * Places an infection node marker on the globe each frame and sizes and animates it by the node's
 * health; CheckState keeps its active state matched to the data.
 */
using UnityEngine;

public class InfectionNodeMapObject : MonoBehaviour
{
	private InfectionNodeData m_data;
	public Transform m_centre;
	public Animation m_healthAnimation;
	private AnimationState m_healthState;
	
	public void Awake()
	{
		m_healthState = m_healthAnimation["InfectionNodeHealth"];
	}
	
	public void Init( InfectionNodeData data )
	{
		m_data = data;
	}

	public void CheckState()
	{
		if (m_data.IsActive() != this.gameObject.activeInHierarchy)
		{
			GameObjectUtils.SetActiveRecursively( this.gameObject, m_data.IsActive() );
		}
	}
	
	void LateUpdate()
	{
		Globe.Instance().SetOnGlobe( m_data.GetCurrentPosition(), transform );
		
		// Health 0 gives 0.25 and health 1 gives 1; the cap still holds if health exceeds 1.
		float size = 0.25f + (0.75f * m_data.GetHealth());
		
		m_centre.localScale = Vector3.one * Mathf.Min(size, 1.0f);
		
		m_healthAnimation.Play();
		// Full health samples the start of the clip and zero health samples its end.
		m_healthState.normalizedTime = 1.0f - m_data.GetHealth();
		m_healthAnimation.Sample();
		m_healthAnimation.Stop();
	}	
}
