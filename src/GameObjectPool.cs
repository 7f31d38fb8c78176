using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fixed set of inactive copies of a prefab, handed out and taken back instead of instantiating
/// and destroying. A pool that may grow makes a new copy when all are in use; one that may not
/// returns null then.
/// </summary>
public class GameObjectPool
{
	GameObject m_prefab;
	Transform m_parent;
	bool m_canGrow;
	List<GameObject> m_free = new List<GameObject>();
	List<GameObject> m_inUse = new List<GameObject>();

	public GameObjectPool(GameObject prefab, Transform parent, int size, bool canGrow)
	{
		m_prefab = prefab;
		m_parent = parent;
		m_canGrow = canGrow;
		for (int i = 0; i < size; ++i)
		{
			m_free.Add(CreateCopy());
		}
	}

	GameObject CreateCopy()
	{
		GameObject copy = Object.Instantiate(m_prefab) as GameObject;
		copy.SetActive(false);
		copy.transform.parent = m_parent;
		return copy;
	}

	/// <summary>
	/// Activates a free copy under parent, at a position and rotation local to it.
	/// </summary>
	public GameObject Instantiate(Transform parent, Vector3 localPosition, Quaternion localRotation)
	{
		GameObject go = Take();
		if (go != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = localPosition;
			go.transform.localRotation = localRotation;
			go.SetActive(true);
		}
		return go;
	}

	public GameObject Instantiate(Vector3 position, Quaternion rotation)
	{
		GameObject go = Take();
		if (go != null)
		{
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.SetActive(true);
		}
		return go;
	}

	public GameObject Instantiate()
	{
		GameObject go = Take();
		if (go != null)
		{
			go.SetActive(true);
		}
		return go;
	}

	GameObject Take()
	{
		// Copies destroyed from outside are dropped.
		m_free.RemoveAll(go => go == null);
		GameObject taken = null;
		if (m_free.Count > 0)
		{
			taken = m_free[m_free.Count - 1];
			m_free.RemoveAt(m_free.Count - 1);
		}
		else if (m_canGrow)
		{
			taken = CreateCopy();
		}
		if (taken != null)
		{
			m_inUse.Add(taken);
		}
		return taken;
	}

	public void ReturnToPool(GameObject go)
	{
		if (m_inUse.Remove(go))
		{
			go.SetActive(false);
			go.transform.parent = m_parent;
			m_free.Add(go);
		}
	}

	/// <summary>
	/// Takes back every copy in use that has switched itself off (a finished effect, say).
	/// </summary>
	public void ReturnDisabledToPool()
	{
		for (int i = m_inUse.Count - 1; i >= 0; --i)
		{
			GameObject go = m_inUse[i];
			if (go == null)
			{
				m_inUse.RemoveAt(i);
			}
			else if (!go.activeSelf)
			{
				ReturnToPool(go);
			}
		}
	}

	public void ReturnAllToPool()
	{
		for (int i = m_inUse.Count - 1; i >= 0; --i)
		{
			if (m_inUse[i] == null)
			{
				m_inUse.RemoveAt(i);
			}
			else
			{
				ReturnToPool(m_inUse[i]);
			}
		}
	}
}
