/*
 * Touch-steerable view cone on the XZ plane. It claims touches that begin near its origin inside
 * its angle, turns to follow the drag, and swaps between four models for the active and pressed
 * combinations. GetTarget returns the nearest collider on the attackable layers that lies inside
 * the cone and has no solid geometry in the way. Callbacks are registered with PlayerControls on
 * enable and removed on disable.
 */
using UnityEngine;

internal enum eSightConeState
{
	INACTIVE = 0,
	INACTIVE_PRESSED,
	ACTIVE,
	ACTIVE_PRESSED,
	/// <summary>
	/// Count sentinel. The four real states index m_models, so their order must match the model
	/// array.
	/// </summary>
	NUM_STATES,
}

class SightCone : MonoBehaviour
{
	public float m_coneLength = 20.0f;
	public float m_coneAngle = 30.0f;
    public GameObject[] m_models = new GameObject[(int)eSightConeState.NUM_STATES];
    private eSightConeState m_state = eSightConeState.INACTIVE;
    /// <summary>
    /// Reused for each candidate in GetTarget to avoid building a new ray per collider.
    /// </summary>
    private Ray g_ray = new Ray();

	float m_cosAngle;
	
	bool m_active;
	bool m_pressed;
	
	void Start()
	{
		// Cosine of the half angle, so being inside the cone reduces to comparing a dot product:
		// 30 degrees gives cos 15°, about 0.966.
		m_cosAngle = Mathf.Cos (Mathf.Deg2Rad*m_coneAngle*0.5f);
		if (m_coneAngle > 355.0f)
		{
			// Wider than 355 degrees counts as a full circle. A cosine can't go below -1, so -2
			// lets every direction pass.
			m_cosAngle = -2.0f; // eveything is inside
		}
		
        foreach (GameObject model in m_models)
        {
            model.SetActive(false);
        }

        if ( m_models.Length > 0)
        {
            m_models[(int)m_state].SetActive(true);
        }
	}

    public void SetModelState()
    {
        // Needs exactly one model per state. Any other count leaves the models as they are.
        if (m_models.Length != 4)
        {
            return;
        }

        eSightConeState newState;
        if ( m_pressed )
        {
            newState = m_active ? eSightConeState.ACTIVE_PRESSED : eSightConeState.INACTIVE_PRESSED;
        }
        else
        {
            newState = m_active ? eSightConeState.ACTIVE : eSightConeState.INACTIVE;
        }

        // The old model is hidden before the new one is shown, so that when the state is unchanged
        // the same model ends up visible.
        m_models[(int)m_state].SetActive(false);
        m_models[(int)newState].SetActive(true);
        m_state = newState;  
    }

	void OnEnable()
	{
		if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().AddActor(
			    new BidForScreenTouchCallback(this.BidForScreenTouchCallback),
			    new BeginScreenTouchCallback(this.BeginScreenTouchCallback),
			    new UpdateScreenTouchCallback(this.UpdateScreenTouchCallback),
			    new EndScreenTouchCallback(this.EndScreenTouchCallback));
		}
		
	}

	void OnDisable()
	{
		if (PlayerControls.Instance() != null)
		{
			// Fresh delegates are passed here. C# delegates compare equal when their target and
			// method match, so they can identify the ones added in OnEnable.
			PlayerControls.Instance().RemoveActor(
			    new BidForScreenTouchCallback(this.BidForScreenTouchCallback),
			    new BeginScreenTouchCallback(this.BeginScreenTouchCallback),
			    new UpdateScreenTouchCallback(this.UpdateScreenTouchCallback),
			    new EndScreenTouchCallback(this.EndScreenTouchCallback));
		}
	}

	float BidForScreenTouchCallback(Vector2 screenPosition)
	{
		Vector3 worldPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition, 0.0f); 

		Vector3 direction = worldPosition - transform.position;
		float distance = direction.magnitude;
		// A touch is claimed only within 5 units of the cone origin. A touch exactly on the origin
		// divides by zero, gives NaN, fails the comparison and returns -1.
		if (distance < 5.0f * 1.0f)
		{
			// Dotting the normalised direction with forward gives the cosine of the angle, which
			// is checked against the half-angle cosine.
			float angle = Vector3.Dot(direction*(1.0f/distance),transform.forward);
			
			if (angle > m_cosAngle)
			{
				return 1.0f;
			}
		}
		return -1.0f;
	}
    
	void BeginScreenTouchCallback(Vector2 screenPosition)
	{
		m_pressed = true;
        SetModelState();
	}

	void UpdateScreenTouchCallback(Vector2 screenPosition)
	{
		Vector3 worldPosition= InputUtils.GetScreenPositionOnXZPlane(screenPosition, 0.0f); 

		Vector3 direction = worldPosition - transform.position;
		// Height is dropped so the cone only turns about the vertical axis.
		direction.y = 0.0f;
		direction.Normalize();
		
		transform.rotation = Quaternion.LookRotation(direction);
	}
	
	void EndScreenTouchCallback(Vector2 screenPosition)
	{
		m_pressed = false;
		SetModelState();
	}
	
	
	public void SetActive(bool toggle)
	{
		// An unchanged flag returns early and skips a needless model swap.
		if (m_active == toggle)
		{
			return;
		}
		
		m_active = toggle;
		SetModelState();
	}
	
	public GameObject GetTarget()
	{
		float halfLength= m_coneLength * 0.5f;

		Collider[] hits;
		// A cone wider than 90 degrees reaches sideways and back, so it searches a full sphere of
		// cone length around the origin. A narrower cone uses a sphere of half that radius centred
		// half a length ahead, which reaches from the origin out to the tip along the axis.
		if (m_coneAngle > 90.0f)
		{
			hits = Physics.OverlapSphere( transform.position, m_coneLength, (int)LayerManager.m_playerAttackableLayers);
		}
		else
        {
        	hits = Physics.OverlapSphere(transform.position + transform.forward*halfLength, halfLength, (int)LayerManager.m_playerAttackableLayers);
        }

		GameObject closestVisible = null;
		
		float closestDistanceSqr = float.PositiveInfinity;

        foreach (Collider hit in hits)
        {
			Vector3 direction = hit.transform.position - transform.position;
			float distanceSqr = direction.sqrMagnitude;
			// Only candidates nearer than the best one so far get the more costly angle and
			// line-of-sight checks. Distance is measured to the collider's transform position, not
			// its surface.
			if (distanceSqr < closestDistanceSqr)
			{
				g_ray.origin = transform.position;
				// Unity's Ray normalises the direction it is given, so the dot product below is a
				// true cosine.
				g_ray.direction = direction;
			
				float cosAngle = Vector3.Dot(g_ray.direction,transform.forward);
				if (cosAngle > m_cosAngle)
				{
					RaycastHit hitInfo;
					
					// The candidate is kept only if no solid-world collider lies between the
					// origin and it.
					if ( !Physics.Raycast(g_ray, out hitInfo, direction.magnitude, (int)LayerManager.m_solidWorldLayers))
					{
						closestVisible = hit.gameObject;
						closestDistanceSqr = direction.sqrMagnitude;
					}
				}
			}
            
        }       

        return closestVisible;      
	}

	void OnDrawGizmosSelected()
	{
		// Draws both cone edges and the centre line, rotated about the vertical axis, in the
		// editor when the object is selected.
		Gizmos.DrawLine(transform.position, transform.position+Quaternion.Euler(0.0f, m_coneAngle*0.5f, 0.0f)*transform.forward*m_coneLength);
		Gizmos.DrawLine(transform.position, transform.position+Quaternion.Euler(0.0f, -m_coneAngle*0.5f, 0.0f)*transform.forward*m_coneLength);
		Gizmos.DrawLine(transform.position, transform.position+transform.forward*m_coneLength);
	}
}
