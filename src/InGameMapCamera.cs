/*
 * Drives the map camera: on enable it takes the MainCamera tag from the game camera, measures the
 * world from the grid blocks' mesh bounds, hides unvisited blocks and water, and centres on the
 * player inside those bounds. Update pans by left-button drag and zooms by scroll wheel, and
 * Scroll and Zoom can also be called directly; each move is clamped to the extents from OnEnable.
 * OnDisable hands the tag back and reactivates the blocks and water.
 */
using UnityEngine;

public class InGameMapCamera : MonoBehaviour
{
    private static InGameMapCamera g_instance = null;
    public static InGameMapCamera Instance()
    {
        return g_instance;
    }

    public Vector3 m_positionOffset = new Vector3(0, 100.0f, 0);
    public float m_displacementScale = 1.0f;

    public float m_extentsEdgeX = 50.0f;
    public float m_extentsEdgeZ = 50.0f;

    public float m_zoomScaleOrthographic = 30.0f;
    public float m_minZoomOrthographic = 25.0f;
    public float m_maxZoomOrthographic = 150.0f;

    public float m_zoomScalePerspective = 30.0f;
    public float m_minZoomPerspective = 15.0f;
    public float m_maxZoomPerspective = 75.0f;

    bool m_viewAllMap = true;

    InGameCamera m_inGameCamera;
    Vector3 m_minExtents = Vector3.zero;
    Vector3 m_maxExtents = Vector3.zero;

    Vector3 m_lastMousePosition = Vector3.zero;
    bool m_zooming = false;
    float m_lastUpdateTime = 0;

    /// <summary>
    /// Setting the singleton in the constructor makes Instance valid as soon as the component is
    /// created, before Awake runs.
    /// </summary>
    InGameMapCamera()
    {
        g_instance = this;
    }

    void Awake()
    {
        m_inGameCamera = InGameCamera.Instance();
    }

    void OnEnable()
    {
        m_inGameCamera = InGameCamera.Instance();
        if (m_inGameCamera != null)
        {
            // Swapping the MainCamera tag makes Camera.main resolve to the map camera while the
            // map is open; OnDisable swaps it back.
            m_inGameCamera.camera.tag = "Untagged";
            m_inGameCamera.camera.enabled = false;
        }
        GetComponent<Camera>().tag = "MainCamera";

        // Start from inverted infinite extents so the first block's bounds replace them outright.
        m_minExtents = Vector3.one * Mathf.Infinity;
        m_maxExtents = Vector3.one * -Mathf.Infinity;

        if (LocalPlayer.Instance() == null)
        {
            return;
        }
        LocalPlayerMovement playerMovement = LocalPlayer.Instance().gameObject.GetComponent<LocalPlayerMovement>();
        // find the extents of the world
        WorldGrid worldGrid = FindObjectOfType(typeof(WorldGrid)) as WorldGrid;
        for (int blockIndex = 0; blockIndex < worldGrid.m_blocks.Count; ++blockIndex)
        {
            WorldGridBlock block = worldGrid.m_blocks[blockIndex];

            Bounds blockBounds = GameObjectUtils.GetMeshBounds(block.gameObject);

            m_minExtents = Vector3.Min(blockBounds.min, m_minExtents);
            m_maxExtents = Vector3.Max(blockBounds.max, m_maxExtents);

            // Blocks of visited rooms, or all blocks when m_viewAllMap is set, stay visible with
            // their water objects deactivated; other blocks are hidden whole, though their bounds
            // still widen the extents.
            if (m_viewAllMap || playerMovement.HasVisitedRoom(blockIndex))
            {
                // Make water invisible
                MeshRenderer[] renderers = block.transform.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer mr in renderers)
                {
                    if (mr.material.name.Contains("Water"))
                    {
                        mr.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                block.gameObject.SetActive(false);
            }
        }

        // Pull the extents in by the edge margins so the camera centre stays that far inside the
        // world; Y is left as measured.
        m_minExtents.x += m_extentsEdgeX;
        m_minExtents.z += m_extentsEdgeZ;
        m_maxExtents.x -= m_extentsEdgeX;
        m_maxExtents.z -= m_extentsEdgeZ;

        // If the margins overlap, collapse the axis to its midpoint: x from 0 to 80 with a margin
        // of 50 gives 50 and 30, both set to 40, so panning on that axis stops.
        if (m_minExtents.x > m_maxExtents.x)
        {
            float average = (m_minExtents.x + m_maxExtents.x) * 0.5f;
            m_minExtents.x = average;
            m_maxExtents.x = average;
        }
        if (m_minExtents.z > m_maxExtents.z)
        {
            float average = (m_minExtents.z + m_maxExtents.z) * 0.5f;
            m_minExtents.z = average;
            m_maxExtents.z = average;
        }

        LocalPlayer localPlayer = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
        if (localPlayer != null)
        {
            Vector3 xzPos = localPlayer.transform.position + m_positionOffset;
            xzPos.x = Mathf.Clamp(xzPos.x, m_minExtents.x, m_maxExtents.x);
            xzPos.z = Mathf.Clamp(xzPos.z, m_minExtents.z, m_maxExtents.z);
            transform.position = xzPos;
        }

        m_lastMousePosition = Input.mousePosition;
    }

    void OnDisable()
    {
        if (m_inGameCamera != null)
        {
            m_inGameCamera.camera.tag = "MainCamera";
            m_inGameCamera.camera.enabled = true;
        }
        GetComponent<Camera>().tag = "Untagged";
        WorldGrid worldGrid = FindObjectOfType(typeof(WorldGrid)) as WorldGrid;
        if (worldGrid != null)
        {
            foreach (WorldGridBlock block in worldGrid.m_blocks)
            {
                if (block != null)
                {
                    block.gameObject.SetActive(true);

                    // Reinstate water
                    MeshRenderer[] renderers = block.transform.GetComponentsInChildren<MeshRenderer>(true);
                    // The true argument above includes inactive children, which is needed because
                    // OnEnable deactivated the water objects.
                    foreach (MeshRenderer mr in renderers)
                    {
                        if (mr.material.name.Contains("Water"))
                        {
                            mr.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    public void SetMapAllViewable(bool toggle)
    {
        m_viewAllMap = toggle;
    }

    void Update()
    {
        float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
        if(mouseScroll != 0)
        {
            Zoom(mouseScroll);
        }
        else
        {
            // Real time is used because it keeps advancing when Time.timeScale is zero, unlike
            // Time.deltaTime.
            float elaspedTime = Time.realtimeSinceStartup - m_lastUpdateTime;
            m_lastUpdateTime = Time.realtimeSinceStartup;
            // Re-seeding the origin on a fresh press, or on the first frame after a zoom, keeps a
            // stale pointer position from causing a jump.
            if (Input.GetMouseButtonDown(0) || m_zooming)
            {
                m_lastMousePosition = Input.mousePosition;
            }
            m_zooming = false;
            if (Input.GetMouseButton(0))
            {
                Vector3 newXZPos = transform.position;

                // Both pointer positions are projected onto the y=0 plane and the difference is
                // subtracted, so the ground under the pointer follows the drag; the scale times
                // elapsed time sets how far one frame moves.
                Vector3 displacement = InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition, 0.0f) -
                                       InputUtils.GetScreenPositionOnXZPlane(m_lastMousePosition, 0.0f);
                displacement.x *= m_displacementScale * elaspedTime;
                displacement.z *= m_displacementScale * elaspedTime;
                newXZPos -= displacement;

                newXZPos.x = Mathf.Clamp(newXZPos.x, m_minExtents.x, m_maxExtents.x);
                newXZPos.z = Mathf.Clamp(newXZPos.z, m_minExtents.z, m_maxExtents.z);

                transform.position = newXZPos;

                m_lastMousePosition = Input.mousePosition;
            }
        }
    }
    
    public void Scroll(Vector3 delta)
    {
        // Only the XZ part of delta moves the camera, clamped to the same extents as dragging, so
        // its height never changes here.
        delta.y = 0;
        Vector3 newXZPos = transform.position;
        newXZPos += delta;
        newXZPos.x = Mathf.Clamp(newXZPos.x, m_minExtents.x, m_maxExtents.x);
        newXZPos.z = Mathf.Clamp(newXZPos.z, m_minExtents.z, m_maxExtents.z);
        transform.position = newXZPos;
    }

    public void Zoom(float zoom)
    {
        if(zoom == 0)
        {
            return;
        }

        // Positive input zooms in: in perspective, a scroll of 0.1 with scale 30 lowers the field
        // of view by 3 degrees, clamped to the min and max fields; orthographic size changes the
        // same way with its own scale and limits.
        float zoomDelta = -zoom * m_zoomScalePerspective;
        m_zooming = true;
        if (GetComponent<Camera>().isOrthoGraphic)
        {
            float a = GetComponent<Camera>().orthographicSize;
            a += -zoom * m_zoomScaleOrthographic;
            a = Mathf.Clamp(a, m_minZoomOrthographic, m_maxZoomOrthographic);
            GetComponent<Camera>().orthographicSize = a;
        }
        else
        {
            float f = GetComponent<Camera>().fieldOfView;
            f += zoomDelta;
            f = Mathf.Clamp(f, m_minZoomPerspective, m_maxZoomPerspective);
            GetComponent<Camera>().fieldOfView = f;
        }
    }
}
