/*
 * Yes/no confirmation dialog. InitScreen stores the message and callback in statics before the
 * screen is pushed. Each answer removes the screen and then calls the callback, with the back
 * button counting as No.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

/// <summary>
/// Receives true for Yes and false for No or back.
/// </summary>
delegate void YesNoCallback(bool yes);

class YesNoDialog : MonoBehaviour
{
    static string g_textMessage = string.Empty;
    static YesNoCallback g_callback = null;

    public static void InitScreen( string message, YesNoCallback callback )
    {
        g_textMessage = message;
        g_callback = callback;
    }

    public void OnTransitionInStarted()
    {
        UILabel label = GameObjectUtils.GetChildComponent<UILabel>( transform, "MessageLabel", true );
        label.text = g_textMessage;
    }

    void OnYesClicked()
    {
        FEScreenManager.Instance().RemoveScreen( name );
        g_callback( true );
    }

    void OnNoClicked()
    {
        FEScreenManager.Instance().RemoveScreen( name );
        g_callback( false );
    }

    void OnBackButton()
    {
        OnNoClicked();
    }
}
