/*
 * Tracks a placed grid block at runtime: which of its spec's exits are joined to neighbouring
 * blocks, whether the player has seen it, and where its cells, exits and civilian spawn points sit
 * in world space. Exit data comes from the attached WorldGridBlockSpec, whose exit list length
 * sets the size of the join array built in Awake, so the spec must be assigned before Awake runs.
 * Each BlockJoin is shared by two blocks and records both blocks and both exit indices, so the
 * lookup methods pick whichever side isn't this block. One grid cell is 2 world units, so
 * positions are divided or multiplied by 2, with an extra 0.5 to reach a cell centre.
 * RotateNinetyDegrees turns child transforms, the spec's children and the spec's coordinate lists
 * together so visuals and data stay aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGridBlock : MonoBehaviour
{
	/// <summary>
	/// Static and shared by every block; while true, visibility events only set m_isVisible and
	/// never mark a block as seen.
	/// </summary>
	static public bool g_ignoreVisibilityMessages = true;
	public WorldGridBlockSpec m_spec;
	/// <summary>
	/// One slot per spec exit, null while that exit has no neighbour; m_numJoinedExits matches the
	/// non-null slots only if SetExitJoin and RemoveExitJoin are each called once per change.
	/// </summary>
	private BlockJoin[] m_exitJoins;
    private int m_numJoinedExits;

	private bool m_hasBeenSeen;
	public int m_maxNumToAllowPerLevel = 100000;

    public enum RotationVariants
    {
        None,       //This block can't be rotated
        Plus180,    //If needed rotate 180 degrees towards a random exit that doesn't have a connected block
        Plus90,     //If needed rotate 90 degrees towards a random exit that doesn't have a connected block
        Minus90,    //If needed rotate -90 degrees towards a random exit that doesn't have a connected block
        Every90,    //If needed rotate between 0-270 degrees in 90 degree flats towards a random exit that doesn't have a connected block

    }

    public RotationVariants m_rotationVariants;
    private bool m_isVisible;

    private int m_maxNumEnemies = 10000; // no cap by default

	void Awake ()
	{
		// Sized from the spec here, so m_spec must already be set on the object; a null spec
		// throws at this line.
		m_exitJoins = new BlockJoin[m_spec.m_exitCoords.Count];
	}

	void Start()
	{
		// Visibility comes from a child relay component, not from this object's own renderer; with
		// no relay, m_isVisible and m_hasBeenSeen stay false, so HasBeenSeen returns false.
		RelayVisibilityMessages relayTracker = this.gameObject.GetComponentInChildren<RelayVisibilityMessages>() ;
		if (relayTracker != null)
		{
			relayTracker.m_visibleCallbacks.Add( OnBecameVisible );
			relayTracker.m_invisibleCallbacks.Add( OnBecameInvisible );		
		}
	}
    
    /// <summary>
    /// Stored only on this instance; the spec's m_maxNumEnemies is left as it is.
    /// </summary>
    public void OverrideMaxNumEnemies(int maxEnemies)
    {
        m_maxNumEnemies = maxEnemies;
    }

    public int GetOverridenMaxNumEnemies()
    {
        return m_maxNumEnemies;
    }

    void OnBecameVisible() 
	{
		m_isVisible = true;
		// Assigned rather than OR-ed, so becoming visible while messages are ignored clears an
		// earlier seen flag, whereas OnBecameInvisible uses |= and keeps it.
		m_hasBeenSeen = g_ignoreVisibilityMessages == false;
	}

	void OnBecameInvisible() 
	{
		m_isVisible = false;
		m_hasBeenSeen |= g_ignoreVisibilityMessages == false;
	}

	public bool HasBeenSeen()
	{
		// A block that is visible right now counts as seen even if the seen flag was never set.
		return m_hasBeenSeen || m_isVisible;
	}

	/// <summary>
	/// The counter rises on every call without checking what was in slot i, so each exit is joined
	/// once and paired with one RemoveExitJoin.
	/// </summary>
	public void SetExitJoin(int i, BlockJoin join)
	{
		m_exitJoins[i] = join;
		m_numJoinedExits++;
	}

	public void RemoveExitJoin(int i)
	{
		m_exitJoins[i] = null;
		m_numJoinedExits--;
	}

	public bool IsExitConnected(int exitIndex)
	{
		return m_exitJoins[exitIndex] != null;
	}

	public GameObject GetCustomExitBlocker(int exitIndex)
	{
		return m_spec.m_exitCoords[exitIndex].m_customBlocker;
	}

    public eDoorRequirements GetExitDoorRequirements(int exitIndex)
    {
        return m_spec.m_exitCoords[exitIndex].m_doorRequirements;
    }

	public bool IsConnectedTo(WorldGridBlock other)
	{
		return GetConnectedExitIndex(other) != -1;
	}

	/// <summary>
	/// Linear scan that returns the first exit whose join names other on either side, or -1 when no
	/// join links to it.
	/// </summary>
	public int GetConnectedExitIndex(WorldGridBlock other)
	{
		for(int i = 0; i < m_exitJoins.Length; ++i)
		{
			if(m_exitJoins[i] != null)
			{
				if(m_exitJoins[i].m_blockA == other || m_exitJoins[i].m_blockB == other)
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// The slot must be joined (check IsExitConnected first), or this throws; it returns whichever
	/// side of the shared join isn't this block.
	/// </summary>
	public WorldGridBlock GetConnectedBlock(int exitIndex)
	{
		if(m_exitJoins[exitIndex].m_blockA == this)
		{
			return m_exitJoins[exitIndex].m_blockB;
		}
		else
		{
			return m_exitJoins[exitIndex].m_blockA;
		}
	}

	/// <summary>
	/// Gives the exit index on the neighbour that this exit meets, read from the opposite side of
	/// the shared join; same precondition as GetConnectedBlock.
	/// </summary>
	public int GetConnectedBlocksExitIndex(int exitIndex)
	{
		if(m_exitJoins[exitIndex].m_blockA == this)
		{
			return m_exitJoins[exitIndex].m_exitIndexB;
		}
		else
		{
			return m_exitJoins[exitIndex].m_exitIndexA;
		}
		
	}
	
	/// <summary>
	/// True as soon as any listed block is joined to this one; false for an empty list.
	/// </summary>
	public bool IsExitConnectedTo(List<WorldGridBlock> others)
	{
		foreach (WorldGridBlock other in others)
		{
			if(IsConnectedTo(other) == true)
			{
				return true;
			}
		}
		return false;
	}

    public Coords GetWorldCoords()
    {
        // The int cast truncates toward zero, so a block at x = 7.0 is cell 3 and one at x = -1.0
        // is cell 0.
        Coords temp = new Coords((int)(transform.position.x / 2.0f), (int)(transform.position.z / 2.0f));

        return temp;
    }

	public Coords GetLocalExitGridCoords(int i)
	{
		return new Coords(m_spec.m_exitCoords[i].m_Coords);
	}

	public Coords GetWorldExitGridCoords(int i)
	{
		// Adds the exit's local cell to the block origin before truncating, e.g. origin x 10.0
		// gives 5.0, plus local exit x 3 gives cell 8.
		Coords temp = new Coords((int)(transform.position.x / 2.0f + m_spec.m_exitCoords[i].m_Coords.m_x),
		                         (int)(transform.position.z / 2.0f + m_spec.m_exitCoords[i].m_Coords.m_z));
		
		return temp;
	}

	public Vector3 GetWorldSpaceGridSpacePosition(int blockIndex)
	{
		Vector3 result = Vector3.zero;
		// Cell centre in world units: local cell x 2 on a block at x 0 gives (2 + 0.5) * 2 = 5.
		result.x = transform.position.x + ( m_spec.m_gridSpaceBlocks[blockIndex].m_x + 0.5f)*2;
		result.z = transform.position.z + ( m_spec.m_gridSpaceBlocks[blockIndex].m_z + 0.5f)* 2;
		return result;
	}

	public Vector3 GetWorldSpaceExitPosition(int exitIndex)
	{
		Vector3 result = Vector3.zero;
		// Starts at the exit cell's lower corner with no 0.5 offset, then moves to the middle of
		// the cell edge the exit faces.
		result.x = transform.position.x + (m_spec.m_exitCoords[exitIndex].m_Coords.m_x)*2; 
		result.z =  transform.position.z + (m_spec.m_exitCoords[exitIndex].m_Coords.m_z )*2;

		Coords.Direction entryDirection = GetExitDirection(exitIndex);

		if (entryDirection == Coords.Direction.NORTH)
		{
			// A NORTH exit lies on the far z edge, so z moves one whole cell (2 units) and x moves
			// to the middle of the span; a width 3 exit shifts x by 3.
			result.x += GetExitWidth(exitIndex) * 0.5f * 2; 
			result.z += 2 ;
		}
		else if (entryDirection == Coords.Direction.EAST)
		{	
			// An EAST exit lies on the far x edge and is centred along z.
			result.x += 2 ;
			result.z += GetExitWidth(exitIndex) * 0.5f *2;
		}
		else if (entryDirection == Coords.Direction.SOUTH)
		{
			// SOUTH and WEST exits lie on the cell's near edge, so only the centring along the
			// span is added.
			result.x += GetExitWidth(exitIndex) * 0.5f *2;
		}
		else// (entryDirection == Coords.Direction.WEST)
		{
			result.z += GetExitWidth(exitIndex) * 0.5f *2;
		}
		return result;
	}

	public Vector3 GetWorldSpaceCivilanSpawnPoint(int spawnPointIndex)
	{
	
		Vector3 result = Vector3.zero;
		result.x = transform.position.x + ( m_spec.m_civilianSpawnPoints[spawnPointIndex].m_x + 0.5f)*2;
		result.z = transform.position.z + ( m_spec.m_civilianSpawnPoints[spawnPointIndex].m_z + 0.5f)* 2;
		return result;	
	}

	
	public int GetNumExits()
	{
		return m_exitJoins.Length;
	}

    /// <summary>
    /// Correct only while m_numJoinedExits matches the non-null slots.
    /// </summary>
    public int GetNumExitsAvailable()
    {
        return m_exitJoins.Length - m_numJoinedExits;
    }

	/// <summary>
	/// The opposite of the exit direction; WEST reaches EAST through the final branch.
	/// </summary>
	public Coords.Direction GetEntranceDirection(int i)
	{
		Coords.Direction dir = GetExitDirection(i);
		if(dir == Coords.Direction.NORTH)
		{
			return Coords.Direction.SOUTH;
		}
		else if(dir == Coords.Direction.SOUTH)
		{
			return Coords.Direction.NORTH;
		}
		else if(dir == Coords.Direction.EAST)
		{
			return Coords.Direction.WEST;
		}
		else
		{
			return Coords.Direction.EAST;
		}

	}

	public Coords.Direction GetExitDirection(int i)
	{
		return m_spec.GetExitDirection(i);
	}

	public Vector3 GetExitDirectionVector(int i)
	{
		return m_spec.GetExitDirectionVector(i);
	}

	public int GetExitWidth(int i)
	{
		return m_spec.GetExitWidth(i);
	}


    /// <summary>
    /// The block's children, the spec's children and the spec's coordinate lists must all turn by
    /// the same quarter turn, or placement and exit lookups stop matching the visuals.
    /// </summary>
    public void RotateNinetyDegrees()
    {
        // We need to find the furthest row and column extent so we know where the center should be
        int maxColumns = 0;
        int maxRows = 0;
        foreach (Coords block in m_spec.m_gridSpaceBlocks)
        {
            maxColumns = Mathf.Max(maxColumns, block.m_x);
            maxRows = Mathf.Max(maxRows, block.m_z);
        }

        // Pivot in cell units, taking the column extent on both axes; with a largest x of 3 it is
        // (1.5, 0, 1.5), and the world pivot is the block position plus (1.5 + 0.5) * 2 = 4 on x
        // and z.
        Vector3 pivot = new Vector3((maxColumns) / 2.0f, 0.0f, (maxColumns) / 2.0f);
        Vector3 globalPivot = transform.position + (pivot + new Vector3(0.5f, 0.0f, 0.5f)) * 2.0f;
        // rotate the actual block transform
        foreach(Transform t in transform)
        {
            t.RotateAround(globalPivot, Vector3.up, 90);
        }

        // rotate the spec object itself
        Vector3 preRotatationPivot = m_spec.transform.position + (pivot + new Vector3(0.5f, 0.0f, 0.5f)) * 2.0f;
        foreach(Transform t in m_spec.transform)
        {
            t.RotateAround(preRotatationPivot, Vector3.up, 90);
        }

        // rotate the internal data representation

        // first we need to get a reference of the exit positions before we rotate everything.
        Dictionary<ExitCoords, Coords.Direction> exitDirMap = new Dictionary<ExitCoords, Coords.Direction>();
        foreach (ExitCoords e in m_spec.m_exitCoords)
        {
            exitDirMap[e] = m_spec.GetExitDirection(e.m_Coords);
        }

        foreach (Coords coord in m_spec.m_gridSpaceBlocks)
        {
            RotateCoordAroundPivot(coord, pivot);
        }

        foreach (Coords coord in m_spec.m_collision)
        {
            RotateCoordAroundPivot(coord, pivot);
        }

        foreach (Coords coord in m_spec.m_civilianSpawnPoints)
        {
            RotateCoordAroundPivot(coord, pivot);
        }

        foreach (ExitCoords coord in m_spec.m_exitCoords)
        {
            // shift any exits that were pivoting around some opposite exit that has a width greater than 1
            switch (exitDirMap[coord])
            {
                case Coords.Direction.NORTH:
                    // The rotation maps larger x to smaller z, so moving a north or south exit to
                    // the far end of its x span makes it the lowest z cell afterwards, where an
                    // east or west exit's span begins; east and west spans map to increasing x, so
                    // they need no shift.
                    coord.m_Coords.m_x += (coord.m_gridWidth - 1);
                    break;
                case Coords.Direction.SOUTH:
                    coord.m_Coords.m_x += (coord.m_gridWidth - 1);
                    break;
                case Coords.Direction.EAST:
                    break;
                case Coords.Direction.WEST:
                    break;
            }
            RotateCoordAroundPivot(coord.m_Coords, pivot);
        }

    }

    /// <summary>
    /// Quarter turn clockwise seen from above, about a pivot in cell units: x' = floor(px + (z -
    /// pz)), z' = floor(pz - (x - px)); with pivot (1.5, 1.5), cell (0, 0) goes to (0, 3) and cell
    /// (3, 0) goes to (0, 0).
    /// </summary>
    private void RotateCoordAroundPivot(Coords coord, Vector3 pivot)
    {
        int oldX = coord.m_x;
        int oldZ = coord.m_z;
        float fromOriginX = oldX - pivot.x;
        float fromOriginZ = oldZ - pivot.z;
        coord.m_x = Mathf.FloorToInt(pivot.x + fromOriginZ);
        coord.m_z = Mathf.FloorToInt(pivot.z - fromOriginX);
    }
}
