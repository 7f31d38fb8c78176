/*
 * Holds the runtime record for a placed tower: its equipment, the location's ID and coordinates
 * taken at Init, and the links it covers.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerData : MonoBehaviour
{
    private Equipment m_equipment;
    private Quaternion m_coords = Quaternion.identity;
    private int m_locationID = -1;
    private List<GlobeLocationLinkData> m_targetLinks;

    public string m_mapObjectName = string.Empty;

    /// <summary>
    /// Stores the list reference it is given, so links added to that list later are seen here too.
    /// The coordinates and ID are copied once.
    /// </summary>
    public void Init(Equipment equipment, GlobeLocationData location, List<GlobeLocationLinkData> targetLinks )
    {
        m_equipment = equipment;
        m_coords = location.GetCoords();
        m_locationID = location.GetID();
        m_targetLinks = targetLinks;
    }

    public void Serialise(HashTableSerialiser profile)
    {
        // Every component on this GameObject with an OnSerialiseTower method, such as the health
        // data, saves or loads its own fields with this profile.
        SendMessage("OnSerialiseTower", profile, SendMessageOptions.DontRequireReceiver);
    }

    public int GetLocationID()
    {
        return m_locationID;
    }

    public Quaternion GetCoords()
    {
        return m_coords;
    }

    public string GetModelName()
    {
        return m_mapObjectName;
    }

    /// <summary>
    /// The equipment's object name serves as its ID.
    /// </summary>
    public string GetEquipmentID()
    {
        return m_equipment.name;
    }

    public int GetSellingPrice()
    {
        return m_equipment.GetSellingPrice();
    }

    public List<GlobeLocationLinkData> GetTargetLinks()
    {
        return m_targetLinks;
    }

    public bool IsProtectingLink(int id)
    {
        foreach (var link in m_targetLinks)
        {
            if (link.GetID() == id)
            {
                return true;
            }
        }
        return false;
    }
}
