/*
 * Draws camera-facing ribbon meshes on the globe from a helicopter to its destination, from the
 * helicopter to its outpost, and from a selected location to the helicopter assigned to it. Show
 * stores the helicopter, outpost or location, recolours the matching material and resets the
 * redraw timer. Update counts that timer down in scaled game time, and when it drops below zero
 * the meshes are rebuilt from scratch. Each rebuild fills preallocated vertex, UV and index
 * buffers through AddLineSegment and copies them into three child meshes. The material texture
 * offsets scroll every frame, which animates the lines between rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class handles the rendering of the lines that
/// show where all the helicopters are going and where
/// they have come from.
/// </summary>
public class HelicopterLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Capacity of each vertex buffer. Every quad uses four vertices and six indices, so each index
    /// array holds (128 / 4) * 6 = 192 entries.
    /// </summary>
    private const int MAX_DESTINATION_VERTS		= 128;
    private const int MAX_OUTPOST_VERTS			= 128;
    /// <summary>
    /// Alpha given to the outpost line while the helicopter also has a destination, so the outpost
    /// line reads as the secondary one.
    /// </summary>
    private const float OUTPOST_SECONDARY_LINE_ALPHA = 0.5f;

    public Material m_outpostMaterialPrefab;
    public Material m_destinationMaterialPrefab;
    private Material m_outpostMaterial;
    private Material m_destinationMaterial;
    private Material m_locationMaterial;

    /// <summary>
    /// Indexed by the integer value of HelicopterData.eType, so every type value must fall within
    /// these four entries.
    /// </summary>
    private Color[] m_lineColors = new Color[] { Color.green, Color.red, Color.yellow, Color.blue };
    private Color m_noActionAtDestinationColor = Color.white; 

    private HelicopterData m_helicopter;
    private GlobeOutPostTowerData m_outpost;
    private GlobeLocationData m_destination;

    /// <summary>
    /// Counts down in scaled game time. Below zero means the meshes are rebuilt this frame, after
    /// which it resets to m_redrawInterview.
    /// </summary>
    private float m_timeToRedraw;

    public float m_lineWidth = 20.0f;
    /// <summary>
    /// Multiplies the 2160 globe radius for the interior line points, lifting them slightly off the
    /// surface. For example, 2160 * 1.003 = 2166.48.
    /// </summary>
    public float m_lineHeightScalar = 1.003f;

    private float m_redrawInterview = 2.0f;

    /// <summary>
    /// Recomputed before every rebuild as 2160 * m_lineHeightScalar. AddLineSegment reads it.
    /// </summary>
    private float m_scaledGlobeRadius;

    /// <summary>
    /// Captured only on frames that rebuild, so the ribbons face the camera as it was at the last
    /// rebuild.
    /// </summary>
    private Vector3 m_cameraPos = Vector3.zero;

    private MeshRenderer m_destinationMeshRenderer;

    private MeshFilter m_destinationMeshFilter;
    /// <summary>
    /// Shared by every segment appended during one rebuild. m_destinationCount is the next free
    /// vertex slot.
    /// </summary>
    private Vector3[] m_destinationVerts = new Vector3[MAX_DESTINATION_VERTS];
    private Vector2[] m_destinationUVs = new Vector2[MAX_DESTINATION_VERTS];
    private int[] m_destinationIndices = new int[(MAX_DESTINATION_VERTS / 4)*6];
    private int m_destinationCount = 0;

    private MeshRenderer m_locationMeshRenderer;
    private MeshFilter m_locationMeshFilter;
    private Vector3[] m_locationVerts = new Vector3[MAX_DESTINATION_VERTS];
    private Vector2[] m_locationUVs = new Vector2[MAX_DESTINATION_VERTS];
    private int[] m_locationIndices = new int[(MAX_DESTINATION_VERTS / 4)*6];
    private int m_locationCount = 0;
    /// <summary>
    /// Cached helicopter ID of m_selectedLocation, or -1 for none. UpdateForLocation compares it
    /// against the live ID to spot a reassignment.
    /// </summary>
    private int m_selectedLocationHelicopterID = -1;
    private GlobeLocationData m_selectedLocation;

    private MeshRenderer m_outpostMeshRenderer;
    private MeshFilter m_outpostMeshFilter;
    private Vector3[] m_outpostVerts = new Vector3[MAX_OUTPOST_VERTS];
    private Vector2[] m_outpostUVs = new Vector2[MAX_OUTPOST_VERTS];
    private int[] m_outpostIndices = new int[(MAX_OUTPOST_VERTS / 4)*6];
    private int m_outpostCount = 0;

    /// <summary>
    /// Longest chord a single quad may span before AddLineSegment adds another subdivision.
    /// </summary>
    private float MAX_SEG_LENGTH = 5.0f;

    /// <summary>
    /// Set in Awake, so if there are several instances, the last one to wake is the one Instance
    /// returns.
    /// </summary>
    private static HelicopterLineRenderer g_instance = null;

    private void Awake()
    {
        g_instance = this;
        int layer = LayerMask.NameToLayer("ScenarioObjects");

        // clone these because the alpha cycles
        m_outpostMaterial = new Material(m_outpostMaterialPrefab);
        // The location and destination materials are separate copies of the same prefab, so they
        // can hold different colours, scales and scroll offsets.
        m_destinationMaterial = new Material(m_destinationMaterialPrefab);
        m_locationMaterial = new Material(m_destinationMaterialPrefab);

        // destination
        GameObject destObject = new GameObject(name + "_Destination");
        destObject.layer = layer;
        m_destinationMeshRenderer = destObject.AddComponent<MeshRenderer>();
        m_destinationMeshRenderer.sharedMaterial = m_destinationMaterial;
        m_destinationMeshFilter = destObject.AddComponent<MeshFilter>();
        m_destinationMeshFilter.mesh = new Mesh();

        // destination(Location)
        GameObject locationObject = new GameObject(name + "_LocationChopper");
        locationObject.layer = layer;
        m_locationMeshRenderer = locationObject.AddComponent<MeshRenderer>();
        m_locationMeshRenderer.sharedMaterial = m_locationMaterial;
        m_locationMeshFilter = locationObject.AddComponent<MeshFilter>();
        m_locationMeshFilter.mesh = new Mesh();

        // outpost
        GameObject outpostObject = new GameObject(name + "_Outpost");
        outpostObject.layer = layer;
        m_outpostMeshRenderer = outpostObject.AddComponent<MeshRenderer>();
        m_outpostMeshRenderer.sharedMaterial = m_outpostMaterial;
        m_outpostMeshFilter = outpostObject.AddComponent<MeshFilter>();
        m_outpostMeshFilter.mesh = new Mesh();
    }

    /// <summary>
    /// Calling Update directly applies the new state in the same frame. Enabling the component
    /// keeps Update running afterwards.
    /// </summary>
    public void Show(HelicopterData helicopter, GlobeOutPostTowerData outpost)
    {
        m_helicopter = helicopter;
        m_outpost = outpost;
        SetupDestination();
        Update();
        enabled = true;
    }

    /// <summary>
    /// Adds a location line independently of any helicopter shown through the other overload.
    /// </summary>
    public void Show(GlobeLocationData location)
    {
        m_selectedLocation = location;
        SetupLocation();
        Update();
        enabled = true;
    }

    /// <summary>
    /// Colours the location line by the type of the helicopter assigned to the location, or white
    /// when that type cannot act there. It also caches the helicopter ID.
    /// </summary>
    private void SetupLocation()
    {
        if (m_selectedLocation == null)
        {
            m_selectedLocationHelicopterID = -1;
            return;
        }
        // A value of -1 means no helicopter is assigned. In that case the material colour is left
        // unchanged.
        m_selectedLocationHelicopterID = m_selectedLocation.GetHelicopterID();
        if (m_selectedLocationHelicopterID != -1)
        {
            HelicopterData selecteLocationHelicoper = HelicopterDataController.Instance().GetHelicopter(m_selectedLocationHelicopterID, true);
            HelicopterData.eType heliType = selecteLocationHelicoper.GetHelicopterType();

            if (LocationMissionUtils.CanHelicopterTypePerformActionAtLocation(m_selectedLocation, heliType))
            {
                m_locationMaterial.color = m_lineColors[(int)heliType];
            }
            else
            {
                m_locationMaterial.color = m_noActionAtDestinationColor;
            }
        }

        // force an update
        m_timeToRedraw = 0.0f;
    }

    
    /// <summary>
    /// Resolves the helicopter's destination, sets both line colours and schedules a rebuild. A
    /// negative location ID means there is no destination.
    /// </summary>
    private void SetupDestination()
    {
        if (m_helicopter == null)
            return;

        HelicopterData.eType heliType = m_helicopter.GetHelicopterType();
        Color col = m_lineColors[(int)heliType];
        if (null != m_helicopter && m_helicopter.GetLocationID() >= 0)
        {
            m_destination = GlobeDataController.Instance().GetLocationData(m_helicopter.GetLocationID());
            if (LocationMissionUtils.CanHelicopterTypePerformActionAtLocation(m_destination, heliType))
            {
                m_destinationMaterial.color = m_lineColors[(int)heliType];
            }
            else
            {
                m_destinationMaterial.color = m_noActionAtDestinationColor;
            }
            // Only reached when there is a destination, so the outpost line is fully opaque unless
            // a destination line is also drawn.
            col.a = OUTPOST_SECONDARY_LINE_ALPHA;
        }
        else
        {
            m_destination = null;
        }

        // This is m_outpostMaterial, which was assigned to the outpost renderer in Awake.
        m_outpostMeshRenderer.sharedMaterial.color = col;

        // force an update
        m_timeToRedraw = 0.0f;
    }

    /// <summary>
    /// Clearing both sources and disabling the component stops Update. Each renderer is switched
    /// off individually because they live on separate objects.
    /// </summary>
    public void Hide()
    {
        m_helicopter = null;
        m_selectedLocation = null;
        enabled = false;
        m_destinationMeshRenderer.enabled = false;
        m_outpostMeshRenderer.enabled = false;
        m_locationMeshRenderer.enabled = false;
    }

    /// <summary>
    /// Appends one ribbon from p1 to p2 as a strip of quads. Each quad is widened by ±pOff, and
    /// vertCount advances by four per quad.
    /// </summary>
    private void AddLineSegment(Vector3 p1, Vector3 p2, Vector3 pOff, Vector2 uv0, Vector2 uv1, ref Vector3[] verts, ref Vector2[] uvs, ref int[] indices, ref int vertCount)
    {
		// start with one segment which will be subdivided later depending on how long it is
		int numSubs = 1;
		// The segment count grows by one each time the length halves. For example, with a 20-unit
		// chord: 20 > 5 gives 2 segments and 10, then 10 > 5 gives 3 segments and 5, which stops.
		// The result is 3 segments.
		float dist = (p2-p1).magnitude;
		while (dist > MAX_SEG_LENGTH)
		{
			numSubs+=1;
			dist*=0.5f;
		}

		// The check reserves room for numSubs + 1 quads. If the buffer would overflow, the whole
		// line is skipped rather than partly written.
		if (vertCount + (numSubs + 1) * 4 > verts.Length)
		{
			Debug.LogWarning("HelicopterLineRenderer - run out of verts in buffer");
			return;
		}

		List<Vector3> pts = new List<Vector3>(numSubs+1);
		List<float> uvX = new List<float>(numSubs+1);

		// create the path along the surface of the sphere
		float oneOverNumSubs = 1.0f / (float)numSubs;

		// add outer segments that are normalized
		pts.Add(p1.normalized * 2160.0f);
		float p = oneOverNumSubs;
		while (p < 1.0f)
		{
			// Interior points are lerped along the straight chord and then pushed out to the
			// lifted radius, so the ribbon follows the sphere's curve instead of cutting through
			// it. Both endpoints sit at radius 2160.
			pts.Add(Vector3.Lerp(p1, p2, p).normalized * m_scaledGlobeRadius);
			p += oneOverNumSubs;
		}
		pts.Add(p2.normalized * 2160.0f);

		// build the uv's at the same time, intialize uv.y when building the quad
		uvX.Add(uv0.x);
		p = oneOverNumSubs;
        while(p < 1.0f)
        {
			uvX.Add(Mathf.Lerp(uv0.x, uv1.x, p));
			p += oneOverNumSubs;
        }
		uvX.Add(uv1.x);

		// build the quads
        for(int vi = 0; vi < pts.Count - 1; ++vi)
        {
		    // Vertices go in the order near-start, far-start, far-end, near-end, matching the UV
		    // corners below.
		    verts[vertCount    ] = pts[vi    ] - pOff;
		    verts[vertCount + 1] = pts[vi    ] + pOff;
		    verts[vertCount + 2] = pts[vi + 1] + pOff;
		    verts[vertCount + 3] = pts[vi + 1] - pOff;

		    uvs[vertCount    ] = new Vector2(uvX[vi  ], uv0.y);
		    uvs[vertCount + 1] = new Vector2(uvX[vi  ], uv1.y);
		    uvs[vertCount + 2] = new Vector2(uvX[vi+1], uv1.y);
		    uvs[vertCount + 3] = new Vector2(uvX[vi+1], uv0.y);

		    // Every quad owns six index slots. For example, vertCount 8 writes to indices 12 to
		    // 17, forming triangles (8,11,9) and (11,10,9).
		    int index = (vertCount / 4) * 6;
		    indices[index    ] = vertCount;
		    indices[index + 1] = vertCount + 3;
		    indices[index + 2] = vertCount + 1;
		    indices[index + 3] = vertCount + 3;
		    indices[index + 4] = vertCount + 2;
		    indices[index + 5] = vertCount + 1;

		    vertCount += 4;
        }
    }

    /// <summary>
    /// The cross product of the line direction and the direction to the camera is perpendicular to
    /// both, so the ribbon faces the camera. It is scaled to half the width on each side, for
    /// example ±10 when the width is 20.
    /// </summary>
    private Vector3 GetQuadOffset(Vector3 start, Vector3 end)
    {
        Vector3 a = end - start;
        Vector3 b = m_cameraPos - start;
        Vector3 n = Vector3.Cross(a, b);
        n.Normalize();
        return n * m_lineWidth * 0.5f;
    }

    /// <summary>
    /// Appends the destination, outpost and selected-location lines into their buffers.
    /// m_helicopter must be non-null, and UpdateForHelicopter only calls this in that case.
    /// </summary>
    private void RebuildLines()
    {
		if (Globe.Instance() == null)
			return;

        Vector3 p1 = Globe.Instance().GetPosition(m_helicopter.GetCurrentCoords());

        // No destination line is drawn once the helicopter has arrived at its location.
        if (null != m_destination && !m_helicopter.IsAtLocation())
        {
            Vector3 p0 = Globe.Instance().GetPosition(m_destination.GetCoords());

            // get the quad offset
            Vector3 pOff = GetQuadOffset(p1, p0);

            // destination line tracks the heli
            AddLineSegment(p0, p1, pOff, Vector2.zero, Vector2.one, ref m_destinationVerts, ref m_destinationUVs, ref m_destinationIndices, ref m_destinationCount);

            Vector2 texScale = m_destinationMaterial.mainTextureScale;
            // The texture repeats once every 50 world units. For example, a 500-unit line tiles it
            // 10 times.
            texScale.x = (p0 - p1).magnitude / 50.0f;
            m_destinationMaterial.mainTextureScale = texScale;
        }

        // if null == m_destination and m_helicopter != null, then we're going back to base, the line is drawn from the outpost always
        if (!m_helicopter.IsAtBase())
        {
            // The outpost line is drawn whenever the helicopter is away from base, whether or not
            // it has a destination.
            GlobeLocationData loc = GlobeDataController.Instance().GetLocationData(m_outpost.GetLocationID());
            Vector3 p2 = Globe.Instance().GetPosition(loc.GetCoords());

            // get the quad offset
            Vector3 pOff = GetQuadOffset(p1, p2);

            // outpost line
            AddLineSegment(p1, p2, pOff, Vector2.zero, Vector2.one, ref m_outpostVerts, ref m_outpostUVs, ref m_outpostIndices, ref m_outpostCount);

            Vector2 texScale = m_destinationMaterial.mainTextureScale;
            texScale.x = (p2 - p1).magnitude / 50.0f;
            m_outpostMaterial.mainTextureScale = texScale;
        }

        if (m_selectedLocation != null && m_selectedLocation.GetHelicopterID() != -1)
        {
            // Skipped when the location's helicopter is the one already shown, because its
            // destination line covers the same path.
            if (m_helicopter == null || m_selectedLocation.GetHelicopterID() != m_helicopter.GetID())
            {
                Vector3 p0 = Globe.Instance().GetPosition(m_selectedLocation.GetCoords());
                HelicopterData selectedLocHelicopter = HelicopterDataController.Instance().GetHelicopter(m_selectedLocation.GetHelicopterID(), true);
                Vector3 p2 = Globe.Instance().GetPosition(selectedLocHelicopter.GetCurrentCoords());

                // get the quad offset
                Vector3 pOff = GetQuadOffset(p2, p0);

                // location line
                AddLineSegment(p0, p2, pOff, Vector2.zero, Vector2.one, ref m_locationVerts, ref m_locationUVs, ref m_locationIndices, ref m_locationCount);

                Vector2 texScale = m_locationMaterial.mainTextureScale;
                texScale.x = (p0 - p2).magnitude / 50.0f;
                m_locationMaterial.mainTextureScale = texScale;
            }
        }
    }

    /// <summary>
    /// Builds only the selected-location line. The caller has already reset m_locationCount and the
    /// index buffer.
    /// </summary>
    private void RebuildLocationLine()
    {
        if (Globe.Instance() == null)
            return;

        if (m_selectedLocation.GetHelicopterID() != -1)
        {
            if (m_helicopter == null || m_selectedLocationHelicopterID != m_helicopter.GetID())
            {
                HelicopterData selectedLocHelicopter = HelicopterDataController.Instance().GetHelicopter(m_selectedLocationHelicopterID, true);
                // An arrived helicopter gets no line, which matches the destination line's rule.
                if (!selectedLocHelicopter.IsAtLocation())
                {
                    Vector3 p0 = Globe.Instance().GetPosition(m_selectedLocation.GetCoords());
                    Vector3 p2 = Globe.Instance().GetPosition(selectedLocHelicopter.GetCurrentCoords());

                    // get the quad offset
                    Vector3 pOff = GetQuadOffset(p2, p0);

                    // location line
                    AddLineSegment(p0, p2, pOff, Vector2.zero, Vector2.one, ref m_locationVerts, ref m_locationUVs, ref m_locationIndices, ref m_locationCount);

                    Vector2 texScale = m_locationMaterial.mainTextureScale;
                    texScale.x = (p0 - p2).magnitude / 50.0f;
                    m_locationMaterial.mainTextureScale = texScale;
                }
            }
        }
    }

    /// <summary>
    /// Hides everything once there is nothing to show. Otherwise it advances the shared redraw
    /// timer that both per-source updates read.
    /// </summary>
    private void Update()
    {
        if ((null == m_helicopter) && (null == m_selectedLocation))
        {
            Hide();
            return;
        }

        // The timer uses scaled game time, so when the time scale is zero it never drops below
        // zero and no rebuild happens.
        m_timeToRedraw -= Time.deltaTime * TimeData.Instance().GetTimeScale();
        if(m_timeToRedraw < 0.0f && Camera.main != null)
        {
            m_cameraPos = Camera.main.transform.position;
        }
        // Both updates run before the timer is reset, so on a rebuild frame both see it below zero
        // and rebuild together.
        UpdateForHelicopter();
        UpdateForLocation();

        if (m_timeToRedraw < 0.0f)
            m_timeToRedraw = m_redrawInterview;
    }

    private void UpdateForHelicopter()
    {
        if (null == m_helicopter)
        {
            m_destinationMeshRenderer.enabled = false;
            m_outpostMeshRenderer.enabled = false;
            return;
        }

		// Re-runs setup when the helicopter gains a destination or retargets, which also forces a
		// rebuild.
		if(null == m_destination)
		{
			if(m_helicopter.GetLocationID() >= 0)
				SetupDestination();
		}
		else if(m_helicopter.GetLocationID() != m_destination.GetID())
		{
			SetupDestination();
		}

        if(m_timeToRedraw < 0.0f)
        {
            // Counts reset to zero, and the index arrays are replaced with zero-filled ones.
            // Unused index slots therefore become degenerate (0,0,0) triangles and draw nothing.
            m_scaledGlobeRadius = 2160.0f * m_lineHeightScalar;

            m_outpostCount = 0;
            m_destinationCount = 0;

            m_destinationIndices = new int[(MAX_DESTINATION_VERTS / 4) * 6];
            m_outpostIndices = new int[(MAX_DESTINATION_VERTS / 4) * 6];

            RebuildLines();

            if(m_outpostCount > 0)
            {	
				// Full-length buffers are assigned. Vertices are set before triangles so that
				// every index refers to an existing vertex.
				m_outpostMeshFilter.mesh.vertices = m_outpostVerts;
                m_outpostMeshFilter.mesh.uv = m_outpostUVs;
				m_outpostMeshFilter.mesh.triangles = m_outpostIndices;
            }
            // A renderer stays hidden whenever its line was skipped or not needed.
            m_outpostMeshRenderer.enabled = m_outpostCount > 0;

            if(m_destinationCount > 0)
            {
				m_destinationMeshFilter.mesh.vertices = m_destinationVerts;
                m_destinationMeshFilter.mesh.uv = m_destinationUVs;
				m_destinationMeshFilter.mesh.triangles = m_destinationIndices;
			}
            m_destinationMeshRenderer.enabled = m_destinationCount > 0;
        }

        // dest texture scroll (goes towards the mission)
        Vector2 texOffset = m_destinationMaterial.mainTextureOffset;
        // Scrolls in unscaled deltaTime, wrapped into 0 to 1, so the animation continues even
        // between rebuilds.
        texOffset.x = Mathf.Repeat(texOffset.x + Time.deltaTime, 1.0f);
        m_destinationMaterial.mainTextureOffset = texOffset;

        // outpost texture scroll (goes towards the outpost) - reverse texture scroll if coming back from the mission
        texOffset = m_outpostMaterial.mainTextureOffset;
        // The outpost line scrolls in reverse while the helicopter is returning to base.
        if (null != m_helicopter && m_helicopter.IsReturningToBase())
        {
            texOffset.x = Mathf.Repeat(texOffset.x - Time.deltaTime, 1.0f);
        }
        else
        {
            texOffset.x = Mathf.Repeat(texOffset.x + Time.deltaTime, 1.0f);
        }
        m_outpostMaterial.mainTextureOffset = texOffset;
    }

    /// <summary>
    /// Mirrors UpdateForHelicopter for the selected location, sharing the same timer and scroll
    /// pattern.
    /// </summary>
    private void UpdateForLocation()
    {
        // location update
        if (null == m_selectedLocation)
        {
            m_locationMeshRenderer.enabled = false;
            return;
        }
        
        // A change in the location's assigned helicopter re-runs colouring and forces a rebuild.
        if(m_selectedLocation.GetHelicopterID() != m_selectedLocationHelicopterID)
		{
			SetupLocation();
		}

        if (m_timeToRedraw < 0.0f)
        {
            m_scaledGlobeRadius = 2160.0f * m_lineHeightScalar;
            m_locationCount = 0;
            m_locationIndices = new int[(MAX_DESTINATION_VERTS / 4) * 6];
            RebuildLocationLine();

            if (m_locationCount > 0)
            {
                m_locationMeshFilter.mesh.vertices = m_locationVerts;
                m_locationMeshFilter.mesh.uv = m_locationUVs;
                m_locationMeshFilter.mesh.triangles = m_locationIndices;
            }
            m_locationMeshRenderer.enabled = m_locationCount > 0;
        }

        // location texture scroll (goes towards the location)
        Vector2 texOffset = m_locationMaterial.mainTextureOffset;
        texOffset.x = Mathf.Repeat(texOffset.x + Time.deltaTime, 1.0f);
        m_locationMaterial.mainTextureOffset = texOffset;
    }

    /// <summary>
    /// Returns the instance set by the most recent Awake, or null if none has run.
    /// </summary>
    public static HelicopterLineRenderer Instance()
    {
        return g_instance;
    }
}
