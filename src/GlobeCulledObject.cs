/*
 * Shows or hides an object on the globe according to how its up axis lines up with the camera
 * direction passed to UpdateState. While enabled it is registered with GlobeCullingController, but
 * only if that controller exists at the moment it is enabled or disabled. When visibility flips,
 * its own renderers, the active state of its direct children and the optional FSM all switch
 * together, and then OnGlobeCullingChanged is broadcast.
 */
using UnityEngine;

public class GlobeCulledObject : MonoBehaviour
{
	public float m_viewAngleToCull = 0.35f;

	public PlayMakerFSM m_fsm;
	
	private bool m_rendering = true;
	
	private Renderer[] m_renderers;
	
	private void Awake()
	{
		Init();
	}
	
	public void Init()
	{
		// Only Renderers on this GameObject are cached; children are switched through SetActive in
		// UpdateState instead.
		m_renderers = gameObject.GetComponents<Renderer>();	
	}
  
  private void OnEnable()
  {
    if (GlobeCullingController.Instance() != null) 
		{
		  GlobeCullingController.Instance().Add(this);
    }
  }
  
  private void OnDisable()
  {
    if (GlobeCullingController.Instance() != null) 
		{
		  GlobeCullingController.Instance().Remove(this);
    }
  }
  
  public bool IsRendering()
  {
    return m_rendering;
  }
  
  public void Refresh()
  {
	// Only sets the flag and leaves renderers and children as they are, so the next UpdateState
	// changes something only if it computes culled.
	m_rendering = true;
  }
  
  public void UpdateState(Vector3 globeCameraDirection)
  {
	// The object is visible when the dot product is below minus the threshold: with the default
	// 0.35, a dot of -0.5 shows it and -0.2 culls it.
	bool rendering = Vector3.Dot(gameObject.transform.up, globeCameraDirection) < -m_viewAngleToCull;
	// Nothing is touched unless visibility changed, so repeated calls with the same result cost
	// only the dot product.
	if (m_rendering != rendering)
	{
		foreach (Renderer r in m_renderers)
		{
			r.enabled = rendering;
		}
		m_rendering = rendering;
		
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetActive(rendering);
		}
		
		if (m_fsm != null)
		{
			m_fsm.enabled = rendering;
		}
		
		// DontRequireReceiver lets objects that have no OnGlobeCullingChanged handler stay silent.
		gameObject.SendMessage( "OnGlobeCullingChanged", m_rendering, SendMessageOptions.DontRequireReceiver );
	}
  }
}
