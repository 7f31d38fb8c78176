/*
 * A persistent singleton on the globe object that turns input and scripted requests into
 * GlobeCamera targets. It also owns the sphere collider used to map screen points to globe points.
 * Auto spin adds longitude every frame and pulls latitude toward zero. Spin-to-location waits
 * until the camera reports arrival, then hands control back to the player. Only player spin
 * accepts zoom input, while any drag forces player spin. The camera reference is fetched again
 * every Update, because the controller outlives scene loads.
 */
using UnityEngine;

class GlobeController : MonoBehaviour
{  
	private static GlobeController g_instance = null;
	public static GlobeController Instance()	{ return g_instance; }
	
	public enum eSpinState
	{
		AUTO_SPIN,
		PLAYER_SPIN,
		SPIN_TO_LOCATION,
	}
	
	public	float 		m_autoRotateSpeed = 2.0f;
	public	float 		m_rotateSensitivity = 2.0f;
	public	float 		m_zoomSensitivity = 2.0f;
	public	LayerMask	m_globeOnlyMask;
	public	LayerMask	m_globeAndGridMask;
	
	private GlobeCamera m_camera;
	
	/// <summary>
	/// Starts under player control.
	/// </summary>
	private eSpinState m_state = eSpinState.PLAYER_SPIN;
	
	private SphereCollider m_collider;
	
	void Awake()
	{
		// Survives scene loads. Start caches the camera once, and UpdateGlobeMovement refreshes it
		// each frame.
		DontDestroyOnLoad(gameObject);
		g_instance = this;
		
		m_collider = collider as SphereCollider;
		// Same value as Globe.GLOBE_RADIUS, so raycast hits agree with positions Globe computes.
		m_collider.radius = 2160.0f;
	}
	
	void Start()
	{
		m_camera = GlobeCamera.Instance();
		// The grid layer is visible by default.
		m_camera.SetCullingMask(m_globeAndGridMask);
	}
	
	void OnDestroy()
	{
		g_instance = null;
	}
	
	public void EnableCameraAndLensFlare(bool toggle)
	{
		// The child is looked up by name on every call. If it is absent, only the camera is
		// toggled.
		GameObject proflareSetup = GameObjectUtils.FindChildGameObject(transform, "ProFlareSetup");
		if(proflareSetup != null)
		{
			proflareSetup.SetActive(toggle);
		}
		m_camera.GetCamera().enabled = toggle;
	}

	public void SetPlayerControlled()
	{
		m_state = eSpinState.PLAYER_SPIN;
	}

	public bool IsPlayerControlled()
	{
		return m_state == eSpinState.PLAYER_SPIN;
	}
	
	public bool IsAtTarget()
	{
		return m_camera.IsAtTarget();
	}
	
	public void ShowGrid()
	{
		m_camera.SetCullingMask(m_globeAndGridMask);
	}
	
	public void HideGrid()
	{
		m_camera.SetCullingMask(m_globeOnlyMask);
	}
	
	public void AutoSpin()
	{
		m_state = eSpinState.AUTO_SPIN;
		// Scale 0 targets the maximum FOV, fully zoomed out.
		SetTargetZoomScale(0.0f);
	}
	
	public void PlayerSpin(float zoomScale)
	{
		m_state = eSpinState.PLAYER_SPIN;
		SetTargetZoomScale(zoomScale);
	}

	public void AutoSpinToRegion(string parentName, string regionName)
	{
		RegionDataFake region = WorldLocationDataFake.Instance().GetRegion(parentName, regionName);
		
		m_state = eSpinState.SPIN_TO_LOCATION;
		// Eases 10% of the remaining angle per frame.
		m_camera.SetTarget(region.m_long, region.m_lat, 0.1f);
	}
	
	public void AutoSpinToRegion(RegionData region)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		m_camera.SetTarget(region.m_long, region.m_lat, 0.1f);
	}
	
	public void SetTarget(Quaternion rotation, float interpSpeed)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		var euler = rotation.eulerAngles;
		// Reads yaw and pitch the same way as Globe.GetLongLat. The camera's SetTarget then wraps
		// the 0..360 pitch into a signed latitude.
		m_camera.SetTarget(-euler.y, euler.x, interpSpeed);
	}
	
	public void SetTarget(Quaternion rotation, float zoomScale, float interpSpeed)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		var euler = rotation.eulerAngles;
		m_camera.SetTarget(-euler.y, euler.x, interpSpeed);
		SetTargetZoomScale(zoomScale);
	}
	
	public void SetTarget(float longC, float latC, float interpSpeed)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		m_camera.SetTarget(longC, latC, interpSpeed);
	}
	
	public void AutoSpinToLocation(float longC, float latC, float zoomScale)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		// SetTarget also sets the state. It eases 5% per frame.
		SetTarget(longC, latC, 0.05f);
		SetTargetZoomScale(zoomScale);
	}
	
	public void AutoSpinToLocation(Quaternion rotation, float zoomScale)
	{
		var euler = rotation.eulerAngles;
		AutoSpinToLocation(-euler.y, euler.x, zoomScale);
	}
	
	public void AutoSpinToLocation(Quaternion rotation)
	{
		// Keeps the current zoom level.
		AutoSpinToLocation(rotation, m_camera.GetZoomScale());
	}

	public void SetTargetZoomScale(float zoomScale)
	{
		m_camera.SetTargetZoomScale(zoomScale);
	}
	
	public float GetTargetZoomScale()
	{
		return m_camera.GetTargetZoomScale();
	}
	
	public void SetPosition(float longT, float latT, float zoomScale)
	{
		m_camera.SetPosition(longT, latT, zoomScale);
		// After a snap, the state returns to player control so no auto movement follows.
		m_state = eSpinState.PLAYER_SPIN;
	}
	
	void Update()
	{
		UpdateGlobeMovement();
	}
	
	void UpdateGlobeMovement()
	{
		m_camera = GlobeCamera.Instance();
		if(m_camera == null)
		{
			// Between scenes there may be no camera. Nothing moves until one exists.
			return;
		}

		if(m_state == eSpinState.AUTO_SPIN)
		{
			// For example, at 2 deg/s the longitude advances 0.04° in a 0.02 s frame. At latitude
			// 40 the same frame adds -0.008°, drawing the view toward the equator. An
			// interpolation of 1 makes the camera reach that target in one Update.
			m_camera.AddDelta(m_autoRotateSpeed * Time.unscaledDeltaTime, -m_camera.GetLat() * 0.01f * Time.unscaledDeltaTime, 1.0f);
		}
		else if(m_state == eSpinState.SPIN_TO_LOCATION)
		{
			if(m_camera.IsAtTarget())
			{
				// Arrival returns control to the player, which re-enables zoom input.
				m_state = eSpinState.PLAYER_SPIN;
			}
		}
	}
	
	public bool RayCastScreenPoint(Vector3 screenPosition, out Vector3 hitPoint)
	{
		Ray ray = m_camera.camera.ScreenPointToRay(screenPosition);
		RaycastHit hit;

		// 10000 is well beyond the 3641-unit camera distance, so any visible part of the sphere
		// can be hit.
		if( m_collider.Raycast(ray, out hit, 10000.0f))
		{
			// Normalising and rescaling puts the point exactly on the radius, measured from the
			// world origin.
			hitPoint = hit.point.normalized * Globe.GLOBE_RADIUS;
			return true;
		}
		
		hitPoint = Vector3.zero;
		return false;
	}
	
	public bool RayCastScreenPoint(Vector3 screenPosition, out Quaternion hitCoords)
	{
		Ray ray = m_camera.camera.ScreenPointToRay(screenPosition);
		RaycastHit hit;
		if( m_collider.Raycast(ray, out hit, 10000.0f))
		{
			// Coordinates of the hit direction, in the same form Globe uses.
			hitCoords = Globe.Instance().GetPointCoords(hit.point.normalized);
			return true;
		}
		hitCoords = Quaternion.identity;
		return false;
	}
	
	public void Drag(Vector2 delta)
	{
		// Setting the state here means the check below always passes. Dragging cancels auto spin
		// and spin-to-location.
		m_state = eSpinState.PLAYER_SPIN;
		
		if(m_state == eSpinState.PLAYER_SPIN)
		{			
			Vector2 mousePos = UICamera.currentTouch.pos;
			Vector3 mousePos3 = new Vector3(mousePos.x, mousePos.y, 0.0f);
			Vector3 lastMousePos3 = mousePos3;
			
			// Rebuilds the pointer's previous screen position by subtracting this event's delta.
			lastMousePos3.x -= delta.x;
			lastMousePos3.y -= delta.y;
			
			Ray ray = m_camera.camera.ScreenPointToRay(lastMousePos3);
			RaycastHit lastHit;

			// Both the previous and current pointer positions must hit the globe. A drag that
			// starts or ends off the sphere does nothing.
			if( m_collider.Raycast(ray, out lastHit, 10000.0f))
			{
				Ray ray2 = m_camera.camera.ScreenPointToRay(mousePos3);
				RaycastHit thisHit;
				
				if( m_collider.Raycast(ray2, out thisHit, 10000.0f))
				{
					Quaternion lastHitCoords = Globe.Instance().GetLongLatFromLocal(lastHit.point);
					Quaternion thisHitCoords = Globe.Instance().GetLongLatFromLocal(thisHit.point);
				
					Vector3 lastHitEuler = lastHitCoords.eulerAngles;
					Vector3 thisHitEuler = thisHitCoords.eulerAngles;
					
					
					float currentLong = -lastHitEuler.y;
					float currentLat = lastHitEuler.x;
	
					float targetLong = -thisHitEuler.y;
					float targetLat = thisHitEuler.x;
					
					// Previous minus current, with wrap-around. For example, moving from long 10
					// to 12 gives DeltaAngle(12, 10) = -2, so the camera longitude target drops by
					// 2°.
					float longDelta = Mathf.DeltaAngle(targetLong, currentLong);
					float latDelta = Mathf.DeltaAngle(targetLat, currentLat);
	
					// Each event moves at most 20° per axis. An interpolation of 1 reaches the new
					// target on the next Update.
					m_camera.AddDelta(Mathf.Clamp(longDelta, -20f, 20f), Mathf.Clamp(latDelta, -20f, 20f), 1.0f);
				}
			}
		}
	}
	
	public void Rotate(Vector2 delta)
	{
		// Unlike Zoom, this applies in any state and does not change the state.
		m_camera.AddDelta(delta.x * m_rotateSensitivity, delta.y * m_rotateSensitivity, 1.0f);
	}
	
	public void Zoom(float delta)
	{
		// Zoom input is ignored while auto spinning or spinning to a location.
		if(m_state == eSpinState.PLAYER_SPIN)
		{			
			m_camera.Zoom(delta * m_zoomSensitivity);
		}
	}
	
	public float GetLong()
	{
		return m_camera.GetLong();
	}
	
	public float GetLat()
	{
		return m_camera.GetLat();
	}

	public float GetZoomScale()
	{
		return m_camera.GetZoomScale();
	}
	
	public Vector3 GetCameraPosition()
	{
		return m_camera.transform.position;
	}
	
	public Camera GetCamera()
	{
		return m_camera.camera;
	}

	void OnClick()
	{
		if(FEScreenManager.Instance() != null)
			FEScreenManager.Instance().SendMessageToScreen("OnGlobeClicked", null);
	}

}
