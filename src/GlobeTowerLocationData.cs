/*
 * Manages the single tower that can sit on a globe location. The tower is built from the
 * equipment's TowerEquipment prefab, parented here, and given this location and the shared
 * target-link list. Creation, removal and availability are announced through signals.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerLocationData : MonoBehaviour
{
    private GlobeLocationData m_location;

    private GlobeTowerData m_tower;
    private List<GlobeLocationLinkData> m_towerTargetlinks = new List<GlobeLocationLinkData>(4);

    void Awake()
    {
        m_location = gameObject.GetComponent<GlobeLocationData>();
    }

    /// <summary>
    /// Destroys the tower without sending OnTowerRemoved, unlike RemoveTower.
    /// </summary>
    public void Reset()
    {
        if (m_tower != null)
        {
            Destroy( m_tower.gameObject);
            // Destroy is deferred by Unity, so the field is cleared at once to make
            // HasTowerInstalled false immediately.
            m_tower = null;
        }
    }

    public bool HasTowerInstalled()
    {
        return m_tower != null;
    }

    public bool IsProtecting(GlobeLocationData location)
    {
        foreach (var link in m_towerTargetlinks)
        {
            if (link.GetLocationA() == location || link.GetLocationB() == location)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsProtecting(GlobeLocationLinkData linkToProtect)
    {
        foreach (var link in m_towerTargetlinks)
        {
            if (link == linkToProtect)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the highest spread from either end across all target links. Spreads of 0.3 and 0.7
    /// give 0.7, and no links give 0.
    /// </summary>
    public float GetMaxProtectedLinkInfection()
    {
        float maxInfectionLevel = 0;
        foreach (var link in m_towerTargetlinks)
        {
            maxInfectionLevel = Mathf.Max(maxInfectionLevel, link.GetSpreadFromA());
            maxInfectionLevel = Mathf.Max(maxInfectionLevel, link.GetSpreadFromB());
        }

        return maxInfectionLevel;
    }

    public void EnableLocation()
    {
        SigslotController.SendSignal("OnTowerAvailable", this);
    }

    public GlobeTowerData CreateTower(Equipment equipment)
    {
        var towerEquipemnt = equipment.GetComponent<TowerEquipment>();
        // Requires the equipment to carry a TowerEquipment component with a prefab that holds
        // GlobeTowerData.
        GameObject towerObj = Instantiate(towerEquipemnt.m_towerDataPrefab) as GameObject;

        towerObj.transform.parent = transform;
        towerObj.transform.localPosition = Vector3.zero;
        towerObj.transform.localRotation = Quaternion.identity;

        GlobeTowerData tower = towerObj.GetComponent<GlobeTowerData>();
        // The tower shares this location's m_towerTargetlinks list rather than a copy.
        tower.Init(equipment, m_location, m_towerTargetlinks);

        m_tower = tower;

        SigslotController.SendSignal("OnTowerCreated", m_tower);

        return tower;
    }

    public void RemoveTower()
    {
        // Listeners receive the current tower, which is null if none is installed.
        SigslotController.SendSignal("OnTowerRemoved", m_tower);
       
        if (m_tower != null)
        {
            Destroy(m_tower.gameObject);
            m_tower = null;
        }
    }

    public void AddTowerTargetLink(GlobeLocationLinkData link)
    {
        m_towerTargetlinks.Add(link);
    }

    public List<GlobeLocationLinkData> GetTargetLinks()
    {
        return m_towerTargetlinks;
    }

    public GlobeTowerData GetTower()
    {
        return m_tower;
    }

    public int GetLocationID()
    {
        return m_location.GetID();
    }

    public Quaternion GetCoords()
    {
        return m_location.GetCoords();
    }
}
