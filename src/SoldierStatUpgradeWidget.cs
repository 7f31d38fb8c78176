/*
 * Row for the one soldier stat chosen by m_statType. It shows the stat's level counted from one,
 * and either an upgrade button with the cost or, during training, a level bar only on the row of
 * the stat being trained. OnSetSoldier looks up the stat and passes it to the children as
 * OnSetStat; after that the view refreshes every frame. Clicking upgrade starts training when the
 * player can afford it.
 */
using UnityEngine;

class SoldierStatUpgradeWidget : MonoBehaviour
{
    /// <summary>
    /// Picks which of the soldier's stats this row shows.
    /// </summary>
    public eSoldierStat m_statType;

    GameObject m_upgradeButton;
    UILabel m_xpPointsLabel;
    UILabel m_levelLabel;
    SoldierLevelBarWidget m_levelBar;

    SoldierStat m_stat;
    SoldierData m_soldier;

    void Awake()
    {
        m_upgradeButton = transform.FindChild("UpgradeButton").gameObject;
        m_xpPointsLabel = m_upgradeButton.GetComponentInChildren<UILabel>();

        m_levelBar = gameObject.GetComponentInChildren<SoldierLevelBarWidget>();

        m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel", true);
    }

    void OnSetSoldier(SoldierData soldier)
    {
        m_soldier = soldier;

        m_stat = m_soldier.GetStat(m_statType);

        GameObjectUtils.SendMessageToChildren(transform, "OnSetStat", m_stat, true);

        UpdateView();
    }

    void Update()
    {
        // No refresh happens until OnSetSoldier has supplied a stat.
        if(m_stat != null)
            UpdateView();
    }

    void UpdateView()
    {
        if(BuildSettings.UseLocalisedStrings())
            m_levelLabel.text = string.Format(Localization.Get("TEXT_Level_Abbreviation"), m_stat.GetLevel() + 1);
        else
            m_levelLabel.text = "Lv." + (m_stat.GetLevel() + 1);

        // Upgrade is offered only when the soldier is training nothing and this stat can still go
        // up.
        if(!m_soldier.HasStatSelectedForTraining() && m_stat.IsUpgradable())
        {
            GameObjectUtils.SetActiveRecursively(m_levelBar.gameObject, false);
            GameObjectUtils.SetActiveRecursively(m_upgradeButton, true);
            m_xpPointsLabel.text = NGUIUtils.GetNiceNumber(m_stat.GetUpgradeCost());
        }
        else
        {
            GameObjectUtils.SetActiveRecursively(m_upgradeButton, false);
            // The bar shows only on the row whose stat is being trained. Other rows show neither
            // the button nor the bar.
            GameObjectUtils.SetActiveRecursively(m_levelBar.gameObject, m_soldier.GetUpgradingStat() == m_stat.m_type);
        }

    }

    void OnUpgradeClicked()
    {
        if(m_stat.CanAfford())
        {
            // Training is started with the stat's current upgrade cost, read at click time.
            m_soldier.StartTraining(m_stat.m_type, m_stat.GetUpgradeCost());
            // Tells the children to run UpdateView so the row switches to the training state
            // straight away.
            GameObjectUtils.SendMessageToChildren(transform, "UpdateView", m_stat, true);        
        }
    }
}
