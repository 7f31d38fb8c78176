/*
 * Moves the engine's quality level one step at a time and reports the current level's name, while
 * the two switches are plain stored flags that are set and read through the shared instance.
 */
using UnityEngine;

/// <summary>
/// The quality options: steps the engine's quality level and holds the v-sync and automatic
/// quality switches.
/// </summary>
public class QualitySettingsManager : MonoBehaviour
{
	private static QualitySettingsManager g_instance = null;

	public bool VSyncEnabled { get; set; }

	public bool AutoQualityEnabled { get; set; }

	public static QualitySettingsManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying a duplicate keeps the live
		// one.
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void IncreaseQualityLevel(bool applyExpensiveChanges)
	{
		QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() + 1, applyExpensiveChanges);
	}

	public void DecreaseQualityLevel(bool applyExpensiveChanges)
	{
		QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel() - 1, applyExpensiveChanges);
	}

	public string GetQualityLevel()
	{
		// The current level index selects its display name from the engine's quality names.
		return QualitySettings.names[QualitySettings.GetQualityLevel()];
	}
}
