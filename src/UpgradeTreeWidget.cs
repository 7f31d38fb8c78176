using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out research nodes from a fixed icon pool, draws links, and builds directional navigation
/// between nodes.
/// </summary>
class UpgradeTreeWidget : MonoBehaviour 
{
    /// <summary>
    /// Nodes whose x differs by less than this are treated as one column for up/down moves.
    /// </summary>
    private const float X_THRESHOLD_DIRECTIONAL_SELECTION = 0.1f;
    
    public GameObject m_nodeWidget;

    ResearchTree15 m_researchTree;

    /// <summary>
    /// The pool size caps a tree at 32 nodes; CreateNode does not check the bound.
    /// </summary>
    UpgradeTreeNodeWidget[] m_iconPool = new UpgradeTreeNodeWidget[32];
    int m_numUsedIcons = 0;

    BatchLineRenderer m_lineRenderer;

    void Awake()
    {
        for ( int i = 0; i < m_iconPool.Length; ++i )
        {
            GameObject go = GameObjectUtils.InstanitateUnderParent( transform, m_nodeWidget );
            m_iconPool[i] = go.GetComponent<UpgradeTreeNodeWidget>();
        }

        var panel = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanel)) as UIPanel;
        m_lineRenderer = panel.gameObject.GetComponentInChildren<BatchLineRenderer>();
    }

    public void SetEquipment( Equipment equip )
    {
        // All pool icons are hidden first, so a tree with no ResearchTree15 shows empty.
        m_numUsedIcons = 0;

        for ( int i = 0; i < m_iconPool.Length; ++i )
        {
            m_iconPool[i].gameObject.SetActive( false );
        }

        m_researchTree = equip.GetComponentInChildren<ResearchTree15>();

        if ( m_researchTree == null )
        {
            Debug.LogWarning( "no upgrade tree for " + equip.name, equip );
            return;
        }

        if(m_lineRenderer)
        {
            m_lineRenderer.Clear();
        }

        // Every node must be created before auxiliary lines are drawn, because those lines look up
        // icons already placed.
        foreach ( Transform node in m_researchTree.transform )
        {
            CreateNode( node, m_researchTree.transform.position );
        }

        foreach ( Transform node in m_researchTree.transform )
        {
            CreateAuxiliaryLines( node, m_researchTree.transform.position );
        }

        // We need to list the active nodes so that we don't constantly call GetComponentsInChildren<>, which is a very slow function
        List<GameObject> activeNodes = new List<GameObject>();
        // Hidden nodes are skipped, so they take no part in navigation below.
        for( int i = 0; i < m_numUsedIcons; ++i )
        {
            if ( m_iconPool[i].gameObject.activeSelf )
            {
                activeNodes.Add( m_iconPool[i].gameObject );
            }
        }
        foreach(GameObject activeNode in activeNodes)
        {
            OverrideAdjacentDirectionalSelection[] selectionGameObjects = activeNode.GetComponentsInChildren<OverrideAdjacentDirectionalSelection>(true);
            foreach ( var singleSelection in selectionGameObjects )
            {
                singleSelection.Clear();
            }

            Vector3 widgetPosition = activeNode.transform.position;
            // Each other node goes to exactly one list: same column by up or down, otherwise left
            // or right; a node at equal y counts as down.
            List<GameObject> upNodes = new List<GameObject>( activeNodes.Count );
            List<GameObject> downNodes = new List<GameObject>( activeNodes.Count );
            List<GameObject> leftNodes = new List<GameObject>( activeNodes.Count );
            List<GameObject> rightNodes = new List<GameObject>( activeNodes.Count );
            foreach ( GameObject node in activeNodes )
            {
                if ( node == activeNode)
                {
                    continue;
                }

                // Check up and down
                if ( Mathf.Abs( node.transform.position.x - widgetPosition.x ) < X_THRESHOLD_DIRECTIONAL_SELECTION )
                {
                    float yOffset = node.transform.position.y - widgetPosition.y;
                    if ( yOffset > 0.0f )
                    {
                        upNodes.Add( node );
                    }
                    else
                    {
                        downNodes.Add( node );
                    }
                }
                else
                {
                    float xOffset = node.transform.position.x - widgetPosition.x;
                    if ( xOffset > 0.0f )
                    {
                        rightNodes.Add( node );
                    }
                    else
                    {
                        leftNodes.Add( node );
                    }
                }
            }

            if ( upNodes.Count > 0 )
            {
                // The nearest node by straight-line distance becomes that direction's neighbour.
                upNodes.SortAscending( ( GameObject a ) => ( ( a.transform.position - widgetPosition ).sqrMagnitude ) );
                foreach ( var singleSelection in selectionGameObjects )
                {
                    singleSelection.m_up = upNodes[ 0 ];
                }
            }

            if ( downNodes.Count > 0 )
            {
                downNodes.SortAscending( ( GameObject a ) => ( ( a.transform.position - widgetPosition ).sqrMagnitude ) );
                foreach ( var singleSelection in selectionGameObjects )
                {
                    singleSelection.m_down = downNodes[ 0 ];
                }
            }

            if ( leftNodes.Count > 0 )
            {
                leftNodes.SortAscending( ( GameObject a ) => ( ( a.transform.position - widgetPosition ).sqrMagnitude ) );
                foreach ( var singleSelection in selectionGameObjects )
                {
                    singleSelection.m_left = leftNodes[ 0 ];
                }
            }

            if ( rightNodes.Count > 0 )
            {
                rightNodes.SortAscending( ( GameObject a ) => ( ( a.transform.position - widgetPosition ).sqrMagnitude ) );
                foreach ( var singleSelection in selectionGameObjects )
                {
                    singleSelection.m_right = rightNodes[ 0 ];
                }
            }
        }
    }

    /// <summary>
    /// Places an icon for this node, then recurses into children in depth-first order; returns the
    /// icon transform so lines can end at it.
    /// </summary>
    Transform CreateNode( Transform parentNode, Vector3 treeMarkupOffset )
    {
        Researchable researchable = parentNode.GetComponent<Researchable>();

        m_iconPool[m_numUsedIcons].gameObject.SetActive( true );

        // using parent node position because we're not using the 0,0,0 anchor
        m_iconPool[m_numUsedIcons].transform.localPosition = parentNode.position - treeMarkupOffset;

        m_iconPool[m_numUsedIcons].Init( researchable );
        Transform parentTransform = m_iconPool[m_numUsedIcons].transform;
        ++m_numUsedIcons;

        foreach ( Transform child in parentNode )
        {
            Transform childTransform = CreateNode( child, treeMarkupOffset );
            Researchable childResearchable = child.GetComponent<Researchable>();
            // Lines from a parent with no item are skipped, since that parent has no icon.
            if ( childResearchable == null || childResearchable.m_itemToResearch != null )
            {
                // Research to do nodes have a null item. These aren't actual visible
                // nodes in the tree, rather they markup the edge of the bounding box.
                if ( researchable.m_itemToResearch != null && m_lineRenderer )
                {
                    // using child node position because it is the actual position that is used when displaying the icon
                    m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, childTransform.localPosition );
                }
            }
            else // link to the actual child's layed out positions
            {
                // Item-less children are drawn as one line to each of their own children's
                // positions.
                foreach ( Transform researchTodo in child )
                {
                    // Research to do's don't have an icon. However we can use its position
                    // to know that's the edge of the bounding box. It's ok to use their
                    // positions as is, since they're from a prefab that is defined in the 0,0,0
                    // coordinate system.
                    if ( m_lineRenderer )
                    {
                        // using parent node position because it is the actual position that is used when displaying the icon
                        m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, researchTodo.position - treeMarkupOffset );
                    }
                }
            }
        }

        return parentTransform;
    }

    /// <summary>
    /// Draws lines for auxiliary unlocks, matched to icons by Researchable reference, across the
    /// whole subtree.
    /// </summary>
    void CreateAuxiliaryLines( Transform parentNode, Vector3 treeMarkupOffset )
    {
        Researchable researchable = parentNode.GetComponent<Researchable>();
        foreach ( Researchable auxNode in researchable.m_auxiliaryUnlocks )
        {
            for ( int i = 0; i < m_numUsedIcons; ++i )
            {
                if ( m_iconPool[i].m_reserachable == auxNode )
                {
                    if ( auxNode.m_itemToResearch != null )
                    {
                        if ( m_lineRenderer )
                        {
                            m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, m_iconPool[ i ].transform.localPosition );
                        }
                    }
                    else
                    {
                        // Research to do's don't have an icon. However we can use its position
                        // to know that's the edge of the bounding box. It's ok to use their
                        // positions as is, since they're from a prefab that is defined in the 0,0,0
                        // coordinate system.
                        foreach ( Transform researchTodo in auxNode.transform )
                        {
                            if ( m_lineRenderer )
                            {
                                // using parent node position because it is the actual position that is used when displaying the icon
                                m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, researchTodo.position - treeMarkupOffset );
                            }
                        }
                    }
                }
            }
        }

        foreach ( Transform child in parentNode )
        {
            CreateAuxiliaryLines( child, treeMarkupOffset );
        }
    }
}
