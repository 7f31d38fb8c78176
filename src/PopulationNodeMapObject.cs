/*
 * Places a population node on the globe each frame, scaled by its population.
 */
using UnityEngine;

public class PopulationNodeMapObject : MonoBehaviour
{
	private PopulationNodeData m_data;
	
	public void Init( PopulationNodeData data )
	{
		m_data = data;
	}	
	
	void LateUpdate()
	{
		Globe.Instance().SetOnGlobe( m_data.GetCurrentPosition(), transform );
		
		// Scale is 0.5 plus population over the per-node evacuation amount, capped at 1.
		float size = 0.5f + (m_data.GetPopulation()/GlobeLocationData.g_populationParams.m_evacuationPerNode);
		transform.localScale = Vector3.one * Mathf.Min(size, 1.0f);
	}
}
