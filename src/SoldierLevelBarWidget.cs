/*
 * Each frame, shows a soldier's training progress in a slider. While a stat is selected for
 * training, it also shows a zomberry button priced to finish training, plus the remaining time.
 * The soldier comes from the OnSetSoldier message. OnZomberriesPaidForTraining finishes the
 * training immediately.
 */
using UnityEngine;

class SoldierLevelBarWidget : MonoBehaviour
{
    UILabel m_levelETALabel;
    UISlider m_levelSlider;
    ZomberriesButton m_zomberriesButton;
    SoldierData m_soldier;

    void Awake()
    {
        m_levelSlider = gameObject.GetComponentInChildren<UISlider>();
        m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelETALabel", true);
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
            m_levelSlider.value = m_soldier.GetTrainingPercentage();

            // The button and ETA text follow whether any stat is in training, not which one.
            if(m_soldier.HasStatSelectedForTraining())
            {                
                GameObjectUtils.SetActiveRecursively(m_zomberriesButton.gameObject, true);
                m_zomberriesButton.SetNumZomberriesNeeded(m_soldier.GetNumZomberriesToFinishTraining(), "Finish Training");
                m_levelETALabel.text = NGUIUtils.GetNiceTime(m_soldier.GetRemainingTrainingTime(), string.Empty);
            }
            else
                GameObjectUtils.SetActiveRecursively(m_zomberriesButton.gameObject, false);
        }
    }

    void OnZomberriesPaidForTraining()
    {
        // Finishes training at once; reached by message, since nothing in this class calls it.
        m_soldier.InstantFinishTraining();        
    }
}
