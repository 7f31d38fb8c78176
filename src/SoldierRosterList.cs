/*
 * Builds the soldier list shown on the roster. Refresh sorts every roster soldier into one of four
 * buckets, picks a tab when none is given, updates the filter tabs and counts, fills the grid with
 * the chosen bucket and notifies the screen. The selection is held here. Init clears it so the
 * first soldier of the shown bucket is picked. OnSoldierSelected changes it and tells both the
 * screen and the grid items.
 */
using System.Collections.Generic;
using UnityEngine;

class SoldierRosterList : MonoBehaviour
{
    public enum eFilter
    {
        AVAILABLE,
        AT_OUTPOST,
        ON_MISSION,
        RECRUITS,
        /// <summary>
        /// NUM is the bucket count and, when passed to Init, means choose the tab automatically.
        /// </summary>
        NUM
    };

    public SoldierRosterFilterWidget m_filterTabs;

    GridPopulator m_populator;
    SoldierData m_selectedSoldier;

    eFilter m_filter;
    List<SoldierData>[] m_sortedSoldiers = new List<SoldierData>[(int)eFilter.NUM];

    void Awake()
    {
        m_populator = gameObject.GetComponent<GridPopulator>();

        for (int i = 0; i < m_sortedSoldiers.Length; ++i)
        {
            // Lists are created once and cleared on each refresh; 16 is only a starting capacity.
            m_sortedSoldiers[i] = new List<SoldierData>(16);
        }
    }

    public void Init(eFilter filter)
    {
        m_selectedSoldier = null;
        Refresh(filter);
    }

    public void Refresh()
    {
        Refresh(m_filter);
    }

    void Refresh(eFilter filter)
    {
        for (int i = 0; i < m_sortedSoldiers.Length; i++)
        {
            m_sortedSoldiers[i].Clear();
        }

        SoldierRoster roster = SoldierRoster.Instance();
        // Each soldier lands in exactly one bucket, checked in order: recruit, then unassigned,
        // then at outpost, else on mission.
        foreach (SoldierData soldier in roster.m_soldiers)
        {
            if (soldier.IsRecruit())
            {
                m_sortedSoldiers[(int)eFilter.RECRUITS].Add(soldier);
            }
            else if (!soldier.IsAssigned())
            {
                m_sortedSoldiers[(int)eFilter.AVAILABLE].Add(soldier);
            }
            else if (soldier.IsAtOutpost())
            {
                m_sortedSoldiers[(int)eFilter.AT_OUTPOST].Add(soldier);
            }
            else
            {
                m_sortedSoldiers[(int)eFilter.ON_MISSION].Add(soldier);
            }
        }

        // Example: no unassigned soldiers but two recruits chooses RECRUITS; if all buckets are
        // empty, the choice falls back to AVAILABLE.
        if(eFilter.NUM == filter)
        {
            if(m_sortedSoldiers[(int)eFilter.AVAILABLE].Count > 0)
            {
                filter = eFilter.AVAILABLE;
            }
            else if(m_sortedSoldiers[(int)eFilter.RECRUITS].Count > 0)
            {
                filter = eFilter.RECRUITS;
            }
            else if(m_sortedSoldiers[(int)eFilter.AT_OUTPOST].Count > 0)
            {
                filter = eFilter.AT_OUTPOST;
            }
            else if(m_sortedSoldiers[(int)eFilter.ON_MISSION].Count > 0)
            {
                filter = eFilter.ON_MISSION;
            }
            else
            {
                filter = eFilter.AVAILABLE;
            }
        }

        m_filter = filter;
        // The tabs get the callback again on each refresh, so tab clicks route back to
        // OnFilterChanged.
        m_filterTabs.Init(m_filter, new SoldierRosterFilterWidget.OnFilterChanged(OnFilterChanged));
        for (int i = 0; i < m_sortedSoldiers.Length; i++)
        {
            m_filterTabs.SetNumber((eFilter)i, m_sortedSoldiers[i].Count);
        }

        List<SoldierData> filteredSoldiers = m_sortedSoldiers[(int)m_filter];
        // The public Refresh keeps an existing selection, even if that soldier now sits in another
        // bucket.
        if (m_selectedSoldier == null && filteredSoldiers.Count > 0)
        {
            m_selectedSoldier = filteredSoldiers[0];
        }

        // The grid is given an array copy of the bucket.
        m_populator.Populate(filteredSoldiers.ToArray());

        FEScreenManager.Instance().SendMessageToScreen("OnSoldierSelected", null);
    }

    void OnFilterChanged(eFilter filter)
    {
        // Switching tab clears the selection, so the first soldier of the new tab becomes
        // selected.
        Init(filter);
    }

    public void OnSoldierSelected(SoldierData soldier)
    {
        // Reselecting the same soldier sends nothing.
        if (m_selectedSoldier != soldier)
        {
            m_selectedSoldier = soldier;

            FEScreenManager.Instance().SendMessageToScreen("OnSoldierSelected", soldier);
            m_populator.GetGrid().BroadcastMessage("OnSoldierSelected", soldier);
        }
    }

    public SoldierData GetSelectedSoldier()
    {
        return m_selectedSoldier;
    }
}
