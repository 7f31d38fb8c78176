/*
 * Holds one region's position and its latitude and longitude bounds on a GameObject, and saves or
 * restores a whole hierarchy of them as CSV rows. Writing walks the transforms depth-first and
 * outputs one row per region with its parent's name. Reading passes each row through the hierarchy
 * until it reaches the node named in its REGION column, creating missing children on the way. Rows
 * must therefore come in the depth-first order that writing produces.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using System.Globalization;
using Hashtable = System.Collections.Hashtable;

public class RegionDataFake : MonoBehaviour
{
	public float m_long = 0.0f;
	public float m_lat = 0.0f;
	
	public float m_minLatBounds = 0.0f;
	public float m_maxLatBounds = 0.0f;
	public float m_minLongBounds = 0.0f;
	public float m_maxLongBounds = 0.0f;
	
	/// <summary>
	/// Stays -1 until SetID is called from outside.
	/// </summary>
	private int m_id = -1;
	
	public void SetID(int id)
	{
		m_id = id;
	}
	
	public int GetID()
	{
		return m_id;
	}
	
	public void WriteRegionData(CSVLogger logger, Transform parent = null)
	{
		// Top-level regions get an empty PARENT column.
		string parentName = parent == null ? string.Empty : parent.name;
		// Numbers are written and read back with float.Parse using the invariant culture on
		// both sides.
		logger.WriteLine(this.transform.name + "," + parentName + "," + m_lat.ToString(CultureInfo.InvariantCulture) + "," + m_long.ToString(CultureInfo.InvariantCulture) + "," + m_minLatBounds.ToString(CultureInfo.InvariantCulture) + "," + m_maxLatBounds.ToString(CultureInfo.InvariantCulture) + "," + m_minLongBounds.ToString(CultureInfo.InvariantCulture) + "," + m_maxLongBounds.ToString(CultureInfo.InvariantCulture));
		// Only children that carry this component are written, and their subtrees are reached only
		// through them.
		for(int i = 0; i < transform.childCount; ++i)
		{
			RegionDataFake childData = this.transform.GetChild(i).GetComponent<RegionDataFake>();
			if(childData != null)
			{
				childData.WriteRegionData(logger, this.transform);
			}
		}
	}
	
	public void ReadRegionData(StreamReader reader, string currentLine = null)
	{
		// A line passed in is a row another node has already read and handed on; a fresh line is
		// read only when none is given.
		if(currentLine == null)
		{
			currentLine = reader.ReadLine();
		}
		if(currentLine == null)
		{
			// The end of the stream ends the whole read.
			return;
		}
		
		string[] lineTokens = currentLine.Split(',');
		// Case 1: the row is for this node, so its values are loaded and reading goes on from
		// here. For example, take the rows World, Europe (parent World), France (parent Europe)
		// and Asia (parent World). World loads row 1 and creates Europe for row 2. Europe creates
		// France for row 3. France hands row 4 up to World, which creates Asia.
		if(this.gameObject.name == lineTokens[(int)eCsvToken.REGION])
		{
			// float.Parse throws on a malformed number, and a row with too few columns throws on
			// the array index.
			m_lat = float.Parse(lineTokens[(int)eCsvToken.LATITUDE], CultureInfo.InvariantCulture);
			m_long = float.Parse(lineTokens[(int)eCsvToken.LONGITUDE], CultureInfo.InvariantCulture);
			m_minLatBounds = float.Parse(lineTokens[(int)eCsvToken.MIN_LAT], CultureInfo.InvariantCulture);
			m_maxLatBounds = float.Parse(lineTokens[(int)eCsvToken.MAX_LAT], CultureInfo.InvariantCulture);
			m_minLongBounds = float.Parse(lineTokens[(int)eCsvToken.MIN_LONG], CultureInfo.InvariantCulture);
			m_maxLongBounds = float.Parse(lineTokens[(int)eCsvToken.MAX_LONG], CultureInfo.InvariantCulture);
			this.ReadRegionData(reader);
		}
		else if(this.gameObject.name == lineTokens[(int)eCsvToken.PARENT])
		{
			// Case 2: this node is the row's parent. The child is found by name or created, given
			// the component if it lacks one, and handed the same row, where case 1 then loads it.
			Transform childTransform = this.transform.FindChild(lineTokens[(int)eCsvToken.REGION]);
			if(childTransform == null)
			{
				GameObject child = new GameObject(lineTokens[(int)eCsvToken.REGION]);
				childTransform = child.transform;
				childTransform.parent = this.transform;
			}
			RegionDataFake childRegion = childTransform.GetComponent<RegionDataFake>();
			if(childRegion == null)
			{
				childRegion = childTransform.gameObject.AddComponent<RegionDataFake>();
			}
			childRegion.ReadRegionData(reader, currentLine);
		}
		else
		{
			//probs might still be in the hierarchy, lets step up one level and try again
			Transform parentTransform = this.transform.parent;
			// Case 3: the row belongs elsewhere, so the ancestors are searched by name for its
			// parent. This node itself was already ruled out above.
			for(; parentTransform != null; parentTransform = parentTransform.parent)
			{
				if(parentTransform.name == lineTokens[(int)eCsvToken.PARENT])
				{
					break;
				}
			}
			// If no ancestor matches, or the match lacks the component, this row and the rest of
			// the stream stay unread.
			if(parentTransform != null)
			{
				RegionDataFake parentRegion = parentTransform.GetComponent<RegionDataFake>();
				if(parentRegion != null)
				{
					parentRegion.ReadRegionData(reader, currentLine);
				}
			}
		}
	}
	
	/// <summary>
	/// Column order of each row, which must match the write order above and the header written by
	/// WorldLocationDataFake.
	/// </summary>
	private enum eCsvToken
	{
		REGION,
		PARENT,
		LATITUDE,
		LONGITUDE,
		MIN_LAT,
		MAX_LAT,
		MIN_LONG,
		MAX_LONG,
	}
}
