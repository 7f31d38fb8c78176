/*
 * Draws every infection link on the globe as camera-facing quad strips, sorted into five mesh
 * batches: uninfected, blocked, infected-feeding, infected-idle and dying. GlobeLocationLink calls
 * AddDirtyLine or RemoveLine, and the next Update clears all batches, refills them from every
 * registered link and pushes the arrays to the meshes. Each link draws a base line across its full
 * length, plus an infected stretch from either end whose length is the infection level at that
 * end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobeInfectionLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Fixed-size vertex, UV and index buffers for one mesh on a child object, refilled from empty
    /// at each rebuild.
    /// </summary>
    private class LineBatch
    {
        public MeshRenderer m_mesh;
        public MeshFilter m_filter;

        public Vector3[] m_verts;
        public Vector2[] m_uvs;
        public int[] m_indices;

        public int m_vertCount;
        public int m_maxVerts;

        /// <summary>
        /// Lines longer than this are split so the strip can follow the globe's curve instead of
        /// cutting through it.
        /// </summary>
        private float MAX_SEG_LENGTH = 200.0f;

        public LineBatch( int maxVerts, GameObject go )
        {
            m_mesh = null;
            m_filter = null;

            m_verts = new Vector3[maxVerts];
            m_uvs = new Vector2[maxVerts];
            // Every quad uses 4 vertices and 6 indices, so the index buffer is 1.5 times the
            // vertex capacity.
            m_indices = new int[(int)( maxVerts * 1.5f )];

            m_vertCount = 0;
            m_maxVerts = maxVerts;

            m_mesh = go.GetComponent<MeshRenderer>();
            m_filter = go.GetComponent<MeshFilter>();
            m_filter.mesh = new Mesh();
        }

        public void AddLineSegment(Vector3 p1, Vector3 p2, Vector3 pOff, Vector2 uv0, Vector2 uv1)
        {
            // The segment count goes up by one each time the length is halved, so it grows slowly:
            // a 500-unit line gives 250, then 125, which makes 3 segments.
            int numSegments = 1;
            float segLength = (p2 - p1).magnitude;
            while ( segLength > MAX_SEG_LENGTH )
            {
                numSegments++;
                segLength *= 0.5f;
            }

            // Reserves (numSegments + 1) * 4 vertices; a line that does not fit is dropped with a
            // warning, and the lines already added stay in place.
            if ( m_vertCount + ( numSegments + 1 ) * 4 > m_verts.Length )
            {
                Debug.LogWarning("GlobeInfectionLineRenderer - run out of verts in buffer");
                return;
            }

            float segmentFraction = 1.0f / (float)numSegments;

            // build array of points for this line
            var points = new List<Vector3>( numSegments + 1 );
            // End points are projected onto the globe radius, and inner points are lifted slightly
            // above it so the strip clears the surface between them.
            points.Add( p1.normalized * 2160.0f );
            float f = segmentFraction;
            while ( f < 1.0f )
            {
                points.Add( Vector3.Lerp( p1, p2, f ).normalized * 2160.0f * 1.001f );
                f += segmentFraction;
            }
            points.Add( p2.normalized * 2160.0f );

            // interpolate uvs
            var ux = new List<float>( numSegments + 1 );
            ux.Add( uv0.x  );

            f = segmentFraction;
            while ( f < 1.0f )
            {                
                ux.Add( Mathf.Lerp( uv0.x, uv1.x, f ) );
                f += segmentFraction;
            }
            ux.Add( uv1.x  );

            // build array of verts, uvs, and indices
            for ( int idx = 0; idx < points.Count-1; idx++ )
            {
                // Each quad is offset to both sides by pOff: vertices 0 and 1 sit at the current
                // point and vertices 2 and 3 at the next.
                m_verts[m_vertCount + 0] = points[idx     ] - pOff;
                m_verts[m_vertCount + 1] = points[idx     ] + pOff;
                m_verts[m_vertCount + 2] = points[idx + 1 ] + pOff;
                m_verts[m_vertCount + 3] = points[idx + 1 ] - pOff;
                
                m_uvs[m_vertCount + 0] = new Vector2( ux[idx], uv0.y );
                m_uvs[m_vertCount + 1] = new Vector2( ux[idx], uv1.y );
                m_uvs[m_vertCount + 2] = new Vector2( ux[idx + 1], uv1.y  );
                m_uvs[m_vertCount + 3] = new Vector2( ux[idx + 1], uv0.y  );

                // Six index slots per quad; for example, when the vertex count is 8 the quad's
                // indices go into slots 12 to 17.
                int indicesIndex = ( m_vertCount / 4 ) * 6;

                // Two triangles, (0,3,1) and (3,2,1), cover the quad.
                m_indices[indicesIndex + 0] = m_vertCount;
                m_indices[indicesIndex + 1] = m_vertCount + 3;
                m_indices[indicesIndex + 2] = m_vertCount + 1;
                m_indices[indicesIndex + 3] = m_vertCount + 3;
                m_indices[indicesIndex + 4] = m_vertCount + 2;        
                m_indices[indicesIndex + 5] = m_vertCount + 1;
                
                m_vertCount += 4;
            }
        }
        public void Clear()
        {
            m_vertCount = 0;
            // A fresh zeroed index array makes unused slots point at vertex 0 as degenerate
            // triangles, so quads from an earlier fill are not drawn.
            m_indices = new int[(int)( m_maxVerts * 1.5f )];
        }
        public void Rebuild()
        {
            if ( m_vertCount > 0 )
            {
                // Vertices are assigned before triangles because Unity checks triangle indices
                // against the current vertex count.
                m_filter.mesh.vertices = m_verts;
                m_filter.mesh.uv = m_uvs;
                m_filter.mesh.triangles = m_indices;
            }
            // An empty batch is hidden instead of being given an empty mesh.
            m_mesh.enabled = ( m_vertCount > 0 );
        }
    }

    /// <summary>
    /// The uninfected and blocked batches both use the uninfected limit.
    /// </summary>
    private const int MAX_UNINFECTED_VERTS = 4096;
    private const int MAX_INFECTED_VERTS = 8192;
    private const int MAX_DYING_VERTS = 2048;

    public float m_lineWidth = 45.0f;

    private bool m_dirty = false;
    /// <summary>
    /// Links that are redrawn at each rebuild; each appears at most once.
    /// </summary>
    private List<GlobeLocationLink> m_links = new List<GlobeLocationLink>(256);

    private LineBatch m_uninfected;
    private LineBatch m_blocked;
    private LineBatch m_infectedFeeding;
    private LineBatch m_infectedIdle;
    private LineBatch m_dying;


    /// <summary>
    /// Taken at rebuild time only, so line orientation is updated only when something marks the
    /// renderer dirty.
    /// </summary>
    private Vector3 m_cameraPos = Vector3.zero;


    // singleton


    private static GlobeInfectionLineRenderer g_instance = null;

    void Awake() 
	{
		g_instance = this;


        // Each batch is bound to a named child object, which must have a MeshRenderer and a
        // MeshFilter.
        m_uninfected = new global::GlobeInfectionLineRenderer.LineBatch( MAX_UNINFECTED_VERTS, GameObjectUtils.FindChildGameObject( transform, "Uninfected" ) );
        m_blocked = new global::GlobeInfectionLineRenderer.LineBatch( MAX_UNINFECTED_VERTS, GameObjectUtils.FindChildGameObject( transform, "RouteBlocked" ) );
        m_infectedFeeding = new global::GlobeInfectionLineRenderer.LineBatch( MAX_INFECTED_VERTS, GameObjectUtils.FindChildGameObject( transform, "InfectedFeeding" ) );
        m_infectedIdle = new global::GlobeInfectionLineRenderer.LineBatch( MAX_INFECTED_VERTS, GameObjectUtils.FindChildGameObject( transform, "InfectedIdle" ) );
        m_dying = new global::GlobeInfectionLineRenderer.LineBatch( MAX_DYING_VERTS, GameObjectUtils.FindChildGameObject( transform, "Dying" ) );
	}

	public void AddDirtyLine(GlobeLocationLink link)
	{
		// The dirty flag is set even when the link is already listed, since its infection levels
		// may have changed.
		if (!m_links.Contains(link))
			m_links.Add(link);
		m_dirty = true;
	}

	public void RemoveLine(GlobeLocationLink link)
	{
		if (m_links.Contains(link))
			m_links.Remove(link);
		m_dirty = true;
	}

    private void AddInfectionLine(Vector3 start, Vector3 end, float infectionLevelA, float infectionLevelB, bool canTravel, bool isDyingA, bool isDyingB, bool isFeedingA, bool isFeedingB)
    {
        Vector3 lineDir = end - start;
        Vector3 toCamera = m_cameraPos - start;
        // The cross product with the direction to the camera gives a side vector perpendicular to
        // both, so the quad faces the viewer; it is scaled to half the line width.
        Vector3 pOff = Vector3.Cross( lineDir, toCamera );
        pOff.Normalize();
        pOff *= m_lineWidth * 0.5f;   

        // Infection from A covers the first infectionLevelA of the line and infection from B
        // covers the last infectionLevelB: with A = 0.3, s lies 30% along from start.
        Vector3 s = Vector3.Lerp( start, end, infectionLevelA );
        Vector3 e = Vector3.Lerp( start, end, 1.0f - infectionLevelB );

        // The base line always spans the whole link; canTravel only decides which batch it goes
        // into.
        if ( canTravel )
            m_uninfected.AddLineSegment( start, end, pOff, Vector2.zero, Vector2.one );
        else
            m_blocked.AddLineSegment( start, end, pOff, Vector2.zero, Vector2.one );

        // Batch priority is dying, then feeding, then idle.
        if ( infectionLevelA > 0.0f ) 
        {
            // The UV x range starts at 1 - level: for A = 0.3 it runs from 0.7 to 1, so the
            // visible stretch uses the end of the texture.
            float f = 1.0f - infectionLevelA;
            if ( isDyingA )
                m_dying.AddLineSegment( start, s, pOff, new Vector2( f, 0.0f ), Vector2.one );
            else if ( isFeedingA )
                m_infectedFeeding.AddLineSegment( start, s, pOff, new Vector2( f, 0.0f ), Vector2.one );
            else
                m_infectedIdle.AddLineSegment( start, s, pOff, new Vector2( f, 0.0f ), Vector2.one );        
        }  

        // For B the UV x range runs from 0 to the level, mirroring side A.
        if ( infectionLevelB > 0.0f ) 
        {
            if ( isDyingB )
                m_dying.AddLineSegment( e, end, pOff, Vector2.zero, new Vector2( infectionLevelB, 1.0f ) );
            else if ( isFeedingB )
                m_infectedFeeding.AddLineSegment( e, end, pOff, Vector2.zero, new Vector2( infectionLevelB, 1.0f ) );
            else
                m_infectedIdle.AddLineSegment( e, end, pOff, Vector2.zero, new Vector2( infectionLevelB, 1.0f ) );        
        }  
    }

	private void Update()
	{
		if (m_dirty)
		{
            m_uninfected.Clear();
            m_blocked.Clear();
            m_infectedFeeding.Clear();
            m_infectedIdle.Clear();
            m_dying.Clear();

            // Without a main camera the previous camera position is kept.
            if ( Camera.main != null )
                m_cameraPos = Camera.main.transform.position;

			foreach (GlobeLocationLink link in m_links)
			{
                bool feeding = link.GetLinkData().IsFeedingZompod();

				// Only the first and last line points are used; the AddLineSegment subdivision
				// supplies the curve.
				AddInfectionLine( 
                    link.m_linePoints[0], 
                    link.m_linePoints[link.m_linePoints.Length-1],
                    link.m_infectionLevelA,
                    link.m_infectionLevelB,
                    link.GetLinkData().CanPopulationTravel(),
                    !link.m_locationA.GetData().IsLinkedToZomPod(),
                    !link.m_locationB.GetData().IsLinkedToZomPod(),
                    feeding || link.m_locationA.GetData().IsOutbreakInProgress(),
                    feeding || link.m_locationB.GetData().IsOutbreakInProgress()
                    );
			}
            
            m_uninfected.Rebuild();
            m_blocked.Rebuild();
            m_infectedFeeding.Rebuild();
            m_infectedIdle.Rebuild();           
            m_dying.Rebuild();
            
            // Cleared only after all five batches are rebuilt; a link added after this waits for
            // the next frame.
            m_dirty = false;
        }
	}

	public static GlobeInfectionLineRenderer Instance()
  	{
    	return g_instance;
  	}
}
