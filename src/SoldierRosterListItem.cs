/*
 * One row in the roster grid. OnInitItem binds the soldier and finds the owning list above the
 * row, and clicks hand the soldier to that list. OnSoldierSelected sets the row's SELECTED or
 * UNSELECTED state from the list's selection and refreshes its title.
 */
using UnityEngine;

class SoldierRosterListItem : MonoBehaviour
{
    SoldierRosterList m_parent;
    SimpleStateMachine m_state;
    SoldierInfoTitleWidget m_title;
    SoldierData m_soldierData;

    // Called by GridPopulator.cs
    void OnInitItem(SoldierData soldier)
    {
        // The search starts at the parent, so the list must be an ancestor of the grid row.
        m_parent = GameObjectUtils.FindComponentInParents<SoldierRosterList>(transform.parent);
        m_title = gameObject.GetComponent<SoldierInfoTitleWidget>();
        m_state = gameObject.GetComponentInChildren<SimpleStateMachine>();

        m_soldierData = soldier;
        OnSoldierSelected();
    }

    void OnClick()
    {
        m_parent.OnSoldierSelected(m_soldierData);
    }

    void OnSoldierSelected()
    {
        // Compared by reference with the list's selection.
        if (m_parent.GetSelectedSoldier() == m_soldierData)
        {
            m_state.SetState("SELECTED", false);
        }
        else
        {
            m_state.SetState("UNSELECTED", false);
        }

        m_title.Init(m_soldierData);
    }
}
