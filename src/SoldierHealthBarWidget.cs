/*
 * Each frame, copies a soldier's health into a slider. While health is below full, it shows a
 * zomberry button priced for healing either at base or on the helicopter, based on the soldier's
 * level. While the soldier is healing, a label counts down the time left. The soldier arrives
 * through the OnSetSoldier message, and nothing updates before that. OnZomberriesPaidForHealth
 * completes healing at once.
 */
using UnityEngine;

class SoldierHealthBarWidget : MonoBehaviour
{
    UILabel m_HealthETALabel;
    UISlider m_HealthSlider;
    ZomberriesButton m_zomberriesButton;
    SoldierData m_soldier;

    void Awake()
    {
        m_HealthSlider = gameObject.GetComponentInChildren<UISlider>();
        m_HealthETALabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "HealthETALabel", true);
        m_zomberriesButton = gameObject.GetComponentInChildren<ZomberriesButton>();
    }

    void OnSetSoldier(SoldierData soldier)
    {
        m_soldier = soldier;
    }

    void Update()
    {
        if(m_soldier != null)
        {
            m_HealthSlider.value = m_soldier.GetHealth();

            // 1.0 counts as full health: any lower value shows the pay-to-heal button.
            if(m_soldier.GetHealth() < 1.0f)
            {
                GameObjectUtils.SetActiveRecursively(m_zomberriesButton.gameObject, true);
                // Price and purchase reason depend on where the soldier is, each scaled by soldier
                // level.
                if(m_soldier.IsAtBaseOrHQ())
                    m_zomberriesButton.SetNumZomberriesNeeded(ZomberryParams.Instance().GetHealSoldierAtBaseCost(m_soldier.GetLevel()), "Heal Soldier At Base");
                else
                    m_zomberriesButton.SetNumZomberriesNeeded(ZomberryParams.Instance().GetHealSoldierOnHelicopterCost(m_soldier.GetLevel()), "Heal Soldier On Helicopter");
            }
            else
                GameObjectUtils.SetActiveRecursively(m_zomberriesButton.gameObject, false);

            if(m_soldier.IsHealing())
            {
                GameObjectUtils.SetActiveRecursively(m_HealthETALabel.gameObject, true);
                // The remaining heal time is formatted as text; the label is hidden whenever the
                // soldier isn't healing.
                m_HealthETALabel.text = NGUIUtils.GetNiceTime(m_soldier.GetTimeToHeal(), string.Empty);
            }
            else
            {
                GameObjectUtils.SetActiveRecursively(m_HealthETALabel.gameObject, false);
            }

        }
    }

    void OnZomberriesPaidForHealth()
    {
        // Completes healing at once. Nothing in this class calls it, so it is reached by message.
        m_soldier.InstantFinishHealing();        
    }
}
