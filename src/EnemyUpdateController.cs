/*
 * Manages the enemy population around the player. Spawn points added with AddSpawnPoint wait in a
 * to-spawn list, and Update creates a pooled enemy when the player is 35 to 40 units from one.
 * Enemies inside the update radius get their per-frame callback and round-robin callbacks; farther
 * ones return to their pool and their points are requeued. Killed enemies' points move to a
 * respawn list that respawnEnemies feeds back when off-screen. Spawn points and CreatePools must
 * come before Update creates enemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void UpdateOwnedRoundRobinCallback();
public delegate void UpdateInRangePerFrameCallback();

public class EnemyUpdateController : MonoBehaviour 
{
	/// <summary>
	/// One spawn point: a pool key taken from the prefab name's hash, plus a world position.
	/// Instances are shared by reference between the to-spawn, respawn and intel lists and the
	/// enemy using them.
	/// </summary>
	public class EnemySpawnSpec
	{
		public int m_prefabKey = -1;
		public Vector3 m_position = Vector3.zero;
		
		public EnemySpawnSpec( int prefabKey, Vector3 pos )
		{
			m_prefabKey = prefabKey;
			m_position = pos;
		}
	}
	
	
	//
	//  Variables
	//
	
	private const int MAX_ENEMY_OBJECTS = 200;
	
	private LocalPlayer m_player = null;
	
	private List< UpdateOwnedRoundRobinCallback > m_ownedRoundRobinCallbacks = new List< UpdateOwnedRoundRobinCallback >( 256 );
	private int m_numEnemiesInRange = 0;
	/// <summary>
	/// Starts far beyond any list size, so the first round-robin call resets to the start of the
	/// list.
	/// </summary>
	private int m_nextEnemyOwnedRoundRobinToUpdate = 10000;
	
	private List< Enemy > m_enemies = new List< Enemy >( 128 );
	/// <summary>
	/// Larger than the 40-unit creation radius, so a freshly created enemy is already inside the
	/// update radius and is not disabled on the next pass.
	/// </summary>
	private float m_enemyUpdateRadiusSq = 2025.0f; // 45x45
	
	private int m_maxNumRespawningEnemies = 0;
	private float m_maxEnemyCreateRadiusSq = 1600.0f; // 40x40
	private float m_minEnemyCreateRadiusSq = 1225.0f; // 35x35
	private float m_closestEnemyDistance = 10000.0f;
	private int m_maxNumEnemies = -1;
	
	private float m_nextEnemySpawnTime = float.MaxValue;
	private float m_enemyReSpawnTime = 0.0f;
	
	private GameObjectPool[] m_bloodSplatterPools = new GameObjectPool[ 3 ];
	
	private List< EnemySpawnSpec > m_enemiesToSpawn = new List< EnemySpawnSpec >( 512 );
	private List< EnemySpawnSpec > m_enemiesForRespawn = new List< EnemySpawnSpec >( 512 );
	private List< EnemySpawnSpec > m_intelDroppers = new List< EnemySpawnSpec >( 4 );
	private List< Enemy > m_dyingEnemies = new List< Enemy >( 32 );
		
	private Dictionary< GameObject, int > m_numEnemies = new Dictionary< GameObject, int >( 16 );
	private Dictionary< int, GameObjectPool > m_ememyPools = new Dictionary< int, GameObjectPool >( 16 );
	private float m_difficultyScale = 1.0f;
	private List< Enemy > m_inRangeEnemies = new List< Enemy >( 128 );
	private int m_inRangeRoundRobinIndex = 0;

	
	
	//
	//  Init
	//
	
	static EnemyUpdateController g_instance = null;
	public static EnemyUpdateController Instance()
	{
		return g_instance;
	}
	
	private void Awake() 
	{
		g_instance = this;
		
		SetupBloodSplatterPool( 0, "BloodSplatSmall" );
		SetupBloodSplatterPool( 1, "BloodSplatMedium" );
		SetupBloodSplatterPool( 2, "BloodSplatLarge" );
	}
	
	public void Init( float timeBetweenRespawns, int maxNumRespawns, float difficultyScale )
	{
		m_maxNumRespawningEnemies = maxNumRespawns;
		m_enemyReSpawnTime = timeBetweenRespawns;
		m_nextEnemySpawnTime = m_enemyReSpawnTime;
		m_difficultyScale = difficultyScale;
	}
	
	IEnumerator Start()
	{
		// Reports -1 until two seconds have passed, then records how many enemies had registered
		// by then.
		m_maxNumEnemies = -1;
		yield return new WaitForSeconds( 2.0f );
		m_maxNumEnemies = m_enemies.Count;
	}
	
	public void AddSpawnPoint( GameObject prefab, Vector3 position )
	{
		int v = 0;
		m_numEnemies.TryGetValue( prefab, out v );
		m_numEnemies[ prefab ] = v + 1;
		
		// Prefabs with the same name share a key, and in CreatePools the last pool built for that
		// key replaces the others.
		int typeKey = prefab.name.GetHashCode();
		m_enemiesToSpawn.Add( new EnemySpawnSpec( typeKey, position ) );
	}
	
	public int CreateIntelDroppers( int num )
	{
		// Clamping to the spawn count lets the loop finish. It draws random spawn points until
		// that many distinct ones are chosen. It returns the total chosen, which can exceed num if
		// more were chosen earlier.
		num = Mathf.Min( num, m_enemiesToSpawn.Count );
		while( m_intelDroppers.Count < num )
		{
			int index = Random.Range( 0, m_enemiesToSpawn.Count );
			if ( !m_intelDroppers.Contains( m_enemiesToSpawn[ index ] ) )
			{
				m_intelDroppers.Add( m_enemiesToSpawn[ index ] );
			}
		}
		
		return m_intelDroppers.Count;
	}
	
	public void CreatePools()
	{
		int total = 0;
		foreach( KeyValuePair< GameObject, int > p in m_numEnemies )
			total += p.Value;
		
		total = Mathf.Max( total, 1 );
		float scale = 1.0f;
		// Caps pooled objects at 200 overall. For example, counts of 250 and 150 give a scale of
		// 0.5 and pools of 125 and 75, so not every spawn point can be live at once.
		if ( total > MAX_ENEMY_OBJECTS )
			scale = MAX_ENEMY_OBJECTS / (float)total;
		
		Debug.Log( "total=" + total + " scale=" + scale );
		
		foreach( KeyValuePair< GameObject, int > p in m_numEnemies )
		{	
			GameObject prefab = p.Key;
			int prefabCount = p.Value;
			int poolKey = prefab.name.GetHashCode();
			
			GameObjectPool pool = new GameObjectPool( prefab, transform, Mathf.CeilToInt( prefabCount * scale ), false );
			m_ememyPools[ poolKey ] = pool;
		}
	}
	
	
	//
	//  Update
	//
	
	private bool CreateEnemy( EnemySpawnSpec spawnSpec )
	{
		// The dictionary lookup throws if CreatePools has not built a pool for this key.
		GameObjectPool pool = m_ememyPools[ spawnSpec.m_prefabKey ];
		GameObject poolEnemy = pool.Instantiate( transform, spawnSpec.m_position, Quaternion.identity );
		// On a null result, false is returned and Update keeps the spawn point queued to retry on
		// later frames.
		if ( poolEnemy != null )
		{
			Health health = poolEnemy.GetComponent< Health >();
			health.Revive();
			
			Enemy enemy = poolEnemy.GetComponent< Enemy >();
			enemy.m_spawnSpec = spawnSpec;
			enemy.ApplyDifficultyScale( m_difficultyScale );
			
			m_enemiesForRespawn.Remove( spawnSpec );
			if ( m_intelDroppers.Contains( spawnSpec ) )
			{
				enemy.gameObject.AddComponent< DropIntelWhenKilled >();
			}
			
			return true;
		}
		
		return false;
	}

	private void ReturnEnemyToPool( Enemy enemy )
	{	
		EnemySpawnSpec spawnSpec = enemy.m_spawnSpec;
		if ( spawnSpec != null )
		{
			GameObjectPool pool = m_ememyPools[ spawnSpec.m_prefabKey ];
			pool.ReturnToPool( enemy.gameObject );
			enemy.m_spawnSpec = null;
		}
	}
	
	private void DisableEnemy( Enemy enemy, bool isDead )
	{
		if ( enemy.m_spawnSpec != null )
		{
			// Killed enemies' points wait in the respawn list. Enemies that are merely out of
			// range go straight back to the to-spawn list, ready for when the player returns.
			if ( isDead )
				m_enemiesForRespawn.Add( enemy.m_spawnSpec );
			else
				m_enemiesToSpawn.Add( enemy.m_spawnSpec );
			
			ReturnEnemyToPool( enemy );
		}
	}
	
	public void OnEnemyKilled( Enemy enemy )
	{
		if ( enemy.m_spawnSpec != null )
		{
			m_dyingEnemies.Add( enemy );
			// The point loses its intel role, so a respawned enemy does not drop intel again.
			m_intelDroppers.Remove( enemy.m_spawnSpec );
		}
	}
	
	
	private void Update()
	{
		if ( LocalPlayer.Instance() == null )
			return;
		
		m_player = LocalPlayer.Instance();
		Vector3 playerPos = m_player.transform.position;
		
		m_closestEnemyDistance = float.PositiveInfinity;
		m_numEnemiesInRange = 0;
		// now update active spawns
		for (int i=m_enemiesToSpawn.Count-1; i>=0; i--)
		{
			// Walking backwards keeps RemoveAt from shifting entries not yet visited. Only points
			// in the 35 to 40 unit ring spawn, so new enemies appear near the player but not on
			// top of them.
			float sqrDist = ( m_enemiesToSpawn[i].m_position - playerPos ).sqrMagnitude;
			if ( sqrDist < m_maxEnemyCreateRadiusSq && sqrDist > m_minEnemyCreateRadiusSq )
			{	
				if( CreateEnemy( m_enemiesToSpawn[i] ) )
					m_enemiesToSpawn.RemoveAt( i );
			}
		}
	
		
		m_inRangeEnemies.Clear();
		// update and disable enemies
		for (int i=0; i<m_enemies.Count; i++)
		{
			Enemy enemy = m_enemies[i];
			
			float sqrDist = ( enemy.transform.position - playerPos ).sqrMagnitude;
			if ( enemy.m_forceInRangeUpdate || (sqrDist) < m_enemyUpdateRadiusSq )
			{
				// m_forceInRangeUpdate keeps an enemy updated at any distance. Enemies within 12
				// units (144 squared) flash if they need to.
				enemy.m_inRangeCallback();
				
				// flash if the player has seen him.
				if ( enemy.NeedsToFlash() && sqrDist < 144.0f )
					enemy.Flash();
				
				// Holds the squared distance until the square root after the loop. With no enemy
				// in range, it stays infinity.
				m_closestEnemyDistance = Mathf.Min( m_closestEnemyDistance, sqrDist );
				m_numEnemiesInRange++;
				m_inRangeEnemies.Add( enemy );
			}
			else
			{
				DisableEnemy( enemy, false );
			}
		}
		
		if ( m_inRangeEnemies.Count > 0 )
		{
			// Wraps the index when the list has shrunk, then gives one in-range enemy its
			// round-robin callback each frame.
			if ( m_inRangeRoundRobinIndex >= m_inRangeEnemies.Count )
				m_inRangeRoundRobinIndex = 0;
			
			UpdateOwnedRoundRobinCallback cb = m_inRangeEnemies[ m_inRangeRoundRobinIndex ].m_roundRobinCallback;
			cb();
			m_inRangeRoundRobinIndex++;
		}
		
		// Runs ten owned round-robin callbacks per frame. With 25 registered, successive frames
		// cover indices 0-9, 10-19, then 20-24 and 0-4.
		for ( int i = 0; i < 10 /* we'll only need 10 */; ++i )
			UpdateOwnedRoundRobin();
		
		m_closestEnemyDistance = Mathf.Sqrt( m_closestEnemyDistance );

		respawnEnemies();
		// return splatter effects to pool
		foreach( GameObjectPool pool in m_bloodSplatterPools )
			pool.ReturnDisabledToPool();
		
		// now return dying enemies to pools (after they're done)
		for (int i=m_dyingEnemies.Count-1; i>=0; i--)
		{
			Enemy enemy = m_dyingEnemies[i];
			
			// Waits until the death sequence has deactivated the enemy before pooling it. Enemies
			// that do not allow respawning are dropped from the list without being requeued.
			if ( !enemy.gameObject.activeInHierarchy )
			{
				if ( enemy.m_allowRespawning && enemy.m_spawnSpec != null )
					DisableEnemy( m_dyingEnemies[i], true );
				
				m_dyingEnemies.RemoveAt( i );
			}
		}
	}
	
	// Internal
	void UpdateOwnedRoundRobin()
	{
		if ( m_ownedRoundRobinCallbacks.Count == 0 )
			return;
		
		// A single slot spans the whole list, so startIdx is 0 and endIdx is the count. The index
		// steps by one and wraps back to 0.
		int nSlots = 1;
		int curSlot = 0;
		float numCallsPerSlot = (float)m_ownedRoundRobinCallbacks.Count / nSlots;
		
		int startIdx = Mathf.FloorToInt( curSlot * numCallsPerSlot );
		int endIdx = Mathf.CeilToInt( startIdx + numCallsPerSlot );
		++m_nextEnemyOwnedRoundRobinToUpdate;
		if ( m_nextEnemyOwnedRoundRobinToUpdate >= endIdx || m_nextEnemyOwnedRoundRobinToUpdate < startIdx )
			m_nextEnemyOwnedRoundRobinToUpdate = startIdx;
		
		UpdateOwnedRoundRobinCallback cb = m_ownedRoundRobinCallbacks[ m_nextEnemyOwnedRoundRobinToUpdate ];
		cb();
		return;
	}
	
	//
	//  Subscription
	//
	
	public void AddEnemy( Enemy enemy )
	{
		m_enemies.Add( enemy );
	}
	
	public void RemoveEnemy( Enemy enemy )
	{
		m_enemies.Remove( enemy );
	}
	
	public void AddOwnedRoundRobinCallback( GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback )
	{
		// HACKKKK!
		Enemy enemy = enemyGameObject.GetComponent<Enemy>();
		if ( enemy != null )
		{
			// Also stored on the Enemy so Update can call it during the in-range round robin.
			enemy.m_roundRobinCallback = callback;
		}
		
		m_ownedRoundRobinCallbacks.Add( callback );
	}
	
	public void RemoveOwnedRoundRobinCallback( GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback )
	{
		m_ownedRoundRobinCallbacks.Remove( callback );
	}
	
	public void AddUpdateInRangeCallback( GameObject enemyGameObject, UpdateInRangePerFrameCallback callback )
	{
		// HACKKKK!
		// Unfortunetly because of how enemies are loaded the member callbacks may not be set yet.
		// We need to ask the object right now if it has a component they can use to help
		Enemy enemy = enemyGameObject.GetComponent<Enemy>();
		// Requires an Enemy component on the object.
		enemy.m_inRangeCallback = callback;
	}
	
	public void RemoveUpdateInRangeCallback( GameObject enemyGameObject, UpdateInRangePerFrameCallback callback )
	{	
		// NOTHING - All this stuff should be handled in update
	}
	
	public int GetMaxNumEnemies()
	{
		return m_maxNumEnemies;
	}
	
	public int GetNumEnemiesAlive()
	{
		return m_enemies.Count;
	}
	
	public Enemy GetAliveEnemy(int i)
	{
		return m_enemies[i];
	}
	
	public float GetClosestEnemyDistance()
	{
		return m_closestEnemyDistance;
	}
	
	public int GetNumEnemiesInRange()
	{
		return m_numEnemiesInRange;
	}
	
	public void DisableRespawning()
	{
		m_maxNumRespawningEnemies = -1;
	}
	
	public void SetEnemyUpdateRadius( float radius )
	{
		m_enemyUpdateRadiusSq = radius * radius;
	}

	void respawnEnemies()
	{
		// Nothing respawns unless more than four points are waiting and the respawn budget is
		// above zero; DisableRespawning sets it to -1.
		if ( m_enemiesForRespawn.Count <= 4 || m_maxNumRespawningEnemies <= 0)
			return;

		m_nextEnemySpawnTime -= Time.deltaTime;
		if ( m_nextEnemySpawnTime < 0.0f )
		{
			int idx = UnityEngine.Random.Range( 2, m_enemiesForRespawn.Count );
					
			EnemySpawnSpec respawnSpec = m_enemiesForRespawn[ idx ];
			
			Vector3 pos = Camera.main.WorldToViewportPoint( respawnSpec.m_position );
			// A point is accepted only if it lies outside the view by more than a quarter-screen
			// margin. Then the budget drops by one, the timer resets, and the point rejoins the
			// to-spawn list to be created when the player reaches its ring. If it is visible, the
			// timer stays negative and another point is tried next frame.
			if ( pos.x < -0.25f || pos.x > 1.25f || pos.y < -0.25f || pos.y > 1.25f  )
			{
				// put him back into the list of enemies to spawn
				m_maxNumRespawningEnemies--;
				m_nextEnemySpawnTime = m_enemyReSpawnTime;
				m_enemiesToSpawn.Add( respawnSpec );
				m_enemiesForRespawn.RemoveAt( idx );
			}
		}
	}
	
	//
	//  Blood Effects
	//
	private void SetupBloodSplatterPool( int i, string effectName )
	{
		GameObject prefab = (Resources.Load( "Particles/" + effectName, typeof(GameObject)) as GameObject);
		m_bloodSplatterPools[ i ] = new GameObjectPool( prefab, transform, 8, false );
	}
	
	public bool CreateBloodSplatter( int level, Vector3 pos, Quaternion rot )
	{
		// level selects the small, medium or large pool (0 to 2). Returns false when the pool
		// gives back nothing.
		GameObject effect = m_bloodSplatterPools[ level ].Instantiate( pos, rot );
		return (effect != null);
	}
	
	
	//
	//  Editor Debug
	//
	private void OnDrawGizmos()
	{
		// In the editor, draws a 5-unit cube at each intel dropper's spawn point.
		foreach( EnemySpawnSpec es in m_intelDroppers )
		{
			Gizmos.DrawCube( es.m_position, Vector3.one * 5.0f );
		}
	}
}
