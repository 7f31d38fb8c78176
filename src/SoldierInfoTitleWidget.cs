/*
 * Fills a soldier title block: name, one-based level, health bar and percentage, optional squad
 * name, mission-assign toggle and optional upgrade button. Init sets everything once, and Update
 * then keeps health and level current every frame. The assign toggle writes back to the soldier
 * through AssignSoldierChanged. Roster list items, the roster info panel and the training screen
 * all use it.
 */
using UnityEngine;

public class SoldierInfoTitleWidget : MonoBehaviour
{
    UIToggle m_assignToggle;

    UISlider m_healthSlider;
    UILabel m_healthLabel;

    SoldierData m_soldier;

    /// <summary>
    /// Last level written to the label; Update rewrites the label only when the soldier's level
    /// differs.
    /// </summary>
    int m_soldierLevel = -1;

    void Awake()
    {
        m_assignToggle = gameObject.GetComponentInChildren<UIToggle>();
    }

    /// <summary>
    /// Expects a non-null soldier, since its properties are read straight away.
    /// </summary>
    public void Init(SoldierData soldier)
    {
        m_soldier = soldier;

        if (m_assignToggle != null)
        {
            // Both are set so the toggle starts in the soldier's current assignment state.
            m_assignToggle.startsActive = m_soldier.IsAssignedToMission();
            m_assignToggle.value = m_soldier.IsAssignedToMission();
        }

        m_healthLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_HealthPercent", true);
        m_healthSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_HealthBar", true);

        NGUIUtils.SetChildLabel(transform, "CODE_SoldierName", m_soldier.GetName(), false);

        m_soldierLevel = m_soldier.GetLevel();
        NGUIUtils.SetChildLabel(transform, "CODE_SoldierLevel", (m_soldierLevel + 1).ToString());

        //not all prefabs have this

        {
            GameObject squadName = GameObjectUtils.FindChildGameObject(transform, "SquadName");
            if (squadName != null)
            {

                // A non-negative helicopter ID takes priority over recruit status; otherwise
                // recruits get the recruit text and everyone else the unassigned text.
                if (soldier.GetHelicopterID() >= 0)
                {
                    HelicopterData heli = HelicopterDataController.Instance().GetHelicopter(soldier.GetHelicopterID(), true);
                    NGUIUtils.SetChildLabel(transform, "CODE_SquadName", heli.GetSquadName());
                }
                else if (soldier.IsRecruit())
                {
                    NGUIUtils.SetChildLabel(transform, "CODE_SquadName", Localization.Get("TEXT_Recruit"));
                }
                else
                {
                    NGUIUtils.SetChildLabel(transform, "CODE_SquadName", Localization.Get("TEXT_Unassigned"));
                }
            }
        }

        ResultsWidget_SoldierUpgradeButton _UpgradeButton = gameObject.GetComponentInChildren<ResultsWidget_SoldierUpgradeButton>();
        
        if (_UpgradeButton != null)
        {
            _UpgradeButton.Init( m_soldier );
        }

        // Run at once so health appears without waiting a frame.
        Update();
    }

    public void AssignSoldierChanged()
    {
        if (m_soldier == null)
        {
            return;
        }

        // UIToggle.current is the toggle whose change triggered this call, so its new value
        // becomes the soldier's assignment.
        m_soldier.SetAssignedToMission(UIToggle.current.value);
    }

    void Update()
    {
        // Update can run before Init has supplied a soldier.
        if (m_soldier == null)
        {
            return;
        }

        float health = m_soldier.GetHealth();
        if (m_healthSlider != null)
        {
            m_healthSlider.value = health;
        }

        if (m_healthLabel != null)
        {
            // Rounded up, e.g. health 0.423 gives 42.3 and shows "43%".
            m_healthLabel.text = Mathf.CeilToInt(health * 100) + "%";
        }

        int tmpLevel = m_soldier.GetLevel();
        if (tmpLevel != m_soldierLevel)
        {
            m_soldierLevel = tmpLevel;
            NGUIUtils.SetChildLabel(transform, "CODE_SoldierLevel", (m_soldierLevel+1).ToString());
        }
    }
}
