using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One pool of explosion effects per explosion prefab, shared by everything that explodes in a
/// mission. Finished effects (ones that switched themselves off) go back to their pool each frame.
/// </summary>
public class ExplosionPoolController : MonoBehaviour
{
	const int c_poolSize = 4;

	Dictionary<string, GameObjectPool> m_pools = new Dictionary<string, GameObjectPool>();

	static ExplosionPoolController g_instance = null;
	public static ExplosionPoolController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Returns the id to pass to Create; objects using the same prefab share its pool.
	/// </summary>
	public string CreatePool(GameObject explosionPrefab)
	{
		string id = explosionPrefab.name;
		if (!m_pools.ContainsKey(id))
		{
			m_pools[id] = new GameObjectPool(explosionPrefab, transform, c_poolSize, true);
		}
		return id;
	}

	/// <summary>
	/// Null for an id that no pool was made for.
	/// </summary>
	public GameObject Create(string id, Vector3 position, Quaternion rotation)
	{
		GameObjectPool pool;
		if (id == null || !m_pools.TryGetValue(id, out pool))
		{
			return null;
		}
		return pool.Instantiate(position, rotation);
	}

	void Update()
	{
		foreach (GameObjectPool pool in m_pools.Values)
		{
			pool.ReturnDisabledToPool();
		}
	}
}
