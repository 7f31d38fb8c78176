using UnityEngine;

/// <summary>
/// A doorway where an exit of block A meets an exit of block B. The level builder makes A the block
/// that was placed first, so a walk along the joins runs away from the start.
/// </summary>
public class BlockJoin
{
	public WorldGridBlock m_blockA;
	public int m_exitIndexA;
	public WorldGridBlock m_blockB;
	public int m_exitIndexB;

	public BlockJoin(WorldGridBlock blockA, int exitIndexA, WorldGridBlock blockB, int exitIndexB)
	{
		m_blockA = blockA;
		m_exitIndexA = exitIndexA;
		m_blockB = blockB;
		m_exitIndexB = exitIndexB;
	}

	public bool IsConntectedTo(WorldGridBlock block)
	{
		return m_blockA == block || m_blockB == block;
	}

	/// <summary>
	/// The middle of the doorway, on the edge the two blocks share.
	/// </summary>
	public Vector3 GetCentrePosition()
	{
		return m_blockA.GetWorldSpaceExitPosition(m_exitIndexA);
	}
}
