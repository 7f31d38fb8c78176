using System;

/// <summary>
/// A cell on the world grid (one cell is 2 world units). A class with value equality, because the
/// room data mutates its cells in place through foreach.
/// </summary>
[Serializable]
public class Coords
{
	public enum Direction
	{
		NORTH,	// +z
		EAST,	// +x
		SOUTH,	// -z
		WEST,	// -x
	}

	public int m_x;
	public int m_z;

	public Coords(int x, int z)
	{
		m_x = x;
		m_z = z;
	}

	public Coords(Coords other)
	{
		m_x = other.m_x;
		m_z = other.m_z;
	}

	public void Move(Direction dir, int numCells = 1)
	{
		if (dir == Direction.NORTH)
		{
			m_z += numCells;
		}
		else if (dir == Direction.SOUTH)
		{
			m_z -= numCells;
		}
		else if (dir == Direction.EAST)
		{
			m_x += numCells;
		}
		else
		{
			m_x -= numCells;
		}
	}

	public override bool Equals(object obj)
	{
		Coords other = obj as Coords;
		return other != null && other.m_x == m_x && other.m_z == m_z;
	}

	public override int GetHashCode()
	{
		return m_x * 65536 + m_z;
	}
}
