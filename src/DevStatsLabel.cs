/*
 * Debug label, destroyed in release builds, that stays hidden until a two-finger touch or a right
 * mouse press. It then shows the current difficulty.
 */
using UnityEngine;

class DevStatsLabel : MonoBehaviour
{
    UILabel m_label;

    void Awake()
    {
        m_label = gameObject.GetComponent<UILabel>();
        m_label.text = string.Empty;

        if(BuildSettings.IsRelease())
            Destroy(gameObject);
    }

    void OnEnable()
    {
        // Hidden again on every enable, so the text needs a new gesture each time the object is
        // shown.
        m_label.enabled = false;
    }

    void Update()
    {
        if(!m_label.enabled)
        {
            // The check runs only while the label is hidden, so later gestures don't refresh the
            // difficulty text.
            if(Input.touchCount == 2 || Input.GetMouseButtonDown(1))
            {
                m_label.text = "Difficulty=" + InGameProgressionData.Instance().GetDifficulty();
                m_label.enabled = true;
            }
        }
    }
}
