using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds a mission's level from room blocks on a grid of the LevelSpec's size, under the
/// WorldGrid. ProceduralLevelCreator drives it: CreateRotatedBlockVariations once, then
/// CreateProceduralLevel until the layout has what the spec asks for, then Finalise.
/// A layout attempt places the blocks (each new block joined to an open exit of a placed one;
/// a chain in escort missions, so the joins run in order from the start to the bunker), the
/// civilians and the objects to repair. Finalise fills the last layout with enemies, pods,
/// explosive objects and pickups, closes the exits nothing joins, and creates the controllers
/// that read the built level at Awake if the scene has none.
/// </summary>
public class LevelCreator : MonoBehaviour
{
	public WorldGridBlock[] m_roomBlocks;
	public WorldGridBlock[] m_playerSpawnBlocks;
	public WorldGridBlock[] m_escortEndBlocks;
	/// <summary>
	/// Dead ends holding EnemySpawners, put on free exits that allow them when the spec has
	/// spawn enemies.
	/// </summary>
	public WorldGridBlock[] m_enemySpawnBlocks;
	/// <summary>
	/// Stands in an exit that nothing joins, unless the exit has its own blocker.
	/// </summary>
	public GameObject m_exitBlocker;
	public GameObject m_civilianPrefab;
	public GameObject[] m_objectsToRepair;
	public GameObject m_explosiveObject;
	public GameObject m_zomPod;
	public int m_numSpawnEnemiesPerType = 10;

	bool m_isReady;
	LevelSpec m_spec;
	WorldGrid m_grid;

	List<WorldGridBlock> m_roomVariants = new List<WorldGridBlock>();
	List<WorldGridBlock> m_spawnVariants = new List<WorldGridBlock>();
	List<WorldGridBlock> m_escortEndVariants = new List<WorldGridBlock>();
	List<WorldGridBlock> m_enemySpawnVariants = new List<WorldGridBlock>();
	Dictionary<WorldGridBlock, WorldGridBlock> m_templateOf = new Dictionary<WorldGridBlock, WorldGridBlock>();

	// The layout being built.
	HashSet<long> m_usedCells = new HashSet<long>();
	Dictionary<WorldGridBlock, int> m_numPlaced = new Dictionary<WorldGridBlock, int>();
	Dictionary<WorldGridBlock, List<int>> m_freeCells = new Dictionary<WorldGridBlock, List<int>>();
	/// <summary>
	/// Rooms that may hold objectives, enemies and pickups: not the start, the bunker or enemy
	/// spawn blocks. Farthest from the start first.
	/// </summary>
	List<WorldGridBlock> m_rooms = new List<WorldGridBlock>();

	/// <summary>
	/// The templates are put away (switched off) in Start; the level is built from copies.
	/// </summary>
	void Start()
	{
		foreach (WorldGridBlock[] templates in new WorldGridBlock[][] { m_roomBlocks, m_playerSpawnBlocks, m_escortEndBlocks, m_enemySpawnBlocks })
		{
			foreach (WorldGridBlock template in templates)
			{
				if (template != null)
				{
					template.gameObject.SetActive(false);
				}
			}
		}
		m_isReady = true;
	}

	public bool IsReady()
	{
		return m_isReady;
	}

	/// <summary>
	/// Adds turned copies of each template as its m_rotationVariants allows (kept, switched off,
	/// under this object).
	/// </summary>
	public void CreateRotatedBlockVariations()
	{
		AddVariations(m_roomBlocks, m_roomVariants);
		AddVariations(m_playerSpawnBlocks, m_spawnVariants);
		AddVariations(m_escortEndBlocks, m_escortEndVariants);
		AddVariations(m_enemySpawnBlocks, m_enemySpawnVariants);
	}

	void AddVariations(WorldGridBlock[] templates, List<WorldGridBlock> variants)
	{
		foreach (WorldGridBlock template in templates)
		{
			if (template == null)
			{
				continue;
			}
			int[] turns = { 0 };
			switch (template.m_rotationVariants)
			{
				case WorldGridBlock.RotationVariants.Plus180: turns = new int[] { 0, 2 }; break;
				case WorldGridBlock.RotationVariants.Plus90: turns = new int[] { 0, 1 }; break;
				case WorldGridBlock.RotationVariants.Minus90: turns = new int[] { 0, 3 }; break;
				case WorldGridBlock.RotationVariants.Every90: turns = new int[] { 0, 1, 2, 3 }; break;
			}
			foreach (int turn in turns)
			{
				WorldGridBlock variant = template;
				if (turn > 0)
				{
					variant = Instantiate(template) as WorldGridBlock;
					variant.gameObject.SetActive(false);
					variant.transform.parent = transform;
					if (variant.m_spec == template.m_spec)
					{
						// A spec outside the template is shared by the copy: turn a copy of it.
						variant.m_spec = Instantiate(template.m_spec) as WorldGridBlockSpec;
						variant.m_spec.transform.parent = variant.transform;
					}
					for (int i = 0; i < turn; ++i)
					{
						variant.RotateNinetyDegrees();
					}
				}
				variants.Add(variant);
				m_templateOf[variant] = template;
			}
		}
	}

	/// <summary>
	/// One layout attempt; it first removes the previous attempt's blocks and what they hold.
	/// </summary>
	public void CreateProceduralLevel()
	{
		m_spec = CurrentMissionSetup.Instance() != null ? CurrentMissionSetup.Instance().GetLevelSpec() : null;
		if (m_spec == null)
		{
			m_spec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
		}
		m_grid = WorldGrid.Instance();
		ClearLayout();
		if (m_spawnVariants.Count == 0)
		{
			Debug.LogError("LevelCreator has no player spawn blocks");
			return;
		}

		bool isEscort = m_spec.m_ModeType == eMode.ESCORT;
		WorldGridBlock start = m_spawnVariants[Random.Range(0, m_spawnVariants.Count)];
		WorldGridBlock last = Place(start, new Coords(m_spec.m_gridColumns / 2, m_spec.m_gridRows / 2));
		m_grid.m_playerSpawnBlocks.Add(last);

		for (int i = 0; i < m_spec.m_numRooms; ++i)
		{
			WorldGridBlock added = AddBlock(m_roomVariants, isEscort ? last : null);
			if (added == null)
			{
				break;
			}
			last = added;
		}
		if (isEscort)
		{
			WorldGridBlock end = AddBlock(m_escortEndVariants, last);
			if (end != null)
			{
				m_grid.m_escortEndBlocks.Add(end);
			}
		}
		for (int i = 1; i < m_spec.m_numSpawnBlocks; ++i)
		{
			WorldGridBlock spawn = AddBlock(m_spawnVariants, null);
			if (spawn != null)
			{
				m_grid.m_playerSpawnBlocks.Add(spawn);
			}
		}
		if (!isEscort && m_spec.m_spawnEnemies.Count > 0)
		{
			AddEnemySpawnBlocks();
		}

		FindRooms();
		PlaceCivilians();
		// Objects to repair leave effects outside their block, so none are made for a layout
		// that has already missed the spec.
		bool layoutMatches = m_grid.m_playerSpawnBlocks.Count == m_spec.m_numSpawnBlocks
			&& m_grid.m_civilianHideouts.Count == m_spec.m_numCivilians
			&& (!isEscort || m_grid.m_escortEndBlocks.Count > 0);
		if (layoutMatches)
		{
			PlaceObjectsToRepair();
		}
	}

	void ClearLayout()
	{
		foreach (WorldGridBlock block in m_grid.m_blocks)
		{
			if (block != null)
			{
				DestroyImmediate(block.gameObject);
			}
		}
		m_grid.m_blocks.Clear();
		m_grid.m_blockJoins.Clear();
		m_grid.m_playerSpawnBlocks.Clear();
		m_grid.m_civilianHideouts.Clear();
		m_grid.m_escortEndBlocks.Clear();
		m_grid.m_enemySpawnBlocks.Clear();
		m_grid.m_objectsToRepair.Clear();
		m_usedCells.Clear();
		m_numPlaced.Clear();
		m_freeCells.Clear();
		m_rooms.Clear();
	}

	static long CellKey(int x, int z)
	{
		return ((long)x << 32) | (uint)z;
	}

	bool Fits(WorldGridBlock variant, Coords origin)
	{
		WorldGridBlock template = m_templateOf[variant];
		int placed;
		m_numPlaced.TryGetValue(template, out placed);
		if (placed >= template.m_maxNumToAllowPerLevel)
		{
			return false;
		}
		foreach (Coords cell in variant.m_spec.m_gridSpaceBlocks)
		{
			int x = origin.m_x + cell.m_x;
			int z = origin.m_z + cell.m_z;
			if (x < 0 || z < 0 || x >= m_spec.m_gridColumns || z >= m_spec.m_gridRows || m_usedCells.Contains(CellKey(x, z)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Puts a copy of variant with its grid origin at origin (one cell is 2 units).
	/// </summary>
	WorldGridBlock Place(WorldGridBlock variant, Coords origin)
	{
		WorldGridBlock block = Instantiate(variant) as WorldGridBlock;
		block.transform.parent = m_grid.transform;
		block.transform.position = new Vector3(origin.m_x * 2.0f, 0.0f, origin.m_z * 2.0f);
		block.gameObject.SetActive(true);

		List<int> free = new List<int>();
		for (int i = 0; i < block.m_spec.m_gridSpaceBlocks.Count; ++i)
		{
			Coords cell = block.m_spec.m_gridSpaceBlocks[i];
			m_usedCells.Add(CellKey(origin.m_x + cell.m_x, origin.m_z + cell.m_z));
			if (block.m_spec.IsBlockEmpty(i))
			{
				free.Add(i);
			}
		}
		Shuffle(free);
		m_freeCells[block] = free;

		WorldGridBlock template = m_templateOf[variant];
		int placed;
		m_numPlaced.TryGetValue(template, out placed);
		m_numPlaced[template] = placed + 1;
		m_grid.m_blocks.Add(block);
		return block;
	}

	/// <summary>
	/// Joins a block from variants to a free exit of from (or of any placed block when from is
	/// null). Returns null when none fits.
	/// </summary>
	WorldGridBlock AddBlock(List<WorldGridBlock> variants, WorldGridBlock from)
	{
		List<KeyValuePair<WorldGridBlock, int>> exits = new List<KeyValuePair<WorldGridBlock, int>>();
		foreach (WorldGridBlock block in m_grid.m_blocks)
		{
			if ((from == null || block == from) && !m_grid.IsEnemySpawnBlock(block))
			{
				for (int e = 0; e < block.GetNumExits(); ++e)
				{
					if (!block.IsExitConnected(e))
					{
						exits.Add(new KeyValuePair<WorldGridBlock, int>(block, e));
					}
				}
			}
		}
		Shuffle(exits);
		foreach (KeyValuePair<WorldGridBlock, int> exit in exits)
		{
			WorldGridBlock added = AddBlockAtExit(variants, exit.Key, exit.Value);
			if (added != null)
			{
				return added;
			}
		}
		return null;
	}

	/// <summary>
	/// The new block's exit must face the other way, be as wide, and sit on the cell beyond the
	/// exit of from.
	/// </summary>
	WorldGridBlock AddBlockAtExit(List<WorldGridBlock> variants, WorldGridBlock from, int fromExit)
	{
		Coords beyond = from.GetWorldExitGridCoords(fromExit);
		beyond.Move(from.GetExitDirection(fromExit));
		Coords.Direction entrance = from.GetEntranceDirection(fromExit);
		int width = from.GetExitWidth(fromExit);

		List<WorldGridBlock> candidates = new List<WorldGridBlock>(variants);
		Shuffle(candidates);
		foreach (WorldGridBlock variant in candidates)
		{
			for (int e = 0; e < variant.m_spec.m_exitCoords.Count; ++e)
			{
				if (variant.m_spec.GetExitDirection(e) != entrance || variant.m_spec.GetExitWidth(e) != width)
				{
					continue;
				}
				Coords exitCell = variant.m_spec.m_exitCoords[e].m_Coords;
				Coords origin = new Coords(beyond.m_x - exitCell.m_x, beyond.m_z - exitCell.m_z);
				if (Fits(variant, origin))
				{
					WorldGridBlock block = Place(variant, origin);
					BlockJoin join = new BlockJoin(from, fromExit, block, e);
					from.SetExitJoin(fromExit, join);
					block.SetExitJoin(e, join);
					m_grid.m_blockJoins.Add(join);
					return block;
				}
			}
		}
		return null;
	}

	void AddEnemySpawnBlocks()
	{
		foreach (WorldGridBlock block in new List<WorldGridBlock>(m_grid.m_blocks))
		{
			for (int e = 0; e < block.GetNumExits(); ++e)
			{
				if (!block.IsExitConnected(e) && block.m_spec.m_exitCoords[e].m_allowEnemySpawner)
				{
					WorldGridBlock spawnBlock = AddBlockAtExit(m_enemySpawnVariants, block, e);
					if (spawnBlock != null)
					{
						m_grid.m_enemySpawnBlocks.Add(spawnBlock);
					}
				}
			}
		}
	}

	Vector3 GetCentre(WorldGridBlock block)
	{
		Vector3 sum = Vector3.zero;
		int count = block.m_spec.m_gridSpaceBlocks.Count;
		for (int i = 0; i < count; ++i)
		{
			sum += block.GetWorldSpaceGridSpacePosition(i);
		}
		return count > 0 ? sum / count : block.transform.position;
	}

	void FindRooms()
	{
		Vector3 start = GetCentre(m_grid.m_playerSpawnBlocks[0]);
		List<KeyValuePair<float, WorldGridBlock>> byDistance = new List<KeyValuePair<float, WorldGridBlock>>();
		foreach (WorldGridBlock block in m_grid.m_blocks)
		{
			if (!m_grid.m_playerSpawnBlocks.Contains(block) && !m_grid.m_escortEndBlocks.Contains(block) && !m_grid.IsEnemySpawnBlock(block))
			{
				byDistance.Add(new KeyValuePair<float, WorldGridBlock>((GetCentre(block) - start).sqrMagnitude, block));
			}
		}
		byDistance.Sort((a, b) => b.Key.CompareTo(a.Key));
		foreach (KeyValuePair<float, WorldGridBlock> pair in byDistance)
		{
			m_rooms.Add(pair.Value);
		}
	}

	/// <summary>
	/// One civilian per hideout room, farthest rooms first, on one of the room's civilian spawn
	/// points; the spec's own civilians are used in turn when it names any.
	/// </summary>
	void PlaceCivilians()
	{
		foreach (WorldGridBlock room in m_rooms)
		{
			int index = m_grid.m_civilianHideouts.Count;
			if (index >= m_spec.m_numCivilians)
			{
				break;
			}
			if (!room.m_spec.m_canBeUsedAsCivilianHideout || room.m_spec.m_civilianSpawnPoints.Count == 0)
			{
				continue;
			}
			GameObject prefab = m_spec.m_specificCivilians.Count > 0 ? m_spec.m_specificCivilians[index % m_spec.m_specificCivilians.Count] : m_civilianPrefab;
			if (prefab == null)
			{
				break;
			}
			Vector3 position = room.GetWorldSpaceCivilanSpawnPoint(Random.Range(0, room.m_spec.m_civilianSpawnPoints.Count));
			GameObject civilian = Instantiate(prefab, position, Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f)) as GameObject;
			civilian.transform.parent = room.transform;
			m_grid.m_civilianHideouts.Add(room);
		}
	}

	/// <summary>
	/// One per room, farthest rooms first.
	/// </summary>
	void PlaceObjectsToRepair()
	{
		if (m_objectsToRepair.Length == 0)
		{
			return;
		}
		foreach (WorldGridBlock room in m_rooms)
		{
			if (m_grid.m_objectsToRepair.Count >= m_spec.m_numObjectsToRepair)
			{
				break;
			}
			GameObject prefab = m_objectsToRepair[Random.Range(0, m_objectsToRepair.Length)];
			GameObject go = Spawn(prefab, room);
			if (go != null && go.GetComponent<RepairableObject>() != null)
			{
				m_grid.m_objectsToRepair.Add(go.GetComponent<RepairableObject>());
			}
		}
	}

	/// <summary>
	/// A copy of prefab on a free floor cell of room, or null when the room is full.
	/// </summary>
	GameObject Spawn(GameObject prefab, WorldGridBlock room)
	{
		Vector3 position;
		if (prefab == null || !TakeFreeCell(room, out position))
		{
			return null;
		}
		GameObject go = Instantiate(prefab, position, Quaternion.identity) as GameObject;
		go.transform.parent = room.transform;
		return go;
	}

	bool TakeFreeCell(WorldGridBlock room, out Vector3 position)
	{
		List<int> free = m_freeCells[room];
		position = Vector3.zero;
		if (free.Count == 0)
		{
			return false;
		}
		position = room.GetWorldSpaceGridSpacePosition(free[free.Count - 1]);
		free.RemoveAt(free.Count - 1);
		return true;
	}

	/// <summary>
	/// Fills the last layout and closes its free exits.
	/// </summary>
	public void Finalise()
	{
		if (m_grid == null || m_grid.m_blocks.Count == 0)
		{
			return;
		}
		CloseFreeExits();
		SetUpEnemySpawners();
		PlaceEnemies();
		PlacePods();
		foreach (WorldGridBlock room in m_rooms)
		{
			if (Random.Range(0, 100) < m_spec.m_oddsOfSpawningExplosiveObject)
			{
				Spawn(m_explosiveObject, room);
			}
		}
		PlacePickups();

		if (FindObjectOfType(typeof(AIController)) == null)
		{
			new GameObject("AIController").AddComponent<AIController>();
		}
		if (FindObjectOfType(typeof(CivilianController)) == null)
		{
			new GameObject("CivilianController").AddComponent<CivilianController>();
		}
	}

	void CloseFreeExits()
	{
		foreach (WorldGridBlock block in m_grid.m_blocks)
		{
			for (int e = 0; e < block.GetNumExits(); ++e)
			{
				bool connected = block.IsExitConnected(e);
				GameObject blocker = block.GetCustomExitBlocker(e);
				if (blocker != null && IsUnder(blocker.transform, block.transform))
				{
					// A blocker built into the block is shown only where nothing joins.
					blocker.SetActive(!connected);
				}
				else if (!connected)
				{
					GameObject prefab = blocker != null ? blocker : m_exitBlocker;
					if (prefab != null)
					{
						GameObject go = Instantiate(prefab, block.GetWorldSpaceExitPosition(e), Quaternion.LookRotation(block.GetExitDirectionVector(e))) as GameObject;
						go.transform.parent = block.transform;
					}
				}
			}
		}
	}

	static bool IsUnder(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Spawners face into the level through their block's join; each object to repair is attacked
	/// from all of them. The spawn pool gets the spec's spawn enemies that allow spawning.
	/// </summary>
	void SetUpEnemySpawners()
	{
		foreach (WorldGridBlock spawnBlock in m_grid.m_enemySpawnBlocks)
		{
			Vector3 direction = Vector3.forward;
			for (int e = 0; e < spawnBlock.GetNumExits(); ++e)
			{
				if (spawnBlock.IsExitConnected(e))
				{
					direction = spawnBlock.GetExitDirectionVector(e);
				}
			}
			foreach (EnemySpawner spawner in spawnBlock.GetComponentsInChildren<EnemySpawner>())
			{
				spawner.SetDirection(direction);
				foreach (RepairableObject repairable in m_grid.m_objectsToRepair)
				{
					repairable.AddSpawner(spawner, direction);
				}
			}
		}

		if (m_spec.m_spawnEnemies.Count > 0)
		{
			EnemySpawnPool pool = FindObjectOfType(typeof(EnemySpawnPool)) as EnemySpawnPool;
			if (pool == null)
			{
				pool = new GameObject("EnemySpawnPool").AddComponent<EnemySpawnPool>();
				pool.transform.parent = m_grid.transform;
			}
			foreach (EnemySpec enemy in m_spec.m_spawnEnemies)
			{
				if (enemy != null && enemy.m_allowSpawning)
				{
					pool.AddEnemyType(enemy.gameObject, m_numSpawnEnemiesPerType);
				}
			}
			pool.Randomise();
		}
	}

	/// <summary>
	/// Each room gets its maximum times the spec's coverage (up to its own cap) on free cells, of
	/// types drawn by their coverage; types not allowed in small rooms stay out of them.
	/// </summary>
	void PlaceEnemies()
	{
		EnemyUpdateController controller = EnemyUpdateController.Instance();
		if (controller == null)
		{
			controller = new GameObject("EnemyUpdateController").AddComponent<EnemyUpdateController>();
		}
		if (ZombieEnemyController.Instance() == null)
		{
			new GameObject("ZombieEnemyController").AddComponent<ZombieEnemyController>();
		}
		foreach (WorldGridBlock room in m_rooms)
		{
			int count = Mathf.Min(Mathf.RoundToInt(room.m_spec.m_maxNumEnemies * m_spec.m_enemyCoverage), room.GetOverridenMaxNumEnemies());
			for (int i = 0; i < count; ++i)
			{
				EnemySpec enemy = PickEnemyType(room.m_spec.m_isSmallRoom);
				Vector3 position;
				if (enemy == null || !TakeFreeCell(room, out position))
				{
					break;
				}
				controller.AddSpawnPoint(enemy.gameObject, position);
			}
		}
		controller.CreatePools();
		controller.CreateIntelDroppers(m_spec.m_numIntelDroppers);
		controller.Init(m_spec.m_timeBetweenRespawns, m_spec.m_maxNumRespawns, m_spec.m_difficultyScale);
	}

	EnemySpec PickEnemyType(bool isSmallRoom)
	{
		float total = 0.0f;
		foreach (LevelSpec.EnemyCreationSpec spec in m_spec.m_enemies)
		{
			if (spec.m_enemy != null && (!isSmallRoom || spec.m_enemy.m_allowInSmallRooms))
			{
				total += spec.m_coverage;
			}
		}
		float pick = Random.Range(0.0f, total);
		foreach (LevelSpec.EnemyCreationSpec spec in m_spec.m_enemies)
		{
			if (spec.m_enemy != null && (!isSmallRoom || spec.m_enemy.m_allowInSmallRooms))
			{
				pick -= spec.m_coverage;
				if (pick <= 0.0f)
				{
					return spec.m_enemy;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Pods go round the farthest rooms: all rooms at a spread of 1, only the farthest at 0, and
	/// no more than a room's m_maxNumZomPodsInRoom each. The pod controller is made after them,
	/// since it gathers the pods at Awake.
	/// </summary>
	void PlacePods()
	{
		if (m_zomPod != null && m_rooms.Count > 0)
		{
			int numRooms = Mathf.Clamp(Mathf.CeilToInt(m_spec.m_podSpread * m_rooms.Count), 1, m_rooms.Count);
			int[] placed = new int[numRooms];
			int roomIndex = 0;
			for (int pod = 0, misses = 0; pod < m_spec.m_numPodsToSpawn && misses < numRooms; roomIndex = (roomIndex + 1) % numRooms)
			{
				WorldGridBlock room = m_rooms[roomIndex];
				if (placed[roomIndex] < room.m_spec.m_maxNumZomPodsInRoom && Spawn(m_zomPod, room) != null)
				{
					placed[roomIndex]++;
					pod++;
					misses = 0;
				}
				else
				{
					misses++;
				}
			}
		}
		if (FindObjectOfType(typeof(ZomPodController)) == null)
		{
			new GameObject("ZomPodController").AddComponent<ZomPodController>();
		}
	}

	/// <summary>
	/// Pickups count themselves with the PickupController when they wake, and the mission boot makes
	/// that controller after the level is built, so the WorldGrid creates them once it exists.
	/// </summary>
	void PlacePickups()
	{
		List<GameObject> prefabs = new List<GameObject>();
		List<Vector3> positions = new List<Vector3>();
		foreach (LevelSpec.PickupCreationSpec pickup in m_spec.m_pickups)
		{
			for (int i = 0; i < pickup.m_numToCreate && pickup.m_prefab != null && m_rooms.Count > 0; ++i)
			{
				Vector3 position;
				if (TakeFreeCell(m_rooms[Random.Range(0, m_rooms.Count)], out position))
				{
					prefabs.Add(pickup.m_prefab);
					positions.Add(position);
				}
			}
		}
		m_grid.StartCoroutine(CreatePickups(prefabs, positions, m_grid.transform));
	}

	static IEnumerator CreatePickups(List<GameObject> prefabs, List<Vector3> positions, Transform parent)
	{
		while (PickupController.Instance() == null)
		{
			yield return 0;
		}
		for (int i = 0; i < prefabs.Count; ++i)
		{
			GameObject go = Instantiate(prefabs[i], positions[i], Quaternion.identity) as GameObject;
			go.transform.parent = parent;
		}
	}

	static void Shuffle<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}
}
