/*
 * Flies a missile over the globe from its start point to a location, arcing up and back down, then
 * nukes that location and shows the blast. Init must run first to fix the start and target
 * directions, the flight time and the peak height. Update then advances m_t from 0 to 1 each
 * frame. At 1 it nukes the location, shows m_nuke and records the hit time, and after m_effectTime
 * seconds it hides the whole object.
 */
using UnityEngine;

public class DoomsdayMissileMapObject : MonoBehaviour
{
	public float m_radialSpeed = 60.0f;
	public float m_accendSpeed = 10.0f;
	public float m_decendSpeed = 10.0f;
	public float m_effectTime = 3.0f;
	public GameObject m_nuke;
	public float m_heightFactor = 100.0f;
	public float m_minHeight = 250.0f;
	public float m_maxHeight = 1000.0f;
	
	private GlobeLocationData m_location;
	private Vector3 m_startPosition = Vector3.zero;
	private Vector3 m_radialDirection = Vector3.one;
	private Vector3 m_startRadialDirection = Vector3.one;
	private Vector3 m_targetRadialDirection = Vector3.one;
	
	private float m_groundHeight;
	private float m_targetHeight;	
	/// <summary>
	/// Stays negative until impact; Update and IsFinished treat any positive value as meaning the
	/// missile has hit.
	/// </summary>
	private float m_hitTime = -1000.0f;
	private float m_timeToReachTargetRecip = 0.0f;
	private float m_t = 0.0f;
		
	void Awake()
	{	
		GameObjectUtils.SetActiveRecursively(m_nuke, false);	
	}
	
	public void Init(Vector3 startPosition, GlobeLocationData location)
	{
		m_location = location;
		m_startPosition = startPosition;
		transform.position = m_startPosition;
		
		m_radialDirection = startPosition.normalized; 			// Slerp direction
		m_startRadialDirection = m_radialDirection; 			// Start Slerp direction
		m_targetRadialDirection = Globe.Instance().GetPosition(m_location.GetCoords()).normalized;		// Target Slerp direction
		
		// Dotting the unit direction with the start position gives the start's distance from the
		// world origin, which serves as the base radius for the whole flight.
		m_groundHeight = Vector3.Dot( m_radialDirection, startPosition); // Start Height
		
		float angle = Vector3.Angle( m_radialDirection, m_targetRadialDirection );
		// Flight time is the arc angle divided by the speed, but never under 3 seconds: a 90
		// degree arc at 60 gives 1.5, which is raised to 3. That gives a target height of
		// 3*100=300, inside the 250 to 1000 clamp.
		float time = Mathf.Max( angle / Mathf.Max( m_radialSpeed, 0.1f ), 3.0f );
		m_timeToReachTargetRecip = 1.0f / time;
		m_targetHeight = Mathf.Clamp( time * m_heightFactor, m_minHeight, m_maxHeight );
	}
	
	public bool IsFinished()
	{
		// Have hit, and reached the end of the animation
		return (m_hitTime > 0.0f) && (Time.time > m_hitTime+m_effectTime);
	}
	
	void Update()
	{
		// If we have hit, finish the effect
		if (m_hitTime > 0.0f)
		{
			if (IsFinished())
			{
				GameObjectUtils.SetActiveRecursively(gameObject, false);
			}
			return;
		}
		
		m_t = Mathf.MoveTowards( m_t, 1.0f, m_timeToReachTargetRecip*Time.deltaTime );
		
		m_radialDirection = Vector3.Slerp( m_startRadialDirection, m_targetRadialDirection, m_t );
		m_radialDirection.Normalize();
		
		float up1 = (m_targetHeight*m_t);
		float down1 = (m_targetHeight*(1.0f-m_t));
		// Lerping t*H toward (1-t)*H by t gives 2*H*t*(1-t), which is zero at both ends and H/2 at
		// t=0.5, so a 300 height peaks 150 above the base radius.
		float currentHeight = Mathf.Lerp(up1, down1, m_t);
		
		transform.position = m_radialDirection * (m_groundHeight+currentHeight); 
		
		// Nuke off
		if (m_t >= 1.0f)
		{
			m_location.Nuke();
			Globe.Instance().SetOnGlobe( m_location.GetCoords(), m_nuke.transform );
			GameObjectUtils.SetActiveRecursively(m_nuke, true);				
			m_hitTime = Time.time;
		}
	}
}
