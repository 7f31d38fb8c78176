/*
 * Moves chunks of population along curved paths between globe locations. PopulationNodeData
 * interpolates a node from its start through a raised midpoint to its target, and on arrival adds
 * its population to the target location. PopulationNodeDataController owns the active nodes,
 * advances them each time lapse and recycles arrived nodes through a pool, handing out sequential
 * IDs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PopulationNodeData
{
	public PopulationNodeData()
	{
		m_id = -1;
	}

	public static object Write(object obj)
	{
		HashTableWriter writer = new HashTableWriter();
		((PopulationNodeData)obj).Serialise(writer);
		return(writer.GetHashtable());
	}

	public static PopulationNodeData Read(object obj)
	{
		HashTableReader reader = new HashTableReader(obj as Hashtable);
		// Loaded nodes come from the controller's pool, so each is already on the active list with
		// a fresh ID before its fields are filled.
		PopulationNodeData locationData = PopulationNodeDataController.Instance().CreateNode();
		locationData.Serialise(reader);
		return(locationData);
	}

	public void Serialise(HashTableSerialiser profile)
	{
		profile.Serialise("m_speed", ref m_speed);
		profile.Serialise("m_linkID", ref m_linkID);
		profile.Serialise("m_startLocationID", ref m_startLocationID);
		profile.Serialise("m_targetLocationID", ref m_targetLocationID);

		profile.Serialise("m_t", ref m_t);

		profile.Serialise("m_population", ref m_population);
		profile.Serialise("m_startPosition", ref m_startPosition);
		profile.Serialise("m_targetPosition", ref m_targetPosition);

		// The midpoint is not saved, so it is rebuilt from the loaded endpoints; the current
		// position is recomputed on the next ApplyTimeLapse.
		if (profile.IsReading())
		{
			SetMidPoint();
		}
	}

	public void Init(int linkID, float speed, float population, int startLocationID, Vector3 startPosition, int targetLocationID, Vector3 targetPosition)
	{
		m_linkID = linkID;
		m_startLocationID = startLocationID;
		m_targetLocationID = targetLocationID;

		m_t = 0.0f;
		m_population = population;
		
		m_speed = speed;

		// Both endpoints are pushed 10 units further from the origin along their own direction.
		m_startPosition = startPosition+(startPosition.normalized*10.0f);
		m_targetPosition = targetPosition + (targetPosition.normalized*10.0f);
		m_currentPosition = m_startPosition;

		SetMidPoint();

		SigslotController.SendSignal("OnPopulationNodeCreated", this);
	}

	public void SetID(int id)
	{
		m_id = id;
	}

	public int	GetID()
	{
		return(m_id);
	}

	private void SetMidPoint()
	{
		m_midPosition = Vector3.Lerp(m_startPosition, m_targetPosition, 0.5f);
		// The midpoint is projected to radius 2170 from the origin, so the path bows outward
		// instead of running straight between the endpoints.
		m_midPosition = m_midPosition.normalized*2170.0f;
	}

	public float	GetT()
	{
		return(m_t);
	}

	public float	GetPopulation()
	{
		return(m_population);
	}

	public Vector3 GetCurrentPosition()
	{
		return(m_currentPosition);
	}

	public int		GetStartLocationID()
	{
		return(m_startLocationID);
	}

	public int		GetTargetLocationID()
	{
		return(m_targetLocationID);
	}

	public bool		ApplyTimeLapse(float dt)
	{
		// t advances by dt times speed, lerping toward the midpoint in the first half and on to
		// the target in the second; with speed 0.5, a dt total of 1 reaches the midpoint and 2
		// reaches the target.
		m_t += dt * m_speed;

		if(m_t < 0.5f)
		{
			m_currentPosition = Vector3.Lerp(m_startPosition, m_midPosition, m_t*2.0f);
		}
		else
		{
			m_currentPosition = Vector3.Lerp(m_midPosition, m_targetPosition, (m_t-0.5f)*2.0f);
		}
		
		// On arrival t is clamped, the population is delivered to the target, and true tells the
		// controller to move the node into the pool.
		if(m_t >= 1.0f)
		{
			m_t = 1.0f;
			GlobeLocationData targetLocation = GlobeDataController.Instance().GetLocationData(m_targetLocationID);

			
			targetLocation.AddPopulation(m_population);

			SigslotController.SendSignal("OnPopulationNodeHitLocation", this);

			return(true);
		}

		return(false);
	}

	float               m_t = 0.0f;
	float				m_speed = 5.0f;

	int					m_id = -1;
	int					m_linkID = -1;
	int					m_startLocationID = -1;
	int					m_targetLocationID = -1;

	float				m_population = 1.0f;
	
	Vector3				m_startPosition = Vector3.one;
	Vector3				m_targetPosition = Vector3.one;
	Vector3				m_midPosition = Vector3.one;
	Vector3				m_currentPosition = Vector3.one;
}


public class PopulationNodeDataController : MonoBehaviour
{

	static private PopulationNodeDataController g_instance = null;
	static public PopulationNodeDataController Instance()
	{
		return(g_instance);
	}
	void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Active nodes are returned to the pool rather than discarded, and IDs restart at 0.
	/// </summary>
	public void Reset()
	{
		m_disabledNodes.AddRange(m_activeNodes);
		m_activeNodes.Clear();

		m_nextNodeID			= 0;
	}

	void OnSerialise(HashTableSerialiser profile)
	{
		if (profile.IsReading())
		{
			// IDs restart before loading because each node read calls CreateNode, which assigns
			// IDs from this counter.
			m_nextNodeID = 0;
		}
		m_activeNodes	= profile.SerialiseList<PopulationNodeData>("activeNodes", m_activeNodes, PopulationNodeData.Read, PopulationNodeData.Write);
	}

	public List<PopulationNodeData> GetActiveNodes()
	{
		return(m_activeNodes);
	}

	public bool		CreateNode(int linkID, float speed, float population, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords)
	{
		PopulationNodeData node = CreateNode();
		node.Init(linkID, speed, population, startLocationID, startCoords, targetLocationID, targetCoords);
		return(true);
	}

	public PopulationNodeData CreateNode()
	{
		PopulationNodeData node = null;
		if (m_disabledNodes.Count > 0)
		{
			// The pool is reused from the front, so the earliest-disabled node is handed out
			// first.
			node = m_disabledNodes[0];
			m_disabledNodes.RemoveAt(0);
		}
		else
		{
			node = new PopulationNodeData();
		}
		node.SetID(m_nextNodeID);
		m_nextNodeID ++;
		m_activeNodes.Add(node);

		return(node);
	}

	public void OnApplyTimeLapse(float dt)
	{
		//update ze nodes
		for (int i=m_activeNodes.Count-1; i >= 0; --i)
		{
			// The loop runs backward so that removing an arrived node does not skip the next one.
			if(m_activeNodes[i].ApplyTimeLapse(dt))
			{
				m_disabledNodes.Add(m_activeNodes[i]);
				m_activeNodes.RemoveAt(i);
			}
		}
	}

	public float GetTravellingPopulation()
	{
		float travelling = 0.0f;

		foreach(PopulationNodeData node in m_activeNodes)
		{
			travelling += node.GetPopulation();
		}

		return(travelling);
	}

	private int                 m_nextNodeID;
	private List<PopulationNodeData> 	    m_activeNodes   = new List<PopulationNodeData>(64);
	private List<PopulationNodeData>          m_disabledNodes = new List<PopulationNodeData>(64);
}
