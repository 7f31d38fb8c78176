/*
 * Preallocates a fixed array of 256 InfectionNodeData objects in Awake, each with its slot index
 * as id, and reuses them instead of creating nodes at run time. A slot is free while its node is
 * inactive. CreateInfection hands out the first free node, which becomes taken only once Init or
 * Serialise marks it active.
 */
using UnityEngine;

// Responsible for pooling the nodes

public class InfectionNodeDataPool : MonoBehaviour
{
	// -------------------------------------------------------------------------------------------------------
	
	InfectionNodeData[]				m_infectionNodes				= new InfectionNodeData[ 256 ];
	
	// -------------------------------------------------------------------------------------------------------
	
	static InfectionNodeDataPool g_instance = null;

	// -------------------------------------------------------------------------------------------------------
	
	void Awake()
	{
		// Instance returns null until Awake has run, and the nodes exist only from then on.
		g_instance = this;
		
		for( int loop = 0; loop < m_infectionNodes.Length; ++loop )
		{
			m_infectionNodes[loop] = new InfectionNodeData( loop );
		}
	}

	// -------------------------------------------------------------------------------------------------------

	public static InfectionNodeDataPool Instance()
	{
		return g_instance;
	}

	// -------------------------------------------------------------------------------------------------------

	public void ResetCampaign()
	{
		// Frees every slot without sending kill signals.
		for( int loop = 0; loop < m_infectionNodes.Length; ++loop )
		{
			m_infectionNodes[loop].Disable();
		}
	}

	// -------------------------------------------------------------------------------------------------------

	public int GetMaxNumNodes()
	{
		return m_infectionNodes.Length;
	}

	// -------------------------------------------------------------------------------------------------------

	public InfectionNodeData GetNode( int i )
	{
		// Index runs from 0 to 255; inactive nodes are returned too.
		return m_infectionNodes[i];
	}
	
	// -------------------------------------------------------------------------------------------------------
	
	public InfectionNodeData CreateInfection( int linkID, float speed, float startHealth, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords, bool createdByZomPod )
	{
		// linkID is not used. Returns a node from the first free slot, or null if the pool is full.
		InfectionNodeData node = CreateInfection();
		if( node == null )
		{
			return null;
		}
		// Init marks the node active and signals its creation.
		node.Init( speed, startHealth, startLocationID, startCoords, targetLocationID, targetCoords, createdByZomPod );	
		return node;
	}
	
	// ------------------------------------------------------------------------------------------------------
	
	public InfectionNodeData CreateInfection()
	{
		// First inactive slot in index order. The slot is not reserved, so calling again before
		// activating it returns the same node.
		foreach( InfectionNodeData data in m_infectionNodes )
		{
			if( data.IsActive() == false )
			{
				return data;
			}
		}
		
		// All 256 nodes are in use.
		return null;
	}
}
