using UnityEngine;

// Code relationship for better scene access 
public class HUDCamera : MonoBehaviour 
{
    void Awake()
    {
        g_instance = this;
        // Cached once in Awake, so GetCamera needs no lookup each time.
        m_camera = camera; // Fast way to get the HUD camera:
    }

	public Camera GetCamera()
	{
		return m_camera;
	}

	private static HUDCamera	g_instance = null;
	public static HUDCamera Instance()
	{
		return g_instance;
	}

	private Camera	m_camera;
}
