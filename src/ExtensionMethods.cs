using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods on List&lt;T&gt;. Picks use UnityEngine.Random; none of them accept an empty list
/// except GetMax and GetMin, which return default(T).
/// </summary>
public static class ListExtensions
{
	public static T GetRandomElement<T>(this List<T> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T PopRandomElement<T>(this List<T> list)
	{
		int index = UnityEngine.Random.Range(0, list.Count);
		T element = list[index];
		list.RemoveAt(index);
		return element;
	}

	public static T PopFront<T>(this List<T> list)
	{
		T element = list[0];
		list.RemoveAt(0);
		return element;
	}

	/// <summary>
	/// Stable sort by the key, smallest first; equal keys keep their order.
	/// </summary>
	public static void SortAscending<T>(this List<T> list, Func<T, IComparable> key)
	{
		List<KeyValuePair<IComparable, int>> keys = new List<KeyValuePair<IComparable, int>>(list.Count);
		for (int i = 0; i < list.Count; ++i)
		{
			keys.Add(new KeyValuePair<IComparable, int>(key(list[i]), i));
		}
		keys.Sort((a, b) =>
		{
			int order = a.Key.CompareTo(b.Key);
			return order != 0 ? order : a.Value.CompareTo(b.Value);
		});
		List<T> sorted = new List<T>(list.Count);
		foreach (KeyValuePair<IComparable, int> k in keys)
		{
			sorted.Add(list[k.Value]);
		}
		list.Clear();
		list.AddRange(sorted);
	}

	/// <summary>
	/// The element with the largest key; the first one on a tie.
	/// </summary>
	public static T GetMax<T>(this List<T> list, Func<T, float> key)
	{
		T best = default(T);
		float bestKey = float.NegativeInfinity;
		for (int i = 0; i < list.Count; ++i)
		{
			float k = key(list[i]);
			if (i == 0 || k > bestKey)
			{
				best = list[i];
				bestKey = k;
			}
		}
		return best;
	}

	/// <summary>
	/// The element with the smallest key; the first one on a tie.
	/// </summary>
	public static T GetMin<T>(this List<T> list, Func<T, float> key)
	{
		T best = default(T);
		float bestKey = float.PositiveInfinity;
		for (int i = 0; i < list.Count; ++i)
		{
			float k = key(list[i]);
			if (i == 0 || k < bestKey)
			{
				best = list[i];
				bestKey = k;
			}
		}
		return best;
	}
}

public static class TransformExtensions
{
	public static T GetChildComponent<T>(this Transform t, string childName, bool includeInactive = false) where T : Component
	{
		return GameObjectUtils.GetChildComponent<T>(t, childName, includeInactive);
	}

	public static T FindComponentInParents<T>(this Transform t) where T : Component
	{
		return GameObjectUtils.FindComponentInParents<T>(t);
	}

	/// <summary>
	/// True when other is this transform or lies anywhere below it.
	/// </summary>
	public static bool IsSameOrParentOf(this Transform t, Transform other)
	{
		for (; other != null; other = other.parent)
		{
			if (other == t)
			{
				return true;
			}
		}
		return false;
	}
}

public static class FloatExtensions
{
	public static float SecondsToHours(this float seconds)
	{
		return MathUtils.SecondsToHours(seconds);
	}

	public static float HoursToSeconds(this float hours)
	{
		return MathUtils.HoursToSeconds(hours);
	}
}
