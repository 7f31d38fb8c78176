/*
 * A plain tree of regions, each with an id, a name, a latitude and a longitude. Every operation
 * walks recursively from the node it is called on. WorldLocationData keeps the root and calls into
 * it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

public class RegionData
{
	public int m_id = -1;
	public string m_name = string.Empty;
	public float m_long = 0.0f;
	public float m_lat = 0.0f;
	private List<RegionData> m_children = new List<RegionData>();
	
	/// <summary>
	/// Adds a new node under each node whose id equals parentId, recursing into all children. If no
	/// node matches, nothing is added and no error is raised.
	/// </summary>
	public void AddRegion(int id, string name, float lat, float lon, int parentId = -1)
	{
		if(parentId == m_id)
		{
			RegionData child = new RegionData();
			child.m_id = id;
			child.m_name = name;
			child.m_lat = lat;
			child.m_long = lon;
			m_children.Add(child);
		}
		else
		{
			foreach(RegionData child in m_children)
			{
				child.AddRegion(id, name, lat, lon, parentId);
			}
		}
	}
	
	/// <summary>
	/// Depth-first search that checks a node before its children and returns the first node with
	/// the id, or null if there is none.
	/// </summary>
	public RegionData FindRegion(int id)
	{
		if(id == m_id)
		{
			return this;
		}
		
		foreach(RegionData child in m_children)
		{
			RegionData region = child.FindRegion(id);
			if(region != null)
			{
				return region;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Checks this node's direct children before going deeper, so the nearest match wins. Returns
	/// null for this node's own id or for an unknown id.
	/// </summary>
	public RegionData GetParentRegion(int id)
	{
		foreach(RegionData child in m_children)
		{
			if(child.m_id == id)
			{
				return this;
			}
		}
		foreach(RegionData child in m_children)
		{
			RegionData parent = child.GetParentRegion(id);
			if(parent != null)
			{
				return parent;
			}
		}
		return null;
	}
	
	public int GetChildCount()
	{
		return m_children.Count;
	}
	
	public RegionData GetChild(int index)
	{
		// There is no range check: an index outside 0 to GetChildCount()-1 throws from the List
		// indexer.
		return m_children[index];
	}
}
