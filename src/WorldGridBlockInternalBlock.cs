/*
 * Marks one cell of a block layout in the editor with a set of type tags (exit, collision,
 * civilian spawn point) and draws gizmos for them. Toggling the EXIT tag on adds a
 * WorldGridExitSpec component for that exit's settings, and toggling it off removes that
 * component, while SetType only adds the tag. Cell coordinates are read back from the local
 * position at 2 units per cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGridBlockInternalBlock : MonoBehaviour
{

	public enum BlockType
	{
		NONE								= 0,
		EXIT								= 1,
		COLLISION							= 2,
		CIVILIAN_SPAWN_POINT				= 3,
	}

	/// <summary>
	/// Used as a set: SetType and ToggleBlockType never add a duplicate, and an empty list means a
	/// plain cell.
	/// </summary>
	public List<BlockType> m_types = new List<BlockType>(4);

	public void SetType(BlockType type)
	{
		if(!m_types.Contains(type))
		{
			m_types.Add(type);
		}
	}

	public void SetBlockType(BlockType type, bool toggle)
	{
		// Toggles only when the current state differs from toggle, so repeated calls leave the tag
		// and the exit component unchanged.
		if (m_types.Contains(type) != toggle)
		{
			ToggleBlockType(type);
		}
	}

	public void ToggleBlockType(BlockType type)
	{
		if(!m_types.Contains(type))
		{
			m_types.Add(type);

			if(type == BlockType.EXIT)
			{
				gameObject.AddComponent<WorldGridExitSpec>();
			}
		}
		else
		{
			m_types.Remove(type);
			
			if(type == BlockType.EXIT)
			{
				WorldGridExitSpec exitSpec = gameObject.GetComponent<WorldGridExitSpec>();
				if(exitSpec != null)
				{
					// DestroyImmediate removes the component at once rather than at the end of the
					// frame.
					DestroyImmediate(exitSpec);
				}
			}
		}
	}

	public bool IsExit()
	{
		return m_types.Contains(BlockType.EXIT);
	}

	public bool IsCollision()
	{
		return m_types.Contains(BlockType.COLLISION);
	}

	public bool IsCivilianSpawnPoint()
	{
		return m_types.Contains(BlockType.CIVILIAN_SPAWN_POINT);
	}

    public Coords GetCoords()
    {
		// Truncating division of the cell-centre position: a cell at local x 5 (centre of cell 2)
		// gives 2.
		Coords temp = new Coords((int)(transform.localPosition.x / 2.0f), (int)(transform.localPosition.z/2.0f) );

        return temp;
    }

		
	void OnDrawGizmos()
	{
		Vector3 size =  new Vector3(2,0,2);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(transform.position, size);
		
		if (m_types.Contains(BlockType.EXIT))
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position, 1);

			WorldGridExitSpec exitSpec = gameObject.GetComponent<WorldGridExitSpec>();
			if(exitSpec != null)
			{
				// Wider exits get an outline over their whole span; finding the direction needs
				// the parent's WorldGridBlockSpec, so this cell must be a child of one.
				if(exitSpec.m_width != 1)
				{
					WorldGridBlockSpec spec = transform.parent.GetComponent<WorldGridBlockSpec>();

					Coords.Direction dir = spec.GetExitDirection(GetCoords());

					Vector3 off = Vector3.right;
					Vector3 off2 = Vector3.forward;
					
					if(dir == Coords.Direction.EAST || dir == Coords.Direction.WEST)
					{
						off = Vector3.forward;
						off2 = Vector3.right;
					}
					
					Vector3 endPoint  = transform.position + off * (2.0f * (exitSpec.m_width - 1));
					Vector3 centerPoint = (transform.position + endPoint) * 0.5f;

					// North and south exits span along +x, others along +z; width 3 puts the end
					// cell 4 units away and gives a 6 by 2 box, padded to 6.4 by 2.4.
					Vector3 size2 =  off2 * 2.0f + off *((float)(exitSpec.m_width)*2.0f);
					size2.x += 0.4f;
					size2.z += 0.4f;
					Gizmos.DrawWireCube(centerPoint, size2);
				}
			}
		}

		if (m_types.Contains(BlockType.CIVILIAN_SPAWN_POINT))
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, 0.5f);
		}

		if (m_types.Contains(BlockType.COLLISION))
		{
			Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);
			Gizmos.DrawCube(transform.position, size*0.95f);
		}
		
		// Cells with no tags get a faint fill so empty space still shows.
		if(m_types.Count == 0)
		{
			Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.1f);
			Gizmos.DrawCube(transform.position, size*0.8f);
		}
	}

}
