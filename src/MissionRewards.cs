/*
 * Describes what a mission pays out: credits, research points, a list of equipment instances to
 * unlock and an equipment-unlock ID. SetRewards fills the values and re-arms
 * AwardInventoryUnlocks, which adds each unlock's instance count to the matching equipment in
 * EquipmentDatabase once. Serialise saves credits, research points and the unlock list, but not
 * the awarded flag or m_equipmentUnlock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class MissionRewards
{
    private int m_credits;

    [Serializable]
    public class InventoryUnlock
    {
        public string m_equipID = string.Empty;
        /// <summary>
        /// The default is one instance when an unlock is built with the parameterless constructor,
        /// which Read uses before loading fields.
        /// </summary>
        public int m_instances = 1;

        public InventoryUnlock(string equipID, int instances)
        {
            m_equipID = equipID;
            m_instances = instances;
        }

        public InventoryUnlock()
        {
        }

        /// <summary>
        /// Read and Write both go through Serialise, so saved keys and loaded keys always match.
        /// </summary>
        public static InventoryUnlock Read(object obj)
        {
            HashTableReader profile = new HashTableReader(obj as Hashtable);
            InventoryUnlock unlock = new InventoryUnlock();
            unlock.Serialise(profile);
            return unlock;
        }

        public void Serialise(HashTableSerialiser profile)
        {
            profile.Serialise("m_equipID", ref m_equipID);
            profile.Serialise("m_instances", ref m_instances);
        }

        public static object Write(object obj)
        {
            HashTableWriter profile = new HashTableWriter();
            ((InventoryUnlock) obj).Serialise(profile);
            return profile.GetHashtable();
        }
    }

    private List<InventoryUnlock> m_inventoryUnlocks = new List<InventoryUnlock>(4);
    /// <summary>
    /// This flag makes AwardInventoryUnlocks grant the current unlocks only once per SetRewards
    /// call.
    /// </summary>
    private bool m_inventoryUnlocksRewarded;
    public string m_equipmentUnlock = string.Empty;
    private int m_researchPoints;

    public void AwardInventoryUnlocks()
    {
        // A second call only logs an error and grants nothing.
        if (m_inventoryUnlocksRewarded)
        {
            Debug.LogError("Inventory unlocks already rewarded");
        }
        else
        {
            // The flag is set before the loop, so if granting fails partway through, a later call
            // will not retry it.
            m_inventoryUnlocksRewarded = true;
            EquipmentDatabase database = EquipmentDatabase.Instance();
            foreach (InventoryUnlock unlock in m_inventoryUnlocks)
            {
                Equipment equipment = database.FindEquipment(unlock.m_equipID);
                
                equipment.AddAvailableInstances(unlock.m_instances);
            }
        }
    }

    public int GetCredits()
    {
        return m_credits;
    }

    public List<InventoryUnlock> GetInventoryUnlocks()
    {
        return m_inventoryUnlocks;
    }

    public int GetResearchPoints()
    {
        return m_researchPoints;
    }

    public bool HasRewards()
    {
        // Any one of credits, research points, an equipment unlock or at least one inventory
        // unlock counts as a reward. For example, 0 credits, 0 research and one inventory unlock
        // returns true.
        return (((this.m_credits > 0) || (this.m_researchPoints > 0)) || this.IsUnlockMission() || (this.m_inventoryUnlocks.Count > 0));
    }

    public bool IsUnlockMission()
    {
        // This uses string inequality, so a null m_equipmentUnlock also counts as an unlock
        // mission.
        return (this.m_equipmentUnlock != string.Empty);
    }

    public void Serialise(HashTableSerialiser serialiser)
    {
        serialiser.Serialise("m_researchPoints", ref m_researchPoints);
        serialiser.Serialise("m_credits", ref m_credits);
        m_inventoryUnlocks = serialiser.SerialiseList<InventoryUnlock>("m_inventoryUnlocks", m_inventoryUnlocks, new HashTableSerialiser.ReadObjectDelegate(InventoryUnlock.Read), new HashTableSerialiser.WriteObjectDelegate(InventoryUnlock.Write));
    }

    public void SetRewards(int credits, int research, List<InventoryUnlock> inventoryUnlocks)
    {
        m_credits = credits;
        m_researchPoints = research;
        // The caller's list is copied into the existing one, so later changes to the caller's list
        // do not alter these rewards. Passing null leaves the list empty.
        m_inventoryUnlocks.Clear();
        if (inventoryUnlocks != null)
        {
            m_inventoryUnlocks.AddRange(inventoryUnlocks);
        }
        // Clearing the flag allows the new unlocks to be awarded.
        m_inventoryUnlocksRewarded = false;
    }
}
