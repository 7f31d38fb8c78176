/*
 * Lays out the training buttons and available XP for one soldier. A null soldier deactivates the
 * whole widget; otherwise each button is re-initialized and the XP label refreshed.
 */
using UnityEngine;

class SoldierTrainingWidget : MonoBehaviour
{
    SoldierTrainingButton[] m_traningButtons;
    UILabel m_xp;
    SoldierData m_soldier;

    void Awake()
    {
        // true includes inactive children, so buttons are found even while hidden.
        m_traningButtons = gameObject.GetComponentsInChildren<SoldierTrainingButton>(true);
        m_xp = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_XP", true);
    }

    public void Init(SoldierData soldier)
    {
        m_soldier = soldier;

        if (soldier == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        foreach (SoldierTrainingButton button in m_traningButtons)
        {
            button.Init(soldier);
        }

        m_xp.text = m_soldier.GetAvailableXP() + "";
    }

    /// <summary>
    /// Refreshes only the XP label; the buttons keep their state until the next Init.
    /// </summary>
    public void OnSoldierUpgraded()
    {
        m_xp.text = m_soldier.GetAvailableXP() + "";
    }
}
