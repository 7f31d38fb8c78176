/*
 * Scene link between two globe locations that holds the infection spread from each end and hands
 * drawing over to GlobeInfectionLineRenderer. Its own LineRenderer is kept off.
 */
using UnityEngine;

public class GlobeLocationLink : MonoBehaviour
{
	public GlobeLocation m_locationA;
	public GlobeLocation m_locationB;
	public Vector3[] m_linePoints;
	
	private LineRenderer m_lineRenderer;

	private GlobeLocationLinkData m_data;

	public float m_infectionLevelA;
	public float m_infectionLevelB;

	private void Awake()
	{
		m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		// Drawing is done in batches by GlobeInfectionLineRenderer, so the per-link LineRenderer
		// stays disabled.
		m_lineRenderer.enabled = false;
	}

  	private void OnDestroy()
  	{
        GlobeInfectionLineRenderer.Instance().RemoveLine(this);
  	}

	public void Init(GlobeLocationLinkData data)
	{
		m_data = data;
	}

	public void SetID(int id)
	{
	}

	public GlobeLocationLinkData GetLinkData()
	{
		return m_data;
	}

    public void OnDoomsdayProtected()
    {
    }

	public void UpdateLink()
	{
        // Copies the spread levels before marking the line dirty so the next rebuild reads current
        // values.
        m_infectionLevelA = m_data.GetSpreadFromA();
        m_infectionLevelB = m_data.GetSpreadFromB();
        // If the batch renderer does not exist yet, the levels are still stored but the link is
        // not registered.
        if ( GlobeInfectionLineRenderer.Instance() ) 
        {
            GlobeInfectionLineRenderer.Instance().AddDirtyLine(this);
            m_lineRenderer.enabled = false;
        }
	}
}
