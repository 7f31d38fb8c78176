/*
 * Tutorial message dialog. InitScreen stores the message, optional title, optional movie ID,
 * fullscreen flag and a globe rotation in statics. On transition in it fills the labels and shows
 * the movie button only when a movie ID was given. It also turns the globe toward the rotation,
 * fades sound effects and pauses time. Transition out fades audio back in and drops the pause. The
 * movie button opens TutorialMovieDialog on top of this dialog.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

class TutorialObjectiveDialog : MonoBehaviour
{
    static string g_title = string.Empty;
    static string g_textMessage = string.Empty;
    static string g_movieID = null;
    static bool g_movieFullscreen = false;
    static Quaternion g_location = Quaternion.identity;
    static TutorialObjectiveDialog g_instance = null;

    GameObject m_pauseGO;

    public static void InitScreen(
        string message,
        string movieID,
        bool fullscreenMovie,
        Quaternion location,
        string title = null)
    {
        g_textMessage = message;
        g_movieID = movieID;
        g_movieFullscreen = fullscreenMovie;
        g_location = location;
        // A null title becomes an empty label rather than leaving the previous one.
        g_title = ( title != null ) ? title : string.Empty;
    }

    void Awake()
    {
        g_instance = this;

        // The first child serves as the pause-request key, so child order in the prefab matters.
        m_pauseGO = transform.GetChild( 0 ).gameObject;
    }

    public void OnTransitionInStarted()
    {
        NGUIUtils.SetChildLabel( transform, "MessageLabel", g_textMessage, true );
        NGUIUtils.SetChildLabel( transform, "TitleLabel", g_title, true );

        GameObject movieButton = GameObjectUtils.FindChildGameObject( transform, "MovieButton" );
        movieButton.SetActive( g_movieID != null );

        // Quaternion.identity means no location was given, and the globe is left where it is.
        if ( g_location != Quaternion.identity )
        {
            GlobeController.Instance().SetTarget( g_location, 0.1f );
        }

        PlayerPreferences.Instance().FadeOut( PlayerPreferences.eFadeMask.SFX_ONLY );

        TimeScaleController.Instance().AddPauseRequest( m_pauseGO, 0.0f );
    }

    public void OnTransitionOutStarted()
    {
        PlayerPreferences.Instance().FadeIn( PlayerPreferences.eFadeMask.BOTH );

        TimeScaleController.Instance().RemovePauseRequest( m_pauseGO );
    }

    void OnMovieClicked()
    {
        if ( g_movieID != null )
        {
            // No fade mask is passed, so the movie uses its default of fading both channels.
            TutorialMovieDialog.InitScreen( g_movieID, g_movieFullscreen );
            FEScreenManager.Instance().PushScreen( "TutorialMovieDialog" );
        }
    }

    void OnExitClicked()
    {
        FEScreenManager.Instance().RemoveScreen( name );
    }

    void OnBackButton()
    {
        OnExitClicked();
    }

    public static TutorialObjectiveDialog Instance()
    {
        return g_instance;
    }
}
