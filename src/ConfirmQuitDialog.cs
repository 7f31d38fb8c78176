/*
 * Asks the player to confirm save-and-quit. Init fills the message and registers a pause request
 * for this object, and OnDisable withdraws it. Yes waits a few frames, autosaves and quits. No
 * hides the dialog, which withdraws the pause through OnDisable.
 */
using UnityEngine;
using System.Collections;

public class ConfirmQuitDialog : MonoBehaviour
{
    UILabel m_messageLabel;

    void Awake()
    {
        m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel", true);
    }

    /// <summary>
    /// Call this each time the dialog is shown. The message text and the pause request are set
    /// here, not in Awake.
    /// </summary>
    public void Init()
    {
        if (!BuildSettings.UseLocalisedStrings())
        {
            m_messageLabel.text = "Are you sure you want to save and quit?";
        }
        else
        {
            m_messageLabel.text = Localization.Get("TEXT_Confirm_Quit");
        }

        TimeScaleController.Instance().AddPauseRequest(gameObject, 0);
    }

    void OnDisable()
    {
        TimeScaleController.Instance().RemovePauseRequest(gameObject);
    }

    void OnYesClicked()
    {
        StartCoroutine(QuitGame());
    }

    void OnNoClicked()
    {
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }

    IEnumerator QuitGame()
    {
        // give it a few frames for any fading to occur
        for (int i = 0; i < 3; ++i)
        {
            yield return 0;
        }

        // The autosave is placed before Application.Quit so progress is written before the
        // application exits.
        SaveGameManager.Instance().AutoSave();
        Application.Quit();
    }
}
