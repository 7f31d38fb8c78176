/*
 * Shows the player's XP boost as a whole-number percentage on the label under the "XP" child. It
 * refreshes whenever the object is enabled, or when Refresh is called through the static instance.
 */
using UnityEngine;

class BoostStatusWidget : MonoBehaviour
{
    /// <summary>
    /// Set by the most recently woken instance and cleared on destroy, so Instance() can return
    /// null.
    /// </summary>
    static BoostStatusWidget g_instance = null;
    public static BoostStatusWidget Instance() { return g_instance; }

    UILabel m_xpLabel;

    void Awake()
    {
        g_instance = this;

        Transform xpWidget = transform.FindChild("XP");
        m_xpLabel = xpWidget.gameObject.GetComponentInChildren<UILabel>();
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        g_instance = null;
    }

    public void Refresh()
    {
        if(PlayerData15.Instance())
        {
            // xp boost
            float xpBoost = PlayerData15.Instance().GetBoostAmount(PlayerData15.eBoostType.XP);
            // The boost is a fraction: 0.257 becomes 25.7, is floored to 25 and shows as "+25%".
            m_xpLabel.text = "+" + Mathf.FloorToInt(xpBoost*100.0f).ToString() + "%";
        }
    }
}
