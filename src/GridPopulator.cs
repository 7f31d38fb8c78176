using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills its grid with one m_itemPrefab copy per item, named "0", "1", ..., and sends each
/// OnInitItem(item). Items are reused by name; a null or empty list leaves the grid empty.
/// </summary>
public class GridPopulator : MonoBehaviour
{
	public GameObject m_itemPrefab;
	/// <summary>
	/// When not set, the first SRUIGrid under this object, else one added to it.
	/// </summary>
	public SRUIGrid m_grid;

	public SRUIGrid GetGrid()
	{
		if (m_grid == null)
		{
			m_grid = GetComponentInChildren<SRUIGrid>();
			if (m_grid == null)
			{
				m_grid = gameObject.AddComponent<SRUIGrid>();
			}
		}
		return m_grid;
	}

	public void Populate(object[] items)
	{
		SRUIGrid grid = GetGrid();
		int count = items != null ? items.Length : 0;

		// Extra items are detached first, so FindChild in OnInitItem only meets the new list.
		List<Transform> extra = new List<Transform>();
		foreach (Transform child in grid.transform)
		{
			int index;
			if (int.TryParse(child.name, out index) && index >= count)
			{
				extra.Add(child);
			}
		}
		foreach (Transform child in extra)
		{
			child.parent = null;
			Destroy(child.gameObject);
		}

		Transform[] itemTransforms = new Transform[count];
		for (int i = 0; i < count; ++i)
		{
			Transform item = grid.transform.Find(i.ToString());
			if (item == null)
			{
				GameObject itemObject = Instantiate(m_itemPrefab) as GameObject;
				item = itemObject.transform;
				item.name = i.ToString();
				item.parent = grid.transform;
				item.localPosition = Vector3.zero;
				item.localRotation = Quaternion.identity;
				item.localScale = m_itemPrefab.transform.localScale;
			}
			item.gameObject.SetActive(true);
			itemTransforms[i] = item;
		}

		for (int i = 0; i < count; ++i)
		{
			itemTransforms[i].gameObject.SendMessage("OnInitItem", items[i], SendMessageOptions.DontRequireReceiver);
		}

		grid.Reposition();
	}
}
