using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads or writes named values in a tree of Hashtables, so one OnSerialise body serves both
/// directions. Push and Pop enter and leave a named child table. On read a missing key leaves the
/// value as it was, and a missing child table is entered as an empty one (Push returns false), so
/// the Pop that follows stays matched; an unmatched Pop is ignored.
/// </summary>
public abstract class HashTableSerialiser
{
	public delegate object ReadObjectDelegate(object obj);
	public delegate object WriteObjectDelegate(object obj);

	protected Hashtable m_root;
	private Hashtable m_current;
	private Stack<Hashtable> m_parents = new Stack<Hashtable>();

	protected HashTableSerialiser(Hashtable root)
	{
		m_root = (root != null) ? root : new Hashtable();
		m_current = m_root;
	}

	public abstract bool IsReading();

	public bool IsWriting()
	{
		return !IsReading();
	}

	public bool Push(string key)
	{
		Hashtable child = m_current[key] as Hashtable;
		bool found = (child != null);
		if (!found)
		{
			child = new Hashtable();
			if (IsWriting())
			{
				m_current[key] = child;
			}
		}
		m_parents.Push(m_current);
		m_current = child;
		return found || IsWriting();
	}

	public void Pop()
	{
		if (m_parents.Count > 0)
		{
			m_current = m_parents.Pop();
		}
	}

	public void Serialise(string key, ref int value)
	{
		object stored = Exchange(key, value);
		if (stored != null)
		{
			value = Convert.ToInt32(stored, CultureInfo.InvariantCulture);
		}
	}

	public void Serialise(string key, ref float value)
	{
		object stored = Exchange(key, value);
		if (stored != null)
		{
			value = Convert.ToSingle(stored, CultureInfo.InvariantCulture);
		}
	}

	public void Serialise(string key, ref double value)
	{
		object stored = Exchange(key, value);
		if (stored != null)
		{
			value = Convert.ToDouble(stored, CultureInfo.InvariantCulture);
		}
	}

	public void Serialise(string key, ref bool value)
	{
		object stored = Exchange(key, value);
		if (stored != null)
		{
			value = Convert.ToBoolean(stored, CultureInfo.InvariantCulture);
		}
	}

	public void Serialise(string key, ref string value)
	{
		if (IsWriting())
		{
			m_current[key] = value;
		}
		else if (m_current.ContainsKey(key))
		{
			object stored = m_current[key];
			value = (stored != null) ? stored.ToString() : null;
		}
	}

	public void Serialise(string key, ref Vector3 value)
	{
		float[] v = ToFloats(Exchange(key, new float[] { value.x, value.y, value.z }));
		if (v != null && v.Length == 3)
		{
			value = new Vector3(v[0], v[1], v[2]);
		}
	}

	public void Serialise(string key, ref Quaternion value)
	{
		float[] v = ToFloats(Exchange(key, new float[] { value.x, value.y, value.z, value.w }));
		if (v != null && v.Length == 4)
		{
			value = new Quaternion(v[0], v[1], v[2], v[3]);
		}
	}

	public void Serialise(string key, ref int[] value)
	{
		IList stored = Exchange(key, (value != null) ? (int[])value.Clone() : null) as IList;
		if (stored != null)
		{
			value = new int[stored.Count];
			for (int i = 0; i < stored.Count; ++i)
			{
				value[i] = Convert.ToInt32(stored[i], CultureInfo.InvariantCulture);
			}
		}
	}

	public void Serialise(string key, ref float[] value)
	{
		float[] stored = ToFloats(Exchange(key, (value != null) ? (float[])value.Clone() : null));
		if (stored != null)
		{
			value = stored;
		}
	}

	public void Serialise(string key, ref string[] value)
	{
		IList stored = Exchange(key, (value != null) ? (string[])value.Clone() : null) as IList;
		if (stored != null)
		{
			value = new string[stored.Count];
			for (int i = 0; i < stored.Count; ++i)
			{
				value[i] = (stored[i] != null) ? stored[i].ToString() : null;
			}
		}
	}

	/// <summary>
	/// Enums are kept as their int value; the caller casts the result back.
	/// </summary>
	public int SerialiseEnum(string key, Enum value)
	{
		int result = Convert.ToInt32(value, CultureInfo.InvariantCulture);
		Serialise(key, ref result);
		return result;
	}

	/// <summary>
	/// Each item is kept as what write returns (a Hashtable) and rebuilt on read by read; a missing
	/// list on read gives back the list passed in.
	/// </summary>
	public List<T> SerialiseList<T>(string key, List<T> list, ReadObjectDelegate read, WriteObjectDelegate write)
	{
		if (IsWriting())
		{
			ArrayList items = new ArrayList();
			if (list != null)
			{
				foreach (T item in list)
				{
					items.Add(write(item));
				}
			}
			m_current[key] = items;
			return list;
		}
		IList stored = m_current[key] as IList;
		if (stored == null)
		{
			return list;
		}
		List<T> result = new List<T>(stored.Count);
		foreach (object item in stored)
		{
			result.Add((T)read(item));
		}
		return result;
	}

	/// <summary>
	/// Writes the value and returns null, or returns the stored value (null if absent) on read.
	/// </summary>
	private object Exchange(string key, object value)
	{
		if (IsWriting())
		{
			m_current[key] = value;
			return null;
		}
		return m_current[key];
	}

	private static float[] ToFloats(object stored)
	{
		IList list = stored as IList;
		if (list == null)
		{
			return null;
		}
		float[] result = new float[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			result[i] = Convert.ToSingle(list[i], CultureInfo.InvariantCulture);
		}
		return result;
	}
}
