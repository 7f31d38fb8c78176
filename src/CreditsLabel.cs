/*
 * Keeps a number-ticker label in step with the player's credit count. The count is set directly on
 * wake and on enable, and Update animates from the old value to the new one whenever the count
 * changes.
 */
using UnityEngine;

class CreditsLabel : MonoBehaviour
{
    UILabelNumberTicker m_numberTicker;
    int m_showingNum;

    void Awake()
    {
        m_numberTicker = gameObject.GetComponent<UILabelNumberTicker>();
        if(m_numberTicker == null)
            m_numberTicker = gameObject.AddComponent<UILabelNumberTicker>();
        m_numberTicker.m_time = 1.0f;
        m_numberTicker.Set(PlayerData15.Instance().GetNumCredits());
        m_showingNum = PlayerData15.Instance().GetNumCredits();
    }

    void OnEnable()
    {   
        // Sets the value directly rather than animating, so credits that changed while the label
        // was disabled don't tick up when it reappears.
        m_numberTicker.Set(PlayerData15.Instance().GetNumCredits());
        m_showingNum = PlayerData15.Instance().GetNumCredits();
    }

    void Update()
    {
        int newNum = PlayerData15.Instance().GetNumCredits();
        if(m_showingNum != newNum)
        {
            // Animates from the last value shown to the new count, then records the new count so
            // the same change isn't animated again.
            m_numberTicker.Go(m_showingNum, newNum);
            m_showingNum = newNum;
        }
    }
}
