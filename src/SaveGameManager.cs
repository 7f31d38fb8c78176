using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Campaign save slots: each save is one file under Application.persistentDataPath/SaveGames
/// holding a descriptor and the data root's children written through OnSerialise. There is at
/// most one autosave and one checkpoint slot, each replaced by the next one; manual saves always
/// make a new slot. Slots are listed newest first.
/// </summary>
public class SaveGameManager : MonoBehaviour
{
	public class Descriptor
	{
		public int m_uid;
		public string m_desc;
		public DateTime m_date;
		public bool isAutoSave;
		public bool isCheckpoint;
		public GameStateDataController.eMetaGameState m_metaGameState;
	}

	private static SaveGameManager g_instance = null;

	private List<Descriptor> m_slots = new List<Descriptor>();
	private bool m_savingDisabled = false;

	public static SaveGameManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		Refresh();
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void DisableSaving()
	{
		m_savingDisabled = true;
	}

	/// <summary>
	/// Rereads the slot list from disk. An unreadable file is still listed, by its file name and
	/// time, so that loading it fails and the player can delete it.
	/// </summary>
	public void Refresh()
	{
		m_slots.Clear();
		string folder = GetFolder();
		if (Directory.Exists(folder))
		{
			foreach (string path in Directory.GetFiles(folder, "*.sav"))
			{
				int uid;
				if (int.TryParse(Path.GetFileNameWithoutExtension(path), out uid))
				{
					try
					{
						m_slots.Add(ReadDescriptor(HashTableJson.Read(path)));
					}
					catch (Exception e)
					{
						Debug.LogWarning("Unreadable save " + path + ": " + e.Message);
						Descriptor slot = new Descriptor();
						slot.m_uid = uid;
						slot.m_desc = "Save " + uid;
						slot.m_date = File.GetLastWriteTimeUtc(path);
						m_slots.Add(slot);
					}
				}
			}
		}
		m_slots.Sort((a, b) => (a.m_date != b.m_date) ? b.m_date.CompareTo(a.m_date) : b.m_uid.CompareTo(a.m_uid));
	}

	public int GetNumSlots()
	{
		return m_slots.Count;
	}

	public Descriptor GetSlotDescriptorByIndex(int index)
	{
		return m_slots[index];
	}

	/// <summary>
	/// An empty description is replaced by a made-up one.
	/// </summary>
	public bool ManualSave(string desc)
	{
		int uid = GetNextUID();
		return Save(uid, string.IsNullOrEmpty(desc) ? "Save " + uid : desc, false, false);
	}

	public void AutoSave()
	{
		Descriptor old = m_slots.Find(a => a.isAutoSave);
		Save((old != null) ? old.m_uid : GetNextUID(), "AutoSave", true, false);
	}

	public void CheckpointSave()
	{
		Descriptor old = m_slots.Find(a => a.isCheckpoint);
		Save((old != null) ? old.m_uid : GetNextUID(), "Checkpoint", false, true);
	}

	/// <summary>
	/// Rebuilds the data classes from the slot, then tells them with the OnProfileUpdated message
	/// and signal. False when the slot is missing or unreadable.
	/// </summary>
	public bool Load(int uid)
	{
		GameObject root = GetDataRoot();
		if (root == null)
		{
			return false;
		}
		try
		{
			Hashtable file = HashTableJson.Read(GetPath(uid));
			Hashtable data = (file != null) ? file["data"] as Hashtable : null;
			if (data == null)
			{
				return false;
			}
			SerialiseRoot(root, new HashTableReader(data));
		}
		catch (Exception e)
		{
			Debug.LogWarning("Failed to load save " + uid + ": " + e.Message);
			return false;
		}
		root.BroadcastMessage("OnProfileUpdated", SendMessageOptions.DontRequireReceiver);
		SigslotController.SendSignal("OnProfileUpdated");
		return true;
	}

	public bool Delete(int uid)
	{
		m_slots.RemoveAll(a => a.m_uid == uid);
		try
		{
			string path = GetPath(uid);
			if (!File.Exists(path))
			{
				return false;
			}
			File.Delete(path);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Failed to delete save " + uid + ": " + e.Message);
			return false;
		}
	}

	private bool Save(int uid, string desc, bool isAutoSave, bool isCheckpoint)
	{
		GameObject root = GetDataRoot();
		if (m_savingDisabled || root == null)
		{
			return false;
		}
		Descriptor slot = new Descriptor();
		slot.m_uid = uid;
		slot.m_desc = desc;
		slot.m_date = DateTime.UtcNow;
		slot.isAutoSave = isAutoSave;
		slot.isCheckpoint = isCheckpoint;
		if (GameStateDataController.Instance() != null)
		{
			slot.m_metaGameState = GameStateDataController.Instance().GetMetaGameState();
		}
		try
		{
			HashTableWriter writer = new HashTableWriter();
			SerialiseRoot(root, writer);
			Hashtable file = new Hashtable();
			file["uid"] = slot.m_uid;
			file["desc"] = slot.m_desc;
			file["date"] = slot.m_date.ToString("o", CultureInfo.InvariantCulture);
			file["autoSave"] = slot.isAutoSave;
			file["checkpoint"] = slot.isCheckpoint;
			file["state"] = (int)slot.m_metaGameState;
			file["data"] = writer.GetHashtable();
			Directory.CreateDirectory(GetFolder());
			HashTableJson.Write(GetPath(uid), file);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Failed to save " + uid + ": " + e.Message);
			return false;
		}
		m_slots.RemoveAll(a => a.m_uid == uid);
		m_slots.Insert(0, slot);
		return true;
	}

	/// <summary>
	/// Each child of the data root serialises inside a table named after it.
	/// </summary>
	private static void SerialiseRoot(GameObject root, HashTableSerialiser serialiser)
	{
		Transform rootTransform = root.transform;
		for (int i = 0; i < rootTransform.childCount; ++i)
		{
			Transform child = rootTransform.GetChild(i);
			serialiser.Push(child.name);
			child.gameObject.SendMessage("OnSerialise", serialiser, SendMessageOptions.DontRequireReceiver);
			serialiser.Pop();
		}
	}

	private static Descriptor ReadDescriptor(Hashtable file)
	{
		Descriptor slot = new Descriptor();
		slot.m_uid = Convert.ToInt32(file["uid"], CultureInfo.InvariantCulture);
		slot.m_desc = file["desc"] as string;
		slot.m_date = DateTime.Parse((string)file["date"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		slot.isAutoSave = Convert.ToBoolean(file["autoSave"], CultureInfo.InvariantCulture);
		slot.isCheckpoint = Convert.ToBoolean(file["checkpoint"], CultureInfo.InvariantCulture);
		slot.m_metaGameState = (GameStateDataController.eMetaGameState)Convert.ToInt32(file["state"], CultureInfo.InvariantCulture);
		return slot;
	}

	private static GameObject GetDataRoot()
	{
		return (ExtractionData.Instance() != null) ? ExtractionData.Instance().gameObject : null;
	}

	/// <summary>
	/// One more than the highest uid among the slot files, readable or not.
	/// </summary>
	private static int GetNextUID()
	{
		int uid = 0;
		if (Directory.Exists(GetFolder()))
		{
			foreach (string path in Directory.GetFiles(GetFolder(), "*.sav"))
			{
				int used;
				if (int.TryParse(Path.GetFileNameWithoutExtension(path), out used))
				{
					uid = Mathf.Max(uid, used + 1);
				}
			}
		}
		return uid;
	}

	private static string GetFolder()
	{
		return Path.Combine(Application.persistentDataPath, "SaveGames");
	}

	private static string GetPath(int uid)
	{
		return Path.Combine(GetFolder(), uid + ".sav");
	}
}
