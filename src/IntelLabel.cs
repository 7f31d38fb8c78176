/*
 * Writes the player's research-point count into the attached label every frame.
 */
using UnityEngine;

class IntelLabel : MonoBehaviour
{
    UILabel m_label;

    void Awake()
    {
        m_label = gameObject.GetComponent<UILabel>();
    }
    
    void Update()
    {        
        // Concatenating with string.Empty turns the number into text.
        m_label.text = string.Empty + PlayerData15.Instance().GetNumResearchPoints();
    }
}
