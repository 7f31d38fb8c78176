/*
 * Holds the authoring data for one block layout: occupied cells, collision cells, civilian spawn
 * cells and exits, all in cell coordinates local to the block. CreateNewBlock and
 * CreateGridSpaceBlocks turn this data into child WorldGridBlockInternalBlock objects under a
 * given parent for editing, and the second also carries over exit and collision tags. Exit
 * direction is not stored but inferred from which neighbouring cells are occupied, so any change
 * to m_gridSpaceBlocks can change it. Lookups are linear scans using Coords.Equals.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGridBlockSpec : MonoBehaviour
{
	public bool m_canBeUsedAsCivilianHideout = false;
    public int m_maxNumEnemies;
    public bool m_isSmallRoom;

	public int m_columns = 20;
	public int m_rows = 20;

	public List<Coords> m_gridSpaceBlocks = new List<Coords>(4*16);
	public List<Coords> m_collision = new List<Coords>(2*16);
	public List<Coords> m_civilianSpawnPoints = new List<Coords>(16);
	public List<ExitCoords> m_exitCoords = new List<ExitCoords>(16);

    public int m_maxNumZomPodsInRoom = 5;

	public void Clear()
	{
		m_exitCoords.Clear();
		m_gridSpaceBlocks.Clear();
		m_collision.Clear();
		m_civilianSpawnPoints.Clear();
	}

	public void CreateNewBlock(Transform tempParent)
	{
		// Moves the parent onto the spec so the children's local positions line up with the spec's
		// cell grid.
		tempParent.position = transform.position;
		
		for(int row = 0; row < m_rows; ++row)
		{
			for(int col = 0; col < m_columns; ++col)
			{
				// Covers the full m_columns by m_rows rectangle with cell centres 2 units apart,
				// e.g. col 1, row 0 at (3, 0, 1).
				Vector3 blockPos = new Vector3((col + 0.5f)*2.0f, 0.0f, (row + 0.5f)*2.0f);
				
				GameObject block = new GameObject("Block"+col+"_"+row);
				block.transform.parent = tempParent;
				block.transform.localPosition = blockPos;
				block.AddComponent<WorldGridBlockInternalBlock>();
			}
		}
	}

	public void CreateGridSpaceBlocks(Transform tempParent)
	{
		tempParent.position = transform.position;
		
		// Create "space" blocks, fully solid 
		foreach(Coords blockCoord in m_gridSpaceBlocks)
		{
			Vector3 blockPos = new Vector3((blockCoord.m_x + 0.5f)*2.0f, 0.0f, (blockCoord.m_z+ 0.5f)*2.0f);
			
			GameObject block = new GameObject("Block"+blockCoord.m_x+"_"+blockCoord.m_z);
			block.transform.parent = tempParent;
			block.transform.localPosition = blockPos;
			WorldGridBlockInternalBlock internalBlock = block.AddComponent<WorldGridBlockInternalBlock>();

			// Check if it's an Exit

			foreach(ExitCoords exit in m_exitCoords)
			{
				// A matching exit cell gets the EXIT tag and a WorldGridExitSpec filled from its
				// data; exits and collisions outside m_gridSpaceBlocks get no child, and spawn
				// points are not tagged here.
				if(blockCoord.Equals(exit.m_Coords))
				{
					internalBlock.SetType(WorldGridBlockInternalBlock.BlockType.EXIT);
					WorldGridExitSpec spec = block.AddComponent<WorldGridExitSpec>();
					spec.CreateFromExitCood( exit);
				}
			}

			// Check if It's collision

			foreach(Coords collision in m_collision)
			{
				if(blockCoord.Equals(collision))
				{
					internalBlock.SetType(WorldGridBlockInternalBlock.BlockType.COLLISION);
				}
			}
		}
	}



	public bool IsBlockUsed(Coords coord)
	{
		foreach(Coords blockCoord in m_gridSpaceBlocks)
		{
			if(blockCoord.Equals(coord))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsExit(Coords coord)
	{
		foreach(ExitCoords blockCoord in m_exitCoords)
		{
			if(blockCoord.m_Coords.Equals(coord))
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsCollision(Coords coord)
	{
		foreach(Coords blockCoord in m_collision)
		{
			if(blockCoord.Equals(coord))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsCivilianSpawnPoint(Coords coord)
	{
		foreach(Coords blockCoord in m_civilianSpawnPoints)
		{
			if(blockCoord.Equals(coord))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBlockEmpty(int i)
	{
		// i indexes m_gridSpaceBlocks; a cell is empty when it is not a collision, exit or spawn
		// cell.
		return !IsCollision(m_gridSpaceBlocks[i]) && !IsExit(m_gridSpaceBlocks[i]) && !IsCivilianSpawnPoint(m_gridSpaceBlocks[i]);
	}

	public bool IsCivilianSpawnPoint(int i)
	{
		return IsCivilianSpawnPoint(m_gridSpaceBlocks[i]);
	}

	public Coords.Direction GetExitDirection(Coords coords)
	{
		for(int i = 0; i < m_exitCoords.Count; ++i)
		{
			if(m_exitCoords[i].m_Coords.Equals(coords))
			{
				return GetExitDirection(i);
			}
		}

		// Logs and falls back to NORTH when no exit has these coordinates.
		Debug.LogError("Couldn't find exit "+gameObject.name+" "+coords.m_x+" "+coords.m_z);
		return Coords.Direction.NORTH;
	}

	/// <summary>
	/// The exit faces its unoccupied side: with cells to north and south it is WEST, else EAST;
	/// with cells east and west it is NORTH, else SOUTH; the north-south pair is tested first.
	/// </summary>
	public Coords.Direction GetExitDirection(int i)
	{
		Coords exitCoords = m_exitCoords[i].m_Coords;

        Coords check = new Coords(exitCoords);
        check.Move(Coords.Direction.NORTH);
        bool hasN = IsBlockUsed(check);

        check = new Coords(exitCoords);
        check.Move(Coords.Direction.SOUTH);
        bool hasS = IsBlockUsed(check);

        check = new Coords(exitCoords);
        check.Move(Coords.Direction.EAST);
        bool hasE = IsBlockUsed(check);

        check = new Coords(exitCoords);
        check.Move(Coords.Direction.WEST);
        bool hasW = IsBlockUsed(check);
		
		// If a block is to the south and not the north and it's an exit then it's NORTH! and vice versa
		if(hasN && hasS)
		{
			if(hasW == false)
			{
				return Coords.Direction.WEST;
			}
			else if(hasE == false)
			{
				return Coords.Direction.EAST;
			}
		}
		// If a block is to the east and not the west and it's an exit then it's WEST! and vice versa
		if(hasE && hasW)
		{
			if(hasN == false)
			{
				return Coords.Direction.NORTH;
			}
			else if(hasS == false)
			{
				return Coords.Direction.SOUTH;
			}
		}

		// Reached when neither opposite pair is fully occupied, such as a corner cell, or when all
		// four neighbours are occupied; it logs and returns NORTH.
		Debug.LogError("Couldn't find exit direction EXIT = "+i+", SPEC = "+this.gameObject.name
		+"     N="+hasN+" E="+hasE+" S="+hasS+" W="+hasW
		+"       "+exitCoords.m_x+" "+exitCoords.m_z);
		return Coords.Direction.NORTH;
	}

	public Vector3 GetExitDirectionVector(int i)
	{
		Coords.Direction dir = GetExitDirection(i);

		if(dir == Coords.Direction.NORTH)
		{
			return Vector3.forward;
		}
		else if(dir == Coords.Direction.SOUTH)
		{
			return Vector3.back;
		}
		else if(dir == Coords.Direction.EAST)
		{
			return Vector3.right;
		}
		else
		{
			return Vector3.left;
		}
	}

	public Vector3 GetExitDirectionVector(Coords coords)
	{
		for(int i = 0; i < m_exitCoords.Count; ++i)
		{
			if(m_exitCoords[i].m_Coords.Equals(coords))
			{
				return GetExitDirectionVector(i);
			}
		}
		
		Debug.LogError("Couldn't find exit EXIT "+gameObject.name+" "+coords.m_x+" "+coords.m_z);
		// Vector3.up marks an unknown exit, since real exit directions are horizontal.
		return Vector3.up;
	}

	public int GetExitWidth(int i)
	{
		return m_exitCoords[i].m_gridWidth;
	}

	/// <summary>
	/// Last cell of a wide exit: north and south exits extend east and east and west exits extend
	/// north, by width - 1 cells, so width 1 gives the exit cell itself.
	/// </summary>
	public Coords GetExitExtentCoordinate(int i)
	{
		Coords exitCoords = m_exitCoords[i].m_Coords;
		Coords.Direction dir = GetExitDirection(i);
		
		if(dir == Coords.Direction.NORTH)
		{
			dir = Coords.Direction.EAST;
		}
		else if(dir == Coords.Direction.SOUTH)
		{
			dir = Coords.Direction.EAST;
		}
		else if(dir == Coords.Direction.EAST)
		{
			dir = Coords.Direction.NORTH;
		}
		else
		{
			dir = Coords.Direction.NORTH;
		}
		
		exitCoords.Move(dir, m_exitCoords[i].m_gridWidth - 1);
		return exitCoords;
	}
}
