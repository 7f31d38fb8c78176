/*
 * Drives a follow camera for the local player from a fixed diagonal direction, zooming in as the
 * nearest enemy gets closer. Each Update turns enemy distance into a target zoom between 0 and 1
 * and eases m_zoom toward it at a debounced speed. That zoom is then mapped to field of view,
 * distance and height. UpdateCollision casts from the player toward the farthest camera spot and
 * eases m_maxCollisionDist, shrinking it while blocked and letting it grow back only after a
 * second clear. Start keeps the component disabled until a LocalPlayer exists, so Update does not
 * run before there is a player.
 */
using System;
using System.Collections;
using UnityEngine;

class PlayerCamera : MonoBehaviour
{
    /// <summary>
    /// Only m_maxHeight can be overridden per locale; when several entries match, the last one
    /// applies.
    /// </summary>
    [Serializable]
    public class LocaleOverrides
    {
        public eLocale m_locale = eLocale.FAVELA;
        public float m_maxHeight = 25.0f;
    }

    static private PlayerCamera g_instance = null;

    private Transform m_player;
    public float m_enemyDistanceOverride = -1.0f;
    /// <summary>
    /// This is the sphere cast radius, and the cast start is also pulled back by this amount, away
    /// from the camera side.
    /// </summary>
    static float SPHERE_CAST_RADIUS = 2.0f;

    private float m_zoom = 0.0f;
    private float m_zoomDirectionDebounce = 0.0f;
    private float m_zoomSpeed = 0.0f;
    /// <summary>
    /// While the zoom speed is zero or points away from the target, it may not change until this
    /// many seconds have built up.
    /// </summary>
    private const float ZOOM_DIRECTION_DEBOUNCE_TIME = 0.5f; 

    /// <summary>
    /// Recomputed every Update as the camera position relative to the player plus m_lookAtOffset;
    /// ViewObjectCamera.Options reads it.
    /// </summary>
    [HideInInspector] public Vector3 m_positionOffset = Vector3.zero;
    [HideInInspector] public Vector3 m_lookAtOffset = Vector3.zero;
    public float m_maxPOV = 66;
    public float m_minPOV = 30;

    private Vector3 m_xzDirection = Vector3.zero;
    private Vector3 m_up = Vector3.up;

    public float m_distAtMinZoom = 15.0f;
    public float m_distAtMaxZoom = 20.0f;
    
    public float m_maxHeight = 35.0f;

    public float m_maxEnemyDistance = 50;

    public float m_xzZoomScale = 0.75f;

    /// <summary>
    /// This is the current collision cap on camera distance. Awake sets it to the larger zoom
    /// distance, UpdateCollision eases it, and it is kept at 2 or more.
    /// </summary>
    private float m_maxCollisionDist = 35.0f;

    private float m_collisionEaseVel = 0.0f;
    private float m_lastCameraCollisionTime = -1.0f;
    
    public float m_lookAtMaxDist = 5.0f;
    public float m_lookAtSpeed = 1.0f;
    
    public float m_minHeight = 15.0f;

    public float m_zoomOutSpeed = 1.0f;
    public float m_zoomInSpeed = 1.0f;
    public float m_zoomEaseSpeed = 1.0f;

    public LocaleOverrides[] m_localeOverrides = null;

    public float m_collisionResolveSpeed = 10.0f;

    static public PlayerCamera Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        // The camera always sits along (1,0,-1) normalised from the player, about
        // (0.707,0,-0.707). Because that direction is horizontal, the two cross products give m_up
        // = (0,1,0).
        m_xzDirection = new Vector3(1, 0, -1);
        m_xzDirection.Normalize();

        Vector3 right = Vector3.Cross(Vector3.up, m_xzDirection);
        m_up = Vector3.Cross(m_xzDirection, right);

        m_maxCollisionDist = Mathf.Max(m_distAtMinZoom, m_distAtMaxZoom);

        MovementRotation rotation = gameObject.AddComponent<MovementRotation>();
        rotation.m_rotation = Quaternion.Euler(0, -45, 0);
    }

    IEnumerator Start()
    {
        enabled = false;

        LocalPlayer player = LocalPlayer.Instance();
        // Polls once per frame until a LocalPlayer exists.
        while (player == null)
        {
            yield return 0;
            player = LocalPlayer.Instance();
        }

        ApplyOverrides();
        enabled = true;
        // Calling Update here places the camera in this same frame instead of the next.
        Update();
    }

    private void ApplyOverrides()
    {
        eLocale locale = CurrentMissionSetup.Instance().GetLocale();
        foreach (LocaleOverrides overrides in m_localeOverrides)
        {
            if (overrides.m_locale == locale)
            {
                m_maxHeight = overrides.m_maxHeight;
            }
        }
    }

    void Update()
    {
        LocalPlayer player = LocalPlayer.Instance();
        m_player = player.transform; 

        // A non-negative m_enemyDistanceOverride replaces the real closest-enemy distance.
        float enemyDist = m_enemyDistanceOverride >= 0.0f ? m_enemyDistanceOverride : EnemyUpdateController.Instance().GetClosestEnemyDistance();
        // Zoom is 0 at m_maxEnemyDistance or beyond and 1 with an enemy at distance 0. With the
        // default of 50, an enemy at 20 gives 0.6.
        float targetZoom = Mathf.InverseLerp(m_maxEnemyDistance, 0, enemyDist);
        float m_deltaZoom = targetZoom - m_zoom;
        float zoomEase = 1.0f;
        // Near either end the target speed is scaled down so the motion slows into 0 and 1.
        // Zooming out with m_zoom at 0.1 aims for half of m_zoomOutSpeed.
        if (m_deltaZoom <= 0.0f && m_zoom < .2f )
        {
            zoomEase = Mathf.InverseLerp(0.0f, 0.2f, m_zoom);
        }
        else if (m_deltaZoom >= 0.0f && m_zoom > 0.8f)
        {
            zoomEase = Mathf.InverseLerp(1.0f, 0.8f, m_zoom);
        }

        bool allowSpeedChange = true;
        // A zero speed also counts as opposing here, so even the first move from rest waits out
        // the debounce.
        if (m_zoomSpeed * m_deltaZoom <= 0.0f)
        {
            m_zoomDirectionDebounce += Time.deltaTime;
            if (m_zoomDirectionDebounce < ZOOM_DIRECTION_DEBOUNCE_TIME)
            {
                allowSpeedChange = false;
            }
        }
        else
        {
            m_zoomDirectionDebounce = 0.0f;
        }
        
        if (targetZoom < m_zoom)
        {
            // ZOOM OUT
            if (allowSpeedChange) m_zoomSpeed = Mathf.MoveTowards(m_zoomSpeed, -m_zoomOutSpeed * zoomEase, m_zoomEaseSpeed * Time.deltaTime);

            // When the speed is negative, Max keeps the step from passing below targetZoom.
            m_zoom += m_zoomSpeed * Time.deltaTime;
            m_zoom = Mathf.Max(m_zoom, targetZoom);
        }
        else
        {
            // ZOOM IN
            if (allowSpeedChange) m_zoomSpeed = Mathf.MoveTowards(m_zoomSpeed, m_zoomInSpeed * zoomEase, m_zoomEaseSpeed * Time.deltaTime);
            
            m_zoom += m_zoomSpeed * Time.deltaTime;
            m_zoom = Mathf.Min(m_zoom, targetZoom);
        }

        float FOV = Mathf.Lerp(m_maxPOV, m_minPOV, m_zoom);         
        InGameCamera.Instance().SetFov(FOV);

        // With the defaults, distance goes from 15 to 20 and height from m_maxHeight to
        // m_minHeight as zoom rises, so zooming in brings the camera lower and slightly farther
        // out.
        float currentDist = Mathf.Lerp(m_distAtMinZoom, m_distAtMaxZoom, m_zoom);
        UpdateCollision(currentDist);

        // UpdateCollision must run first so this frame's collision cap applies.
        currentDist = Mathf.Min(m_maxCollisionDist, currentDist);

        float height = Mathf.Lerp(m_maxHeight, m_minHeight, m_zoom);

        Vector3 cameraPosition = CalculatePosition(currentDist, height);
        
        transform.position = cameraPosition;
        transform.LookAt(m_player.position + m_lookAtOffset, m_up);

        m_positionOffset = cameraPosition - m_player.position + m_lookAtOffset; 
    }

    /// <summary>
    /// The height is an absolute world y value, not relative to the player.
    /// </summary>
    private Vector3 CalculatePosition(float dist, float height)
    {
        Vector3 position = m_xzDirection * dist;
        position += m_player.position;
        position.y = height;

        return position;
    }

    private void UpdateCollision(float currentDist)
    {
        // Cast from our player to our camera, to check if we are occluded
        Vector3 characterPosition = m_player.position + Vector3.up * 2 - m_xzDirection * SPHERE_CAST_RADIUS; // Place a spherecast behind us, otherwise the camera will clip inside the character
        
        // The occlusion test always aims at the farthest distance and m_minHeight, whatever the
        // current zoom.
        float maxDist = Mathf.Max(m_distAtMinZoom, m_distAtMaxZoom);
        float minHeight = m_minHeight;

        Vector3 zoomedOutCameraPosition = CalculatePosition(maxDist, minHeight);
        Vector3 rayToZoomedOutPosition = zoomedOutCameraPosition - characterPosition;

        // Ray normalises its direction, so the dot product used as the cast length equals the full
        // distance to the zoomed-out point.
        Ray occlusionRay = new Ray(characterPosition, zoomedOutCameraPosition - characterPosition);
        RaycastHit hitInfo;
        // use a raycast first, so that when its not in view we wont collide in weird cases like a very fat head, or when sitting in a car
        if (Physics.Raycast(occlusionRay, out hitInfo, Vector3.Dot(occlusionRay.direction, rayToZoomedOutPosition), LayerManager.m_cameraCollisionLayers) ||
            Physics.SphereCast(occlusionRay, SPHERE_CAST_RADIUS, out hitInfo, Vector3.Dot(occlusionRay.direction, rayToZoomedOutPosition), LayerManager.m_cameraCollisionLayers)) 
        {
            // This measures the hit along the camera's horizontal direction from the player. Hits
            // level with or behind the player give zero or less and are ignored.
            float collisionDist = Vector3.Dot(m_xzDirection, (hitInfo.point - m_player.position));

            if (collisionDist > 0.0f)
            {
                currentDist = collisionDist;
            }
        }

        // Growing back waits until a second has passed since the cap last shrank. Until then the
        // easing velocity is zeroed, so growth starts from rest.
        if (currentDist >= m_maxCollisionDist)
        {
            // increasing will let us increase it immediately, and drop the velocity to 0
            if (Time.time - m_lastCameraCollisionTime > 1.0f)
            {
                m_maxCollisionDist = Mathf.SmoothDamp(m_maxCollisionDist, currentDist, ref m_collisionEaseVel, 2.0f, m_collisionResolveSpeed, Time.deltaTime);
            }
            else
            {
                m_collisionEaseVel = 0.0f; 
            }
        }
        else
        {
            // decreasing will take a while and easing will let us interp the velocity
            m_lastCameraCollisionTime = Time.time;
            // Uses a smooth time of 2 seconds, capped at m_collisionResolveSpeed units per second.
            m_maxCollisionDist = Mathf.SmoothDamp(m_maxCollisionDist, currentDist, ref m_collisionEaseVel, 2.0f, m_collisionResolveSpeed, Time.deltaTime);
        }

        // Keeps the camera at least 2 units out, however close the hit is.
        m_maxCollisionDist = Mathf.Max(m_maxCollisionDist, 2.0f);
    }

    public void Zoom(float zoomInAmount, Vector3 touchWorldPosition)
    {
        Debug.LogError("Not Implemented");
    }
    public float GetZoomScale()
    {
        return m_zoom;
    }

    public Vector3 GetPlayerPosition()
    {
        return m_player.transform.position;
    }

    /// <summary>
    /// Flattens a camera-local direction onto the ground plane and renormalises it; a direction
    /// that maps straight up or down becomes zero length.
    /// </summary>
    public Vector3 TransformDirectionXZ(Vector3 direction)
    {
        Vector3 worldDirection = transform.TransformDirection(direction);

        worldDirection.y = 0;
        worldDirection.Normalize();

        return worldDirection;
    }
}
