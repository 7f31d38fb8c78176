using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The built level: the room blocks placed by LevelCreator (children of this object), the joins
/// between them and the blocks and objects with a role in the mission. Once the level is built,
/// CreateSimplePath makes the cell map that answers which room a position is in.
/// </summary>
public class WorldGrid : MonoBehaviour
{
	/// <summary>
	/// GetRoomIndex's answer for a position outside every room.
	/// </summary>
	public const int c_noRoom = 254;

	public List<WorldGridBlock> m_blocks = new List<WorldGridBlock>();
	public List<BlockJoin> m_blockJoins = new List<BlockJoin>();
	public List<WorldGridBlock> m_playerSpawnBlocks = new List<WorldGridBlock>();
	/// <summary>
	/// One entry per civilian placed: the block it hides in.
	/// </summary>
	public List<WorldGridBlock> m_civilianHideouts = new List<WorldGridBlock>();
	public List<WorldGridBlock> m_escortEndBlocks = new List<WorldGridBlock>();
	/// <summary>
	/// Dead-end blocks holding EnemySpawners; the compass and map show no door into them.
	/// </summary>
	public List<WorldGridBlock> m_enemySpawnBlocks = new List<WorldGridBlock>();
	public List<RepairableObject> m_objectsToRepair = new List<RepairableObject>();

	bool m_isReady;
	bool m_isSimplePathComplete;

	// Cell map over the blocks' extent: the room index per cell (-1 for none) and the solid cells.
	int m_minX;
	int m_minZ;
	int m_sizeX;
	int m_sizeZ;
	int[] m_roomOfCell;
	bool[] m_isCollision;

	static WorldGrid g_instance = null;
	public static WorldGrid Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public bool IsReady()
	{
		return m_isReady;
	}

	public void SetReady()
	{
		m_isReady = true;
	}

	/// <summary>
	/// Maps every used cell of every block to the block's index in m_blocks, and marks the blocks'
	/// collision cells.
	/// </summary>
	public void CreateSimplePath()
	{
		m_minX = int.MaxValue;
		m_minZ = int.MaxValue;
		int maxX = int.MinValue;
		int maxZ = int.MinValue;
		foreach (WorldGridBlock block in m_blocks)
		{
			Coords origin = block.GetWorldCoords();
			foreach (Coords cell in block.m_spec.m_gridSpaceBlocks)
			{
				m_minX = Mathf.Min(m_minX, origin.m_x + cell.m_x);
				m_minZ = Mathf.Min(m_minZ, origin.m_z + cell.m_z);
				maxX = Mathf.Max(maxX, origin.m_x + cell.m_x);
				maxZ = Mathf.Max(maxZ, origin.m_z + cell.m_z);
			}
		}
		m_sizeX = Mathf.Max(0, maxX - m_minX + 1);
		m_sizeZ = Mathf.Max(0, maxZ - m_minZ + 1);
		m_roomOfCell = new int[m_sizeX * m_sizeZ];
		m_isCollision = new bool[m_sizeX * m_sizeZ];
		for (int i = 0; i < m_roomOfCell.Length; ++i)
		{
			m_roomOfCell[i] = -1;
		}

		for (int b = 0; b < m_blocks.Count; ++b)
		{
			Coords origin = m_blocks[b].GetWorldCoords();
			foreach (Coords cell in m_blocks[b].m_spec.m_gridSpaceBlocks)
			{
				m_roomOfCell[CellIndex(origin.m_x + cell.m_x, origin.m_z + cell.m_z)] = b;
			}
			foreach (Coords cell in m_blocks[b].m_spec.m_collision)
			{
				int index = CellIndex(origin.m_x + cell.m_x, origin.m_z + cell.m_z);
				if (index >= 0)
				{
					m_isCollision[index] = true;
				}
			}
		}
		m_isSimplePathComplete = true;
	}

	public bool IsSimplePathComplete()
	{
		return m_isSimplePathComplete;
	}

	int CellIndex(int x, int z)
	{
		x -= m_minX;
		z -= m_minZ;
		if (x < 0 || z < 0 || x >= m_sizeX || z >= m_sizeZ)
		{
			return -1;
		}
		return x * m_sizeZ + z;
	}

	int CellIndex(Vector3 position)
	{
		if (!m_isSimplePathComplete)
		{
			return -1;
		}
		return CellIndex(Mathf.FloorToInt(position.x / 2.0f), Mathf.FloorToInt(position.z / 2.0f));
	}

	/// <summary>
	/// The index in m_blocks of the room holding position, or c_noRoom.
	/// </summary>
	public int GetRoomIndex(Vector3 position)
	{
		int index = CellIndex(position);
		if (index < 0 || m_roomOfCell[index] < 0)
		{
			return c_noRoom;
		}
		return m_roomOfCell[index];
	}

	/// <summary>
	/// True on a room's floor: a used cell that is not solid.
	/// </summary>
	public bool IsPositionInARoom(Vector3 position)
	{
		int index = CellIndex(position);
		return index >= 0 && m_roomOfCell[index] >= 0 && !m_isCollision[index];
	}

	public int GetNumBlocks()
	{
		return m_blocks.Count;
	}

	public int GetBlockIndex(WorldGridBlock block)
	{
		return m_blocks.IndexOf(block);
	}

	public bool IsEnemySpawnBlock(WorldGridBlock block)
	{
		return m_enemySpawnBlocks.Contains(block);
	}
}
