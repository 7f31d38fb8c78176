/*
 * Shows a modal busy message with its own timeouts. Awake caches the label, the busy panel and the
 * success popup, then hides everything. StartBeingBusy shows the message and closes it after 30
 * seconds. EndBeingBusy either hides at once or shows a final message for 2 seconds. Instance
 * exposes the most recently awakened dialog.
 */
using UnityEngine;
using System.Collections;

class BusyDialog : MonoBehaviour
{
    UILabel m_label;
    GameObject m_successPopup;
    GameObject m_busyDialog;

    /// <summary>
    /// Set in Awake, so Instance returns null until some BusyDialog has awoken.
    /// </summary>
    static BusyDialog g_instance = null;

    void Awake()
    {
        g_instance = this;
        m_label = GameObjectUtils.GetChildComponent<UILabel>(transform, "BusyDialog", true);
        m_busyDialog = GameObjectUtils.FindChildGameObject(transform, "BusyDialog");
        m_successPopup = GameObjectUtils.FindChildGameObject(transform, "IAPTransactionSuccess");
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    public void StartBeingBusy(string message)
    {
        GameObjectUtils.SetActiveRecursively(gameObject, true);
        GameObjectUtils.SetActiveRecursively(m_successPopup, false);

        m_label.text = message;

        // The coroutine measures real time, so the 30-second limit still runs while the game's
        // time scale is paused.
        StartCoroutine(CloseAfterTimeout(30.0f));
    }

    public void EndBeingBusy(string message, bool success)
    {
        // A null or empty message hides the dialog immediately. Any other message stays visible
        // for 2 seconds before closing.
        if (!string.IsNullOrEmpty(message))
        {
            GameObjectUtils.SetActiveRecursively(gameObject, true);
            GameObjectUtils.SetActiveRecursively(m_successPopup, false);
            StartCoroutine(ShowMessage(message, success));
        }
        else
        {
            GameObjectUtils.SetActiveRecursively(gameObject, false);
        }
    }

    IEnumerator ShowMessage(string message, bool success)
    {
        m_label.text = message;

        // On success the busy panel is swapped for the success popup. On failure the message stays
        // in the busy panel's label.
        if (success)
        {
            GameObjectUtils.SetActiveRecursively(m_busyDialog, false);
            GameObjectUtils.SetActiveRecursively(m_successPopup, true);
        }

        // This uses realtimeSinceStartup rather than Time.time, so the 2-second display also ends
        // when timeScale is 0.
        float timeout = Time.realtimeSinceStartup + 2.0f;
        while (Time.realtimeSinceStartup < timeout)
        {
            yield return 0;
        }

        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    IEnumerator CloseAfterTimeout(float timeout)
    {
        float realtimeout = Time.realtimeSinceStartup + timeout;
        while (Time.realtimeSinceStartup < realtimeout)
        {
            yield return 0;
        }

        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    public static BusyDialog Instance()
    {
        return g_instance;
    }
}
