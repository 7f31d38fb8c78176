/*
 * Scene-wide singleton that owns the RegionData tree. AddRegion builds the tree and ignores ids
 * that are already present. The lookups pass through to the root and return null while no region
 * has been added.
 */
using System.Collections;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class WorldLocationData : MonoBehaviour
{
	private RegionData m_rootRegion = null;
	
	private static WorldLocationData g_instance = null;
	
	private void Awake()
	{
		// The last Awake wins; Instance() is null before any Awake has run.
		g_instance = this;
	}
	
	/// <summary>
	/// The first region added becomes the root, whatever parentId is. Later regions go under the
	/// node with parentId and are dropped if no such node exists.
	/// </summary>
	public void AddRegion(int id, string name, float lat = 50.0f, float lon = 0.0f, int parentId = -1)
	{
		RegionData region = GetRegion(id);
		if(region == null)
		{
			if(m_rootRegion == null)
			{
				m_rootRegion = new RegionData();
				m_rootRegion.m_id = id;
				m_rootRegion.m_name = name;
				m_rootRegion.m_lat = lat;
				m_rootRegion.m_long = lon;
			}
			else
			{
				m_rootRegion.AddRegion(id, name, lat, lon, parentId);
			}
		}
	}
	
	public RegionData GetRegion(int id)
	{
		if(m_rootRegion == null)
		{
			return null;
		}
		return m_rootRegion.FindRegion(id);
	}
	
	public RegionData GetRootRegion()
	{
		return m_rootRegion;
	}
	
	public RegionData GetParentRegion(int id)
	{
		//no parent for root guy
		if(m_rootRegion == null || m_rootRegion.m_id == id)
		{
			return null;
		}
		return m_rootRegion.GetParentRegion(id);
	}
	
	public static WorldLocationData Instance()
	{
		return g_instance;
	}
}
