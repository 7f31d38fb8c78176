/*
 * Indexes every RegionDataFake under this object by a hashed name id and answers lookups by names,
 * by id or by nearest position. Its static methods save and reload the region hierarchy as CSV
 * through the RegionDataFake on this object. ExecuteInEditMode makes Awake run in the editor too,
 * and Awake sets the instance the static methods need. Reading first removes all children of this
 * object and then rebuilds them from the rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class WorldLocationDataFake : MonoBehaviour
{
	/// <summary>
	/// Keyed by the ids built in Awake; 256 is only the starting capacity.
	/// </summary>
	private Dictionary<int, RegionDataFake> m_regions = new Dictionary<int, RegionDataFake>(256);
	
	private static WorldLocationDataFake g_instance = null;
	
	public static WorldLocationDataFake Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
		
		RegionDataFake[] allRegions = this.gameObject.GetComponentsInChildren<RegionDataFake>();
		foreach(RegionDataFake region in allRegions)
		{
			int id = 0;
			// A region whose parent also has the component gets the hash of "parent.name", for
			// example "Europe.France"; any other region gets the hash of its own name.
			if(region.transform.parent != null && region.transform.parent.GetComponent<RegionDataFake>() != null)
			{
				id = (region.transform.parent.name + "." + region.name).GetHashCode();
			}
			else
			{
				id = region.name.GetHashCode();
			}
			
			region.SetID(id);
			// Dictionary.Add throws if two regions produce the same id, such as two regions with
			// the same name under parents with the same name.
			m_regions.Add(id, region);
		}
	}
	
	public RegionDataFake GetRegion(string parentName, string regionName)
	{
		int id;
		// Builds the key exactly as Awake does, so an empty parentName means a top-level region.
		if(parentName.Length > 0)
		{
			id = (parentName + "." + regionName).GetHashCode();
		}
		else
		{
			id = regionName.GetHashCode();
		}
		// Unlike the id overload, this indexer throws KeyNotFoundException when no region has this
		// id.
		RegionDataFake result = m_regions[id];
		return result;
	}
	
	public RegionDataFake GetRegion(int id)
	{
		RegionDataFake result = null;
		// Leaves null when the id is unknown.
		m_regions.TryGetValue(id, out result);
		return result;
	}
	
	/// <summary>
	/// A linear scan for the region whose (lat, long) point is closest by squared distance, which
	/// orders the same as true distance. Ties keep the first region found, and an empty map returns
	/// null.
	/// </summary>
	public RegionDataFake GetRegion(float longitude, float latitude)
	{
		Vector2 point = new Vector2(latitude, longitude);
		RegionDataFake result = null;
		float smallestRatio = float.MaxValue;
		foreach(RegionDataFake testRegion in m_regions.Values)
		{
			Vector2 testPoint = new Vector2(testRegion.m_lat, testRegion.m_long);
			float thisRatio = (testPoint - point).SqrMagnitude(); //getting the ratio off of squared values to save some CPU cycles
			if(thisRatio < smallestRatio)
			{
				smallestRatio = thisRatio;
				result = testRegion;
			}
		}
		return result;
	}
	
	private static Transform GetTransform()
	{
		return g_instance.transform;
	}
	
	public static void WriteRegions(CSVLogger logger)
	{
		// Writes the header row, then one row per region depth-first from the RegionDataFake on
		// this object; without that component nothing is written.
		RegionDataFake regions = GetTransform() != null ? GetTransform().GetComponent<RegionDataFake>() : null;
		if(regions != null)
		{
			logger.WriteLine("REGION,PARENT,LATITUDE,LONGITUDE,MIN LAT,MAX LAT,MIN LONG,MAX LONG");
			regions.WriteRegionData(logger);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot write region file");
		}
	}
	
	public static void ReadRegions(StreamReader reader)
	{
		Transform currentTransform = GetTransform();
		if(currentTransform != null)
		{
			// The header is skipped, and the first data row is expected to be this object's own
			// region.
			reader.ReadLine(); //skip header
			RegionDataFake regions = currentTransform.GetComponent<RegionDataFake>();
			if(regions == null)
			{
				regions = currentTransform.gameObject.AddComponent<RegionDataFake>();
			}
			else
			{
				// Existing children are destroyed from the last index down, because
				// DestroyImmediate removes each one at once and would shift the later indices.
				for(int i = currentTransform.childCount - 1; i >= 0; --i)
				{
					GameObject.DestroyImmediate(currentTransform.GetChild(i).gameObject);
				}
			}
			// Rebuilds the hierarchy from the rows, starting at this object's own component.
			regions.ReadRegionData(reader);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot read region file");
		}
	}
}
