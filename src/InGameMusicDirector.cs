using UnityEngine;

/// <summary>
/// The mission's music intensity; created on first use and gone with the mission's scene.
/// </summary>
public class InGameMusicDirector : MonoBehaviour
{
	private static InGameMusicDirector g_instance = null;

	public static InGameMusicDirector Instance()
	{
		if (g_instance == null)
		{
			g_instance = new GameObject("InGameMusicDirector").AddComponent<InGameMusicDirector>();
		}
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void ForceHighIntensity()
	{
		if (MusicManager.Instance() != null)
		{
			MusicManager.Instance().OnInGameHighIntenisty(1f);
		}
	}
}
