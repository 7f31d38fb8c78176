using UnityEngine;

/// <summary>
/// Sends a serialise message to every child of a transform, each inside a table named after the
/// child, so the children's keys don't clash.
/// </summary>
public static class SerialiseHierarchy
{
	public static void SerialiseChildren(Transform parent, HashTableSerialiser serialiser, string message, bool recursive)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform child = parent.GetChild(i);
			serialiser.Push(child.name);
			child.gameObject.SendMessage(message, serialiser, SendMessageOptions.DontRequireReceiver);
			if (recursive)
			{
				SerialiseChildren(child, serialiser, message, true);
			}
			serialiser.Pop();
		}
	}
}
