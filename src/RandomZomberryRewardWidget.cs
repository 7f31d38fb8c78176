/*
 * Popup announcing a random zomberry bonus. Show activates it with "Nx" text and a five-second
 * deadline. Update then awards the amount and hides the popup on the first left click or when the
 * deadline passes.
 */
using UnityEngine;

class RandomZomberryRewardWidget : MonoBehaviour
{
    static RandomZomberryRewardWidget g_instance = null;
    public static RandomZomberryRewardWidget Instance() { return g_instance; }

    UILabel m_rewardLabel;
    int m_numToReward = 1;
    float m_closeTime;

    void Awake()
    {
        g_instance = this;

        m_rewardLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "BonusLabel", true);

        // Starts hidden, so Update doesn't run until Show activates the object.
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    public void Show(int num)
    {
        GameObjectUtils.SetActiveRecursively(gameObject, true);
        m_closeTime = Time.time + 5.0f;
        m_rewardLabel.text = num + "x";
        m_numToReward = num;

        MusicManager.Instance().OnRandomGoldReward();
    }

    public bool IsShowing()
    {
        return gameObject.activeInHierarchy;
    }

    void Update()
    {
        if(Input.GetMouseButtonDown(0) || Time.time > m_closeTime)
        {
            // The award happens when the popup closes, whether by click or timeout. Because the
            // object deactivates in the same frame, each close awards once, using the latest
            // amount given to Show.
            PlayerData15.Instance().AwardZomberries(m_numToReward, "Random Bonus");
            GameObjectUtils.SetActiveRecursively(gameObject, false);
        }
    }
}
