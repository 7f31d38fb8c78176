using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Player profiles by slot: the name, language and notification setting of each are kept in
/// Application.persistentDataPath/Profile(slot).json. Slot 0 is the current profile. Without a
/// profile the name is empty, the language English and notifications on.
/// </summary>
public class ProfileManager : MonoBehaviour
{
	private const int CURRENT_SLOT = 0;

	private static ProfileManager g_instance = null;

	private bool m_savingDisabled = false;

	public static ProfileManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// Leaves the stored profiles untouched from now on.
	/// </summary>
	public void DisableSaving()
	{
		m_savingDisabled = true;
	}

	public bool ProfileExists(int slot)
	{
		return File.Exists(GetPath(slot));
	}

	public string GetPlayerName(int slot = CURRENT_SLOT)
	{
		object name = GetValue(slot, "name");
		return (name != null) ? name.ToString() : string.Empty;
	}

	public string GetLanguage()
	{
		object language = GetValue(CURRENT_SLOT, "language");
		return (language != null) ? language.ToString() : "English";
	}

	public bool GetNotificationsEnabled()
	{
		object enabled = GetValue(CURRENT_SLOT, "notifications");
		return (enabled != null) ? Convert.ToBoolean(enabled, CultureInfo.InvariantCulture) : true;
	}

	public void Delete(int slot)
	{
		if (!m_savingDisabled && ProfileExists(slot))
		{
			File.Delete(GetPath(slot));
		}
	}

	private object GetValue(int slot, string key)
	{
		if (!ProfileExists(slot))
		{
			return null;
		}
		try
		{
			Hashtable profile = HashTableJson.Read(GetPath(slot));
			return (profile != null) ? profile[key] : null;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Unreadable profile " + slot + ": " + e.Message);
			return null;
		}
	}

	private static string GetPath(int slot)
	{
		return Path.Combine(Application.persistentDataPath, "Profile" + slot + ".json");
	}
}
