/*
 * Holds one pooled infection node that travels from a start location to a target location over the
 * globe. Init or ChangeTarget sets the endpoints, lifted 10 units outward, and a midpoint pushed
 * out to radius 2170. ApplyTimeLapse then advances progress m_t by dt × speed and places the node
 * on two straight segments through that midpoint. Creation, arrival and death are reported through
 * SigslotController signals, and m_active marks whether the pool may hand the slot out again.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InfectionNodeData
{
	/// <summary>
	/// Slot index given by the pool; not saved.
	/// </summary>
	int							m_id							= -1;
	float						m_speed							= 5.0f;
	/// <summary>
	/// Progress along the path: 0 at the start, 0.5 at the midpoint and 1 at the target, capped at
	/// the lineLength passed to ApplyTimeLapse.
	/// </summary>
	float						m_t								= 0.0f;
	int 						m_startLocationID 				= -1;
	int							m_targetLocationID				= -1;
	float						m_health 						= 1.0f;
	bool						m_createdByZomPod				= false;
	bool						m_active						= false;

	/// <summary>
	/// Counts down in ApplyTimeLapse; once it is below zero, the node loses health on every step.
	/// </summary>
	float						m_autoKillTimer					= -1;

	Vector3 					m_startPosition					= Vector3.one;			// Cached
	Vector3 					m_targetPosition				= Vector3.one;			// Cached

	/// <summary>
	/// Derived by SetMidPoint and not saved.
	/// </summary>
	Vector3						m_midPosition					= Vector3.one;
	Vector3						m_currentPosition				= Vector3.one;

	/// <summary>
	/// Holds the lineLength from the latest ApplyTimeLapse.
	/// </summary>
	public float				targetT							= 0.0f;

	// -------------------------

	List<int>					m_visitedLocationIDs			= new List<int> ( 8 );

	// -------------------------------------------------------------------------------------------------------
	
	public InfectionNodeData( int id )
	{
		m_id 						= id;
	}

	// -------------------------------------------------------------------------------------------------------

	public bool IsActive()
	{
		return m_active;
	}

	// -------------------------------------------------------------------------------------------------------
	
	public void Disable()
	{
		m_active 					= false;
	}

	// -------------------------------------------------------------------------------------------------------

	static public object Write( object obj )
	{
		// Turns a node into a Hashtable for saving by running Serialise through a writer.
		HashTableWriter l_writer 	= new HashTableWriter();
		System.Collections.Hashtable l_hashTable;
		
		InfectionNodeData l_infectionNode = (InfectionNodeData)obj;
		
		l_infectionNode.Serialise( l_writer );
		l_hashTable 				= l_writer.GetHashtable();
		return l_hashTable;
	}
	
	static public InfectionNodeData Read( object obj )
	{
		// Loading takes the first free node from the pool, so the loaded node keeps that slot's
		// id.
		HashTableReader l_reader 	= new HashTableReader( obj as System.Collections.Hashtable );
		InfectionNodeData l_infectionNode = InfectionNodeDataPool.Instance().CreateInfection();
		
		l_infectionNode.Serialise( l_reader );
		
		return l_infectionNode;
	}

	public void Serialise( HashTableSerialiser profile )
	{
		// The current position, visited list and id are not saved; the position is recomputed from
		// m_t on the next ApplyTimeLapse.
		profile.Serialise( "m_speed", ref m_speed );
		profile.Serialise( "m_startLocationID", ref m_startLocationID );
		profile.Serialise( "m_targetLocationID", ref m_targetLocationID );
		profile.Serialise( "m_t", ref m_t ); 
		profile.Serialise( "m_health", ref m_health );	
		profile.Serialise( "m_createdByZomPod", ref m_createdByZomPod );		
		profile.Serialise( "m_startPosition", ref m_startPosition );
		profile.Serialise( "m_targetPosition", ref m_targetPosition );
		profile.Serialise( "m_autoKillTimer", ref m_autoKillTimer );

		if( profile.IsReading() )
		{
			// Set changed properties
			SetMidPoint();
		}

		// Both saving and loading mark the node active.
		m_active = true;
	}

	// -------------------------------------------------------------------------------------------------------
	
	void SetMidPoint()
	{
		// Halfway point of the straight line between the ends, pushed out to radius 2170 from the
		// origin.
		m_midPosition				= (Vector3.Lerp( m_startPosition, m_targetPosition, 0.5f ));
		m_midPosition 				= m_midPosition.normalized * 2170.0f;
	}

	// -------------------------------------------------------------------------------------------------------

	public int GetID()
	{
		return m_id;
	}

	// -------------------------------------------------------------------------------------------------------

	public float GetT()
	{
		return m_t;
	}
	
	// -------------------------------------------------------------------------------------------------------

	public float GetHealth()
	{
		return m_health;
	}

	// -------------------------------------------------------------------------------------------------------
	
	public Vector3 GetCurrentPosition()
	{
		return m_currentPosition;
	}

	// -------------------------------------------------------------------------------------------------------
	
	public int GetStartLocationID()
	{
		return m_startLocationID;
	}
	
	// -------------------------------------------------------------------------------------------------------
	
	public int GetTargetLocationID()
	{
		return m_targetLocationID;
	}
	
	// -------------------------------------------------------------------------------------------------------
	
	public void Init( float speed, float health, 
	                 int startLocationID, Vector3 startPosition,
	                 int targetLocationID , Vector3 targetPosition,
	                 bool createdByZomPod )
	{
		m_startLocationID 			= startLocationID;
		m_targetLocationID 			= targetLocationID;
		m_t 						= 0.0f;
		m_health					= health;
		m_speed 					= speed;

		m_active 					= true;

		// Both ends are moved 10 units further from the origin along their own direction, so a
		// point at radius 2000 becomes 2010.
		m_startPosition 			= startPosition + (startPosition.normalized * 10.0f);
		m_targetPosition 			= targetPosition + (targetPosition.normalized * 10.0f);

		m_currentPosition			= m_startPosition;

		SetMidPoint();

		m_createdByZomPod 			= createdByZomPod;
		// Stuck-node timer of 120 units of dt.
		m_autoKillTimer 			= 120.0f;

		m_visitedLocationIDs.Clear();
		// The visited list restarts with just the start location.
		m_visitedLocationIDs.Add( startLocationID );

		// Create a node is responsible for creating the visual line too
		SigslotController.SendSignal( "OnInfectionNodeCreated", this );
	}

	// -------------------------------------------------------------------------------------------------------
	
	public List<int> GetVisitedLocations()
	{
		return m_visitedLocationIDs;
	}

	// -------------------------------------------------------------------------------------------------------
	
	public void ChangeTarget( int startLocationID, Vector3 startPosition, int targetLocationID, Vector3 targetPosition )
	{
		// Starts a new leg: health, speed and the auto-kill timer carry over, while progress
		// restarts at 0.
		m_startLocationID 			= startLocationID;
		m_targetLocationID 			= targetLocationID;
		m_t 						= 0.0f;
		m_active 					= true;

		m_startPosition 			= startPosition + (startPosition.normalized * 10.0f);
		m_targetPosition 			= targetPosition + (targetPosition.normalized * 10.0f);

		m_currentPosition			= m_startPosition;

		SetMidPoint();
		
		// Keeps at most as many entries as the list's initial capacity of 8, dropping the oldest
		// first.
		if( m_visitedLocationIDs.Count == m_visitedLocationIDs.Capacity )
		{
			m_visitedLocationIDs.RemoveAt( 0 );
		}
		m_visitedLocationIDs.Add( startLocationID );

		// Create a node is responsible for creating the visual line too
		SigslotController.SendSignal( "OnInfectionNodeCreated", this );
	}
	
	// -------------------------------------------------------------------------------------------------------
	
	// Returns true if the node has reached its destination and needs processing
	public bool ApplyTimeLapse( float dt, float lineLength )
	{
		targetT = lineLength;
		
		// Speed 0.02 and dt 5 advance m_t by 0.1, so with lineLength 1 the node arrives after 50
		// units of dt.
		m_t += dt * m_speed;
		
		if( m_t < 0.5f )
		{
			// Start to mid for t below 0.5, mid to target after that; Lerp clamps, so t above 1
			// stays at the target.
			m_currentPosition = (Vector3.Lerp( m_startPosition, m_midPosition, m_t * 2.0f ));
		}
		else
		{
			m_currentPosition = (Vector3.Lerp( m_midPosition, m_targetPosition, (m_t-0.5f)*2.0f ));
		}
		
		
		// Arrival caps t, signals the hit and frees the slot, and the caller gets true so it can
		// process the arrival.
		if( m_t >= lineLength )
		{
			m_t = lineLength;
			SigslotController.SendSignal( "OnInfectionNodeHitLocation", this );
			
		    m_active = false;
		    return true;
		}
		
		// Calculate an auto kill for this node in case it gets stuck
		m_autoKillTimer -= dt;
		// Only reached on steps that don't arrive.
		if( m_autoKillTimer < 0.0f )
		{
			// After the timer runs out, the node loses 0.1 per unit of dt, so a node at health 1
			// dies after just over 10 units.
			Damage( dt * 0.1f );
		}
		
		return false;
	}

	// -------------------------------------------------------------------------------------------------------
	
	public bool IsFromZomPod()
	{
		return m_createdByZomPod;
	}
	
	// -------------------------------------------------------------------------------------------------------
	
	public void Kill()
	{
		// The signal goes out while the node is still active, and then the slot is freed.
		SigslotController.SendSignal( "OnInfectionNodeKilled", this );
		Disable();
	}

	// -------------------------------------------------------------------------------------------------------
	
	public void Damage( float healthDec )
	{
		m_health -= healthDec;
		// Dies only below zero; health of exactly 0 survives.
		if( m_health < 0.0f )
		{
			Kill();
		}
	}
}
