/*
 * Scene marker for a globe location that makes sure it has a GlobeCulledObject and, once Init
 * gives it an ID, finds or creates the matching GlobeLocationData from its name, locale, long/lat
 * and world position.
 */
using UnityEngine;

public class GlobeLocation : MonoBehaviour
{
	public eLocale m_locale;

	private int m_id = -1;
	
	private GlobeLocationData m_data;
	
	private void Awake()
	{
		GlobeCulledObject culler =	gameObject.GetComponent<GlobeCulledObject>();
		if (culler == null)
		{
			culler = gameObject.AddComponent<GlobeCulledObject>();
			// Set to the same value as the field default so the culling threshold is explicit.
			culler.m_viewAngleToCull = 0.35f;
		}
	}

	public void Init(int id)
	{
    	m_id = id;
	    // The long/lat comes from the local position on the globe.
	    m_data = GlobeDataController.Instance().FindOrCreateGlobeLocationData(m_id, this.name, m_locale, Globe.Instance().GetLongLatFromLocal(this.transform.localPosition), this.transform.position);
	}

	public void PostLinkInit()
	{
	    // Lets other components on this object set themselves up from the location data.
	    gameObject.SendMessage( "OnInit", m_data );
	}

	public int GetID()
	{
		return m_id;
	}

	public GlobeLocationData GetData()
	{
		return m_data;
	}
  
  	public void OnProfileUpdated()
  	{
  	}
}
