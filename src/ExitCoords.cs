using System;
using UnityEngine;

/// <summary>
/// An exit of a room block: its first cell, its width in cells (running east for north and south
/// exits, north for east and west ones), what stands in it when nothing joins there, and whether
/// an enemy spawn block may join it.
/// </summary>
[Serializable]
public class ExitCoords
{
	public Coords m_Coords = new Coords(0, 0);
	public int m_gridWidth = 1;
	public GameObject m_customBlocker;
	public eDoorRequirements m_doorRequirements;
	public bool m_allowEnemySpawner = true;
}
