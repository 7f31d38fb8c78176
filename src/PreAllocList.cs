using System.Collections.Generic;

/// <summary>
/// A list whose items are allocated up front and reused: CreateNew hands out a spare item (its
/// fields keep their old values) and RemoveAt and Clear put items back as spares.
/// </summary>
public class PreAllocList<T> where T : class, new()
{
	List<T> m_items;
	Stack<T> m_spare;

	public PreAllocList(int capacity)
	{
		m_items = new List<T>(capacity);
		m_spare = new Stack<T>(capacity);
		for (int i = 0; i < capacity; ++i)
		{
			m_spare.Push(new T());
		}
	}

	public int Count
	{
		get { return m_items.Count; }
	}

	public T this[int index]
	{
		get { return m_items[index]; }
	}

	/// <summary>
	/// Adds a spare item at the end and returns it; a new one is made when none is spare.
	/// </summary>
	public T CreateNew()
	{
		T item = m_spare.Count > 0 ? m_spare.Pop() : new T();
		m_items.Add(item);
		return item;
	}

	public void RemoveAt(int index)
	{
		m_spare.Push(m_items[index]);
		m_items.RemoveAt(index);
	}

	public void Clear()
	{
		foreach (T item in m_items)
		{
			m_spare.Push(item);
		}
		m_items.Clear();
	}
}
