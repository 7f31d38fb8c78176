/*
 * Training screen for one soldier, who is set through the static InitScreen before the screen
 * opens. Transitioning in fills the title and training widgets, and an upgrade message refills
 * them with the upgraded soldier.
 */
using UnityEngine;

public class SoldierTrainingScreen : MonoBehaviour
{
    static SoldierData g_soldier = null;
    public static void InitScreen(SoldierData soldier)
    {
        g_soldier = soldier;
    }

    void OnTransitionInStarted()
    {
        // Nothing is filled if InitScreen was never given a soldier.
        if (g_soldier != null)
        {
            GameObjectUtils.GetChildComponent<SoldierInfoTitleWidget>(transform, "SoldierTitle", true).Init(g_soldier);
            GameObjectUtils.GetChildComponent<SoldierTrainingWidget>(transform, "SoldierTraining", true).Init(g_soldier);
        }
    }

    void OnSoldierUpgraded(SoldierData soldier)
    { 
        InitScreen(soldier);
        OnTransitionInStarted();
    }
}
