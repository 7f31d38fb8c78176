/*
 * Builds a procedural level in a coroutine. It waits until a LevelCreator exists and is ready and
 * a LevelSpec exists, then regenerates the level until the counts match the spec or 500 tries have
 * been made. After that it finalises the level, builds the grid path and sets the flag that
 * IsFinished returns.
 */
using UnityEngine;
using System.Collections;

public class ProceduralLevelCreator : MonoBehaviour {
		
	private LevelCreator m_levelSetup;
	private LevelSpec m_levelSpec;
	private WorldGrid m_worldGrid;

	private bool m_isFinished;
	
	IEnumerator Start() {
		m_levelSetup = FindObjectOfType( typeof( LevelCreator ) ) as LevelCreator;
		while( m_levelSetup == null )
		{
			yield return 0;
			m_levelSetup = FindObjectOfType( typeof( LevelCreator ) ) as LevelCreator;
		}
		while( !m_levelSetup.IsReady() )
		{
			yield return 0;	
		}
		
		m_levelSpec = FindObjectOfType( typeof( LevelSpec ) ) as LevelSpec;
		while( m_levelSpec == null )
		{
			yield return 0;
			m_levelSpec = FindObjectOfType( typeof( LevelSpec ) ) as LevelSpec;
		}
			
		// If all 500 tries fail, the last attempt is kept and finalised.
		int numTries = 0;
		int maxNumRetries = 500;
		// create variations of all the blocks
		m_levelSetup.CreateRotatedBlockVariations();
		do
		{
			m_levelSetup.CreateProceduralLevel();
			m_worldGrid = WorldGrid.Instance();

			bool createdEnoughSpawnBlocks = m_worldGrid.m_playerSpawnBlocks.Count == m_levelSpec.m_numSpawnBlocks;
			bool createdEnoughCivilianHideouts = m_worldGrid.m_civilianHideouts.Count == m_levelSpec.m_numCivilians;
			// Counts all active Civilian objects in the scene.
			bool createdEnoughCivilians = FindObjectsOfType( typeof( Civilian ) ).Length == m_levelSpec.m_numCivilians;
			// Escort blocks only matter in ESCORT mode; any other mode passes this check.
			bool createdEscortBlock = ( m_levelSpec.m_ModeType != eMode.ESCORT || m_worldGrid.m_escortEndBlocks.Count > 0 );
			bool createdEnoughRepairableObjects = m_worldGrid.m_objectsToRepair.Count == m_levelSpec.m_numObjectsToRepair;

			numTries++;
			// All four checks must hold to stop early. For example, the spec asks for 3 spawn
			// blocks and 3 are made, with matching civilian and repairable counts.
			if( createdEnoughSpawnBlocks &&  createdEnoughCivilians && createdEscortBlock && createdEnoughRepairableObjects )
			{
				break;
			}
			
		}while( numTries < maxNumRetries );
		
		// create all the bits in the world
		m_levelSetup.Finalise();

		// Only path creation is timed and logged, in real seconds.
		float startTime = Time.realtimeSinceStartup;
		m_worldGrid.CreateSimplePath();
		m_worldGrid.SetReady();
		Debug.Log( "Time to create simple path " + (Time.realtimeSinceStartup-startTime) );
		m_isFinished = true;
	}

	public bool IsFinished()
	{
		return m_isFinished;
	}
}
