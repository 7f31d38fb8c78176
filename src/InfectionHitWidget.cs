/*
 * Shows a percentage label over an infection node for 3 seconds, following the node's screen
 * position each frame.
 */
using UnityEngine;

public class InfectionHitWidget : MonoBehaviour
{
	private UILabel m_percentage;
	private Camera m_camera;
	
	public InfectionNodeData m_data = null;
	private float m_disableTime = -1.0f;
	
	void Awake()
	{
		m_percentage = gameObject.GetComponentInChildren<UILabel>();
	}
	
	void Start()
	{
		m_camera = GameObjectUtils.FindComponentInParents<Camera>( transform );
	}
	
	public void Init( InfectionNodeData data )
	{
		m_data = data;
		gameObject.SetActive( true );
		
		// Spread per hit times health, as a rounded-up percentage: 0.25 * 0.5 * 100 = 12.5 shows
		// 13%.
		int health = Mathf.CeilToInt(GlobeLocationData.g_zompodParams.m_maxLinkSpreadOnHit * data.GetHealth() * 100.0f);
		
		m_percentage.text = health + "%";
		
		m_disableTime = Time.time + 3.0f;
	}	
	
	public void Cancel()
	{
		gameObject.SetActive( false );
	}
	
	void Update()
	{
		if (Time.time > m_disableTime)
		{
			gameObject.SetActive( false );
			return;
		} 
		
		Vector3 worldPos = m_data.GetCurrentPosition();
		// Projects the node through the globe camera into viewport space, then back out through
		// this widget's own camera at depth 0.
		Vector3 screenPos = GlobeCamera.Instance().GetCamera().WorldToViewportPoint( worldPos );
		screenPos.z = 0.0f;
		Vector3 guiPos = m_camera.ViewportToWorldPoint( screenPos );
		transform.position = guiPos;
	}
	
	public bool IsActive()
	{
		return gameObject.activeSelf;
	}
}
