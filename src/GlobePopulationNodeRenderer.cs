/*
 * Keeps one pooled map object per active population node, keyed by node ID. OnProfileUpdated
 * returns every object to the pool and rebuilds from the controller's active nodes. A created node
 * reuses the entry for a known ID and only re-initializes it. A node that hits a location or is
 * killed gives its object back to the pool and drops the key.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobePopulationNodeRenderer : MonoBehaviour
{
	/// <summary>
	/// Used both as the pool size and the dictionary's starting capacity.
	/// </summary>
	const int					c_poolSize = 32;
	
	Dictionary<int, PopulationNodeMapObject> 	m_nodes = new Dictionary<int, PopulationNodeMapObject>(c_poolSize);	
	
	GameObjectPool			m_pool;
	
	void Awake()
	{		
		GameObject prefab = Resources.Load("Frontend15/MapObjects/PopulationNodeMapObject", typeof(GameObject)) as GameObject;
		m_pool = new GameObjectPool(prefab, transform, c_poolSize, true);
	}
	

	void Start ()
	{
		SigslotController.RegisterSlot(this, "OnPopulationNodeCreated");
		SigslotController.RegisterSlot(this, "OnPopulationNodeHitLocation");
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
		
		OnProfileUpdated();
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnPopulationNodeCreated");
		SigslotController.UnRegisterSlot(this, "OnPopulationNodeHitLocation");
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
	}
	
	private void OnProfileUpdated()
	{
		m_pool.ReturnAllToPool();
		m_nodes.Clear();
		
		PopulationNodeDataController nodeController = PopulationNodeDataController.Instance();
		List<PopulationNodeData> activeNodes = nodeController.GetActiveNodes();
		foreach(PopulationNodeData data in activeNodes)
		{			
			OnPopulationNodeCreated(data);
		}
	}
	
	
	void OnPopulationNodeCreated (PopulationNodeData data)
	{
		PopulationNodeMapObject uiMapObject;
		// A second creation for the same ID reuses the existing object instead of taking another
		// from the pool.
		if (m_nodes.TryGetValue(data.GetID(), out uiMapObject) == false)
		{
			GameObject go = m_pool.Instantiate();
			// Reparented under this renderer.
			go.transform.parent = transform;
			uiMapObject = go.GetComponent<PopulationNodeMapObject>();
			m_nodes[data.GetID()] = uiMapObject;
		}
		
		uiMapObject.Init(data);
	}
	
	void OnPopulationNodeKilled(PopulationNodeData data)
	{
		// The indexer throws KeyNotFoundException for an ID with no entry, unlike the TryGetValue
		// path below.
		PopulationNodeMapObject uiMapObject = m_nodes[data.GetID()];
		
		m_pool.ReturnToPool(uiMapObject.gameObject);
		m_nodes.Remove(data.GetID());
	}
	
	void OnPopulationNodeHitLocation (PopulationNodeData data)
	{
		PopulationNodeMapObject uiMapObject = null;
		if (m_nodes.TryGetValue(data.GetID(), out uiMapObject) == true)
		{
			m_pool.ReturnToPool(uiMapObject.gameObject);
			m_nodes.Remove(data.GetID());
		}
		else
		{
			// An unknown ID is logged and nothing else changes.
			Debug.LogError("No renderer for population node " + data.GetID());
		}
	}	
}
