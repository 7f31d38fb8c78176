/*
 * Holds one exit's settings on an editor cell and copies them to or from an ExitCoords entry field
 * by field, so both methods must list the same fields.
 */
using UnityEngine;

public class WorldGridExitSpec : MonoBehaviour
{
	/// <summary>
	/// Exit span in cells, copied to and from ExitCoords.m_gridWidth.
	/// </summary>
	public int m_width = 1;
	public bool m_allowEnemySpawner = true;
    public GameObject m_customBlocker;
    public eDoorRequirements m_doorRequirements;

	public void CreateFromExitCood(ExitCoords exitCo)
	{
		m_width = exitCo.m_gridWidth;
		m_customBlocker = exitCo.m_customBlocker;
        m_doorRequirements = exitCo.m_doorRequirements;
	    m_allowEnemySpawner = exitCo.m_allowEnemySpawner;
    }

	public void CopyToExitCood(ExitCoords exitCo)
	{
		exitCo.m_gridWidth = m_width;
		exitCo.m_customBlocker = m_customBlocker;
		exitCo.m_doorRequirements = m_doorRequirements;
		exitCo.m_allowEnemySpawner = m_allowEnemySpawner;
	}
}
