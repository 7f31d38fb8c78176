using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a clean engine with its own data folder, as a fresh player would.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_dataPath;

	protected GameTest()
	{
		m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_dataPath);
		Engine.Reset();
		UICamera.ignoreInput = false;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(m_dataPath))
		{
			Directory.Delete(m_dataPath, true);
		}
	}

	/// <summary>A GameObject with the given script on it, as a scene would hold it.</summary>
	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	/// <summary>A named child under a parent, as a prefab would hold it.</summary>
	protected static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
