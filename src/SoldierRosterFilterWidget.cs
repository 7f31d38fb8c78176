/*
 * Manages the roster's filter tabs, one SimpleStateMachine per filter, indexed by the filter enum.
 * Init selects a tab and stores the callback, and SetNumber writes each tab's soldier count.
 * OnSelectionChanged finds which tab is the selected UI object. When that tab differs from the
 * current filter, it updates the tabs and reports the new filter through the callback.
 */
using UnityEngine;

class SoldierRosterFilterWidget : MonoBehaviour
{
    public delegate void OnFilterChanged(SoldierRosterList.eFilter filter);

    /// <summary>
    /// Sized by NUM so every real filter has one slot; the child names looked up in Awake carry
    /// each filter's index as a prefix.
    /// </summary>
    SimpleStateMachine[] m_states = new SimpleStateMachine[(int)SoldierRosterList.eFilter.NUM];

    SoldierRosterList.eFilter m_filter;
    OnFilterChanged m_callback;

    void Awake() 
    {
        m_states[(int)SoldierRosterList.eFilter.AVAILABLE] = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "0_AVAILABLE", true);
        m_states[(int)SoldierRosterList.eFilter.AT_OUTPOST] = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "1_AT_OUTPOST", true);
        m_states[(int)SoldierRosterList.eFilter.ON_MISSION] = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "2_ON_MISSION", true);
        m_states[(int)SoldierRosterList.eFilter.RECRUITS] = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "3_RECRUITS", true);
    }

    public void Init(SoldierRosterList.eFilter filter, OnFilterChanged callback)
    {
        // Tabs are updated before the callback is stored, so Init itself never fires the callback.
        UpdateView(filter);

        m_callback = callback;
    }

    public void SetNumber(SoldierRosterList.eFilter filter, int num)
    {
        // Writes into the current state's transform, so it must follow UpdateView for the count to
        // land on the visible state.
        NGUIUtils.SetChildLabel(m_states[(int)filter].GetCurrentStateTransform(), "CODE_AmountLabel", num.ToString());
    }

    void UpdateView(SoldierRosterList.eFilter filter)
    {
        m_filter = filter;
        for (int i = 0; i < m_states.Length; i++)
        {
            if(filter == (SoldierRosterList.eFilter)i)
            {
                m_states[i].SetState("SELECTED", false);
            }
            else
            {
                m_states[i].SetState("DESELECTED", false);
            }
        }

    }

    public void OnSelectionChanged()
    {
        SoldierRosterList.eFilter newFilter = m_filter;
        for (int i = 0; i < m_states.Length; i++)
        {
            // If no tab is the selected object, newFilter stays the current filter and nothing
            // changes.
            if(UICamera.selectedObject == m_states[i].gameObject)
            {
                newFilter = (SoldierRosterList.eFilter)i;
                break;
            }
        }

        if(m_filter != newFilter)
        {
            UpdateView(newFilter);

            m_callback.Invoke(m_filter);
        }
    }
}
