/*
 * Training button for the one soldier stat chosen by m_statType. Init shows the stat's level and
 * cost and switches between "UpgradeButton" and "Unavailable". OnUpgrade starts training at the
 * cached cost and sends OnSoldierUpgraded to the current screen so the screen can refresh.
 */
using UnityEngine;

class SoldierTrainingButton : MonoBehaviour
{
    /// <summary>
    /// If left as INVALID, the button always shows "Unavailable" and never reads a stat.
    /// </summary>
    public eSoldierStat m_statType = eSoldierStat.INVALID;

    SoldierData m_soldier;
    int m_cost;

    public void Init(SoldierData soldier)
    {
        SimpleStateMachine state = gameObject.GetComponentInChildren<SimpleStateMachine>();

        m_soldier = soldier;

        if (m_statType == eSoldierStat.INVALID)
        {
            state.SetState("Unavailable", false);
            return;
        }

        SoldierStat stat = soldier.GetStat(m_statType);
        m_cost = stat.GetUpgradeCost();

        NGUIUtils.SetChildLabel(transform, "CODE_Level", (stat.GetLevel() + 1).ToString());

        // Upgrade is offered only when the stat is both affordable and upgradable.
        if (stat.CanAfford() && stat.IsUpgradable())
        {
            state.SetState("UpgradeButton", false);
        }
        else
        {
            state.SetState("Unavailable", false);
        }

        // Written under whichever state is current, so the cost also shows on the unavailable
        // state.
        NGUIUtils.SetChildLabel(state.GetCurrentStateTransform(), "CODE_XPCost", m_cost.ToString());
    }

    public void OnUpgrade()
    {
        m_soldier.StartTraining(m_statType, m_cost);
        FEScreenManager.Instance().SendMessageToScreen("OnSoldierUpgraded", m_soldier);
    }
}
