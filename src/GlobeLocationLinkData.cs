/*
 * Models one link between two globe locations, where infection creeps inward from each end as a
 * fraction from 0 to 1. The link counts as fully infected once the two fractions add up to at
 * least 1. Target spreads are raised by StartInfection, by node hits and by SetTargetInfection,
 * and lowered by Reduce; UpdateInfectionSpread then eases the current spread toward its target.
 * When both the current and the target sums reach 1, it infects the far end and sends signals.
 * Travelling infection nodes are held in a list for each starting end. UpdateInfection advances
 * them, and NodeHit hands each arrived node to a zompod, passes it on to another link, or raises
 * the spread.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class GlobeLocationLinkData
{
	/// <summary>
	/// Spread moves at most dt * 0.1 per update, so with dt = 1 a spread goes from 0 to 0.55 in 5.5
	/// updates.
	/// </summary>
	private const float SPREAD_INTERP_SPEED = 0.1f;
	
	private string			m_name = string.Empty;
	private int				m_id = -1;
	/// <summary>
	/// Index 0 is end A and index 1 is end B; every paired array below is indexed by the end the
	/// infection comes from.
	/// </summary>
	private GlobeLocationData[] m_locations = new GlobeLocationData[ 2 ];
	
	//	values are 0->1
	private float[]			m_infectionSpread = new float[ 2 ];
	/// <summary>
	/// Where the current spread of each end is heading; once the sum reaches 1, the spread update
	/// aims for 1.0 instead of this value.
	/// </summary>
	private float[]			m_targetSpread = new float[ 2 ];
	
	//	total health of infection travelling from one location to the other
	private List<InfectionNodeData>[]	m_infectionNodes = new List<InfectionNodeData>[ 2 ];
	
	/// <summary>
	/// Outbreak nodes still queued per end; CreateOutbreakInfectionNode takes one off only when the
	/// pool really makes a node.
	/// </summary>
	private int[]		m_numOutbreakInfectionNodesToFire = new int[ 2 ];
	
	public GlobeLocationLinkData(){}
	
	/// <summary>
	/// Delegate for HashTableWriter; the object must be a GlobeLocationLinkData or the cast throws.
	/// </summary>
	public static object Write( System.Object obj )
	{
		HashTableWriter w = new HashTableWriter();
		((GlobeLocationLinkData)obj).Serialise( w );
		return w.GetHashtable();
	}
	
	/// <summary>
	/// Read sets only the id and the serialised fields, so the name and locations keep their
	/// defaults.
	/// </summary>
	public static GlobeLocationLinkData Read( System.Object obj )
	{
		HashTableReader r = new HashTableReader( obj as Hashtable );
		
		GlobeLocationLinkData data = new GlobeLocationLinkData();
		// Write keys the saved section by the link's id, so the new link takes its id from that key.
		foreach( object key in ( obj as Hashtable ).Keys )
		{
			data.m_id = int.Parse( (string)key );
		}
		data.Serialise( r );
		return data;
	}

	/// <summary>
	/// The node lists are created here, so Init must run before Reset or any update touches them.
	/// </summary>
	public void Init( string linkName, int id, GlobeLocationData locationA, GlobeLocationData locationB )
	{
		m_name = linkName;
		m_id = id;
		m_locations[ 0 ] = locationA;
		m_locations[ 1 ] = locationB;
		
		m_infectionNodes[ 0 ] = new List<InfectionNodeData>( 8 );
		m_infectionNodes[ 1 ] = new List<InfectionNodeData>( 8 );
	}
	
	public void Reset()
	{
		m_infectionSpread[ 0 ] = 0.0f;
		m_infectionSpread[ 1 ] = 0.0f;
		m_targetSpread[ 0 ] = 0.0f;
		m_targetSpread[ 1 ] = 0.0f;
		
		m_numOutbreakInfectionNodesToFire[ 0 ] = 0;
		m_numOutbreakInfectionNodesToFire[ 1 ] = 0;
		
		m_infectionNodes[ 0 ].Clear();
		m_infectionNodes[ 1 ].Clear();
	}
	
	/// <summary>
	/// The section is named by the id, so on reading, m_id must already hold the key; the stored id
	/// goes into a throwaway so it can't change the live one.
	/// </summary>
	public void Serialise( HashTableSerialiser profile )
	{
		if( profile.Push( m_id.ToString() ) )
		{
			if( profile.IsReading() )
			{
				int dummy = -1;
				profile.Serialise( "m_id", ref dummy );
			}
			else
			{
				profile.Serialise( "m_id", ref m_id );
			}
			
			profile.Serialise( "m_infectionSpread", ref m_infectionSpread );
			profile.Serialise( "m_targetSpread", ref m_targetSpread );
			profile.Serialise( "nodesToFire", ref m_numOutbreakInfectionNodesToFire );
			
			// SerialiseList's result replaces the list, so reading swaps in the loaded nodes.
			m_infectionNodes[ 0 ] = profile.SerialiseList<InfectionNodeData>( "in[0]", m_infectionNodes[ 0 ], InfectionNodeData.Read, InfectionNodeData.Write );
			m_infectionNodes[ 1 ] = profile.SerialiseList<InfectionNodeData>( "in[1]", m_infectionNodes[ 1 ], InfectionNodeData.Read, InfectionNodeData.Write );
		}
		
		profile.Pop();
	}

	public string GetName()
	{
		return m_name;
	}
	
	public int GetID()
	{
		return m_id;
	}
	
	public bool IsActive()
	{
		return m_locations[ 0 ].IsActive() && m_locations[ 1 ].IsActive();
	}
	
	/// <summary>
	/// Each end must be a zompod or linked to a feeding location; one end alone is not enough.
	/// </summary>
	public bool IsFeedingZompod()
	{
		return ( m_locations[ 0 ].IsZompod() || m_locations[ 0 ].IsLinkedToFeedingLocation() ) && 
			   ( m_locations[ 1 ].IsZompod() || m_locations[ 1 ].IsLinkedToFeedingLocation() );
	}
	
	public bool IsDoomsdayProtected()
	{
		return m_locations[ 0 ].IsDoomsdayProtected() && m_locations[ 1 ].IsDoomsdayProtected();
	}
	
	/// <summary>
	/// Spreads grow from both ends toward the middle, so 0.6 from A plus 0.4 from B meets at 1.0
	/// and counts as fully infected.
	/// </summary>
	public bool IsFullyInfected()
	{
		return m_infectionSpread[ 0 ] + m_infectionSpread[ 1 ] >= 1.0f;
	}
	
	public bool IsTargetSpreadFullyInfected()
	{
		return m_targetSpread[ 0 ] + m_targetSpread[ 1 ] >= 1.0f;
	}
	
	public bool IsInfectedA()
	{
		return m_locations[ 0 ].IsInfected();
	}
	
	public bool IsInfectedB()
	{
		return m_locations[ 1 ].IsInfected();
	}
	
	public string GetLocationNameA()
	{
		return m_locations[ 0 ].GetLocationName();
	}
	
	public string GetLocationNameB()
	{
		return m_locations[ 1 ].GetLocationName();
	}
	
	public GlobeLocationData GetLocationA()
	{
		return m_locations[ 0 ];
	}
	
	public GlobeLocationData GetLocationB()
	{
		return m_locations[ 1 ];
	}
	
	/// <summary>
	/// 0.55 + 0.55 = 1.1, so the target sum passes 1 and each side's spread is then driven to 1.0.
	/// </summary>
	public void FullyInfect()
	{
		m_targetSpread[ 0 ] = 0.55f;
		m_targetSpread[ 1 ] = 0.55f;
	}
	
	public void StartInfectionA( float min, float max )
	{
		StartInfection( 0, 1, min, max );
	}
	
	public void StartInfectionB( float min, float max )
	{
		StartInfection( 1, 0, min, max );
	}
	
	/// <summary>
	/// Keeps the larger of the old target and a random roll, so a new start never lowers an
	/// infection already set.
	/// </summary>
	private void StartInfection( int i, int otherEnd, float min, float max )
	{
		m_targetSpread[ i ] = Mathf.Max( m_targetSpread[ i ], UnityEngine.Random.Range( min, max ) );
	}
	
	public void AddOutbreakNodesToFire( int i, int num )
	{
		m_numOutbreakInfectionNodesToFire[ i ] += num;
	}
	
	public int GetOutbreakNodesToFire( int i )
	{
		return m_numOutbreakInfectionNodesToFire[ i ];
	}
	
	public bool HasOutbreakNodesToFire( int i )
	{
		return m_numOutbreakInfectionNodesToFire[ i ] > 0;
	}
	
	public void UpdateInfectionA( float dt )
	{
		UpdateInfection( 0, 1, dt );
	}
	
	public void UpdateInfectionB( float dt )
	{
		UpdateInfection( 1, 0, dt );
	}
	
	public void UpdateInfectionSpreadA( float dt )
	{
		UpdateInfectionSpread( 0, 1, dt );
	}
	
	public void UpdateInfectionSpreadB( float dt )
	{
		UpdateInfectionSpread( 1, 0, dt );
	}
	
	public bool CreateOutbreakInfectionNode( int startIndex, int targetIndex, float infection, float speed )
	{
		// The outbreak count is lowered only on success, so a failed creation leaves the node
		// queued to try again.
		bool createdNode = CreateInfectionNode( startIndex, targetIndex, infection, speed, true );
		if( createdNode )
		{
			m_numOutbreakInfectionNodesToFire[ startIndex ] -= 1;
			return true;
		}
		
		return false;
	}
	
	public bool CreateInfectionNode( int startIndex, int targetIndex, float health, float speed, bool createdByZomPod )
	{
		InfectionNodeDataPool pool = InfectionNodeDataPool.Instance();
		// The node runs from the start end's location and position to the target end's; a null
		// from the pool stores nothing and returns false.
		InfectionNodeData node = pool.CreateInfection( m_id, speed, health, m_locations[ startIndex ].GetID(), m_locations[ startIndex ].transform.position, m_locations[ targetIndex ].GetID(), m_locations[ targetIndex ].transform.position, createdByZomPod );
		if( node != null )
		{
			m_infectionNodes[ startIndex ].Add( node );
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Cases are checked in order: a node not from a zompod that reaches a zompod is handed to that
	/// location; a link saturated in both target and current is passed through; otherwise the hit
	/// adds to the origin's target.
	/// </summary>
	private void NodeHit( InfectionNodeData node, int i, int otherEnd )
	{
		GlobeLocationData location = m_locations[ otherEnd ];
		
		if( node.IsFromZomPod() == false && location.IsZompod() )
		{
			location.OnNodeHitZompodDestination( node.GetHealth() );			
		}
		else if( IsTargetSpreadFullyInfected() && IsFullyInfected() )
		{
			MoveNodeToNewLink( node, i, otherEnd );
		}
		else
		{
			// Health scales the gain: with a max spread of 0.2 per hit and health 0.5, the target
			// rises by 0.1, then it is capped at 1.0.
			m_targetSpread[ i ] += GlobeLocationData.g_zompodParams.m_maxLinkSpreadOnHit * node.GetHealth();
			m_targetSpread[ i ] = Mathf.Min( m_targetSpread[ i ], 1.0f );
		}
	}
	
	private void UpdateInfection( int i, int otherEnd, float dt )
	{	
		// A fully infected link passes 1.0 to every node, not this end's own spread.
		float linkSpread = m_infectionSpread[ i ];
		if( IsFullyInfected() )
		{
			linkSpread = 1.0f;
		}
	
		// Walking backward lets RemoveAt drop items without skipping the next one.
		for( int a = m_infectionNodes[ i ].Count - 1; a >= 0 ; a-- )
		{
			InfectionNodeData node = m_infectionNodes[ i ][ a ];
			// Each node must start at this end's location; one that doesn't is logged and dropped.
			if( node.GetStartLocationID() != m_locations[ i ].GetID() )
			{
				Debug.LogError( GetName() + "- Not our infection node  ourID" + m_locations[ i ].GetID() + " nodeID" + node.GetStartLocationID() );
				m_infectionNodes[ i ].RemoveAt( a );
				continue;
			}
			
			if( node.IsActive() == false )
			{
				m_infectionNodes[ i ].RemoveAt( a );
				continue;
			}
			
			// ApplyTimeLapse returning true means the node has arrived; it is handled and then
			// removed from this list, even if NodeHit moved it to another link.
			if( node.ApplyTimeLapse( dt, linkSpread ) )
			{
				NodeHit( node, i, otherEnd );
				m_infectionNodes[ i ].RemoveAt( a );
			}
		}
	}
	
	private void UpdateInfectionSpread( int i, int otherEnd, float dt )
	{
		//	hack patch - must be some nasty interaction with F2/F3 as m_targetSpread can go negative.
		m_targetSpread[ i ] = Mathf.Max( m_targetSpread[ i ], 0.0f );
		m_infectionSpread[ i ] = Mathf.Max( m_infectionSpread[ i ], 0.0f );

		// Example: targets 0.7 and 0.4 add up to 1.1, so this end heads for 1.0 instead of 0.7.
		float maxInfect = m_targetSpread[ i ];
		if( IsTargetSpreadFullyInfected() )
		{
			maxInfect = 1.0f;
		}		

		// No change means no signals, so a settled link sends nothing each update.
		if( m_infectionSpread[ i ] != maxInfect )
		{
			m_infectionSpread[ i ] = Mathf.MoveTowards( m_infectionSpread[ i ], maxInfect, dt * SPREAD_INTERP_SPEED );
			
			// Both the current and the target sums must reach 1; the current spread alone isn't
			// enough.
			if( m_infectionSpread[ 0 ] + m_infectionSpread[ 1 ] >= 1.0f && m_targetSpread[ 0 ] + m_targetSpread[ 1 ] >= 1.0f  )
			{
				// The far end is infected and the signal sent unless it is both already infected
				// and linked to a zompod.
				if( m_locations[ otherEnd ].IsInfected() == false || m_locations[ otherEnd ].IsLinkedToZomPod() == false )
				{
					m_locations[ otherEnd ].Infect();
					SigslotController.SendSignal( "OnLinkFullyInfected", this );
				}
				
				// Targets reset to 0.55 each, so the sum stays above 1 and later updates keep
				// pushing both spreads to 1.0.
				SetFullyInfectedLinkSpread();
			}
			
			//	remove all the infection nodes that are no longer growing
			if( m_infectionSpread[ i ] <= 0.0f && m_targetSpread[ i ] <= 0.0f  )
			{
				KillAllInfectionNodes( i );
			}
			
			SigslotController.SendSignal( "OnLinkInfectionUpdated", this );
		}
	}
	
	public void MarkDirty()
	{
		SigslotController.SendSignal( "OnLinkInfectionUpdated", this );
	}
	
	private void SetFullyInfectedLinkSpread()
	{
		m_targetSpread[ 0 ] = 0.55f;
		m_targetSpread[ 1 ] = 0.55f;
	}
	
	/// <summary>
	/// Zompod nodes are sent on through the best link not yet visited; other nodes are sent back.
	/// If no link is found, the node goes into no list, and the caller still removes it from this
	/// one.
	/// </summary>
	private void MoveNodeToNewLink( InfectionNodeData node, int i, int otherEnd )
	{
		GlobeLocationData location = m_locations[ otherEnd ];
		GlobeLocationLinkData linkData = null;
		int linkIndex, linkLocationIndex;
		if( node.IsFromZomPod() )
		{
			float angle;
			linkData = location.GetBestLinkForSendingInfectionNodeOut( node.GetVisitedLocations(), out linkIndex, out linkLocationIndex, out angle );
		}
		else
		{
			//	infection node has bounced back
			linkData = location.GetBestLinkForSendingInfectionNodeBack( out linkIndex, out linkLocationIndex );
		}
		
		if( linkData != null )
		{
			// Takes the chosen link's location at linkLocationIndex, which is passed to
			// ChangeTarget after the location the node just reached.
			GlobeLocationData startLocation = linkData.m_locations[ linkLocationIndex ];
			
			//	We know we are touching a different location, we need to pass the node to that location's data handler.
			node.ChangeTarget( location.GetID(), location.transform.position, startLocation.GetID(), startLocation.transform.position );
			
			// Adding to the chosen link's list at linkIndex lets that link's UpdateInfection drive
			// the node from now on.
			linkData.m_infectionNodes[ linkIndex ].Add( node );
		}
	}
	
	/// <summary>
	/// Each node is killed before the list is cleared, so none is left running outside the link.
	/// </summary>
	public void KillAllInfectionNodes( int i )
	{
		List<InfectionNodeData> infectionNodes = m_infectionNodes[ i ];
		foreach( InfectionNodeData node in infectionNodes )
		{
			node.Kill();
		}
		
		infectionNodes.Clear();
	}
	
	public float GetInfectionTravellingA()
	{
		return GetInfectionTravelling( 0 );
	}

	public float GetInfectionTravellingB()
	{
		return GetInfectionTravelling( 1 );
	}

	/// <summary>
	/// Sums the health of every node still travelling from end i; an empty list gives 0.
	/// </summary>
	private float GetInfectionTravelling( int i )
	{
		float infection = 0.0f;
		foreach( InfectionNodeData node in m_infectionNodes[ i ] )
		{
			infection += node.GetHealth();
		}
		return infection;
	}
	
	public int GetNumInfectionNodesA()
	{
		return m_infectionNodes[ 0 ].Count;
	}
	
	public int GetNumInfectionNodesB()
	{
		return m_infectionNodes[ 1 ].Count;
	}
	
	public void ReduceA( float amount )
	{
		Reduce( 0, 1, amount );
	}
	
	public void ReduceB( float amount )
	{
		Reduce( 1, 0, amount );
	}
	
	private void Reduce( int i, int otherEnd, float amount )
	{
		m_targetSpread[ i ] = Mathf.Max( m_targetSpread[ i ] - amount, 0.0f );
	}
	
	public void SetTargetInfectionA( float amount )
	{
		SetTargetInfection( 0, amount );
	}
	
	public void SetTargetInfectionB( float amount )
	{
		SetTargetInfection( 1, amount );
	}
	
	private void SetTargetInfection( int i, float amount )
	{
		m_targetSpread[ i ] = Mathf.Max( amount, 0.0f );
	}
	
	public float GetSpreadFromA()
	{
		return m_infectionSpread[ 0 ];
	}
	
	public float GetSpreadFromB()
	{
		return m_infectionSpread[ 1 ];
	}
	
	public float GetTargetSpreadFromA()
	{
		return m_targetSpread[ 0 ];
	}
	
	public float GetTargetSpreadFromB()
	{
		return m_targetSpread[ 1 ];
	}
	
	public float GetTotalSpread()
	{
		return m_infectionSpread[ 0 ] + m_infectionSpread[ 1 ];
	}
	
	public void GetInfectionNodesInRange( Vector3 coords, float maxAngle, ref List<InfectionNodeData> nodesOut )
	{
		GetInfectionNodesInRange( 0, coords, maxAngle, ref nodesOut );
		GetInfectionNodesInRange( 1, coords, maxAngle, ref nodesOut );
	}
	
	/// <summary>
	/// Vector3.Angle compares the node position and coords as directions from the world origin, and
	/// matches are appended without clearing nodesOut.
	/// </summary>
	private void GetInfectionNodesInRange( int dirIndex, Vector3 coords, float maxAngle, ref List<InfectionNodeData> nodesOut )
	{
		foreach( InfectionNodeData node in m_infectionNodes[ dirIndex ] )
		{
			if( Vector3.Angle( node.GetCurrentPosition(), coords ) < maxAngle )
			{
				nodesOut.Add( node );
			}
		}
	}
	
	/// <summary>
	/// Both targets above zero blocks travel; only one side's target above zero allows travel if
	/// that side's location has people; neither allows it. float.Epsilon is the smallest positive
	/// float, so the test is effectively greater than zero.
	/// </summary>
	public bool CanPopulationTravel()
	{
		//	only travel if there is no infection
		if( m_targetSpread[ 0 ] > float.Epsilon )
		{
			if( m_targetSpread[ 1 ] > float.Epsilon )
				return false;
			else
			{
				return m_locations[ 0 ].GetCurrentPopulation() > 0.0f;
			}
		}
		else
		{
			if( m_targetSpread[ 1 ] > float.Epsilon )
			{
				return m_locations[ 1 ].GetCurrentPopulation() > 0.0f;
			}
			else
			{
				return true;
			}
		}
	}
}
