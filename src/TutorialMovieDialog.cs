/*
 * Plays a tutorial movie. InitScreen stores the movie ID, a fullscreen flag and an audio fade mask
 * in statics before the screen is shown. When the screen starts to transition in, it picks the
 * Fullscreen or Windowed state and loads the MovieTexture "Movies/<id>" and an optional
 * "Movies/<id>_VO" voice clip from Resources. It also fades game audio by the mask and pauses time
 * with a request keyed on the state machine's object. OnExitClicked undoes each of these, and
 * Update calls it once a movie stops by itself.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

class TutorialMovieDialog : MonoBehaviour
{
    static string g_movieID;
    static bool g_fullscreen;
    SimpleStateMachine m_stateMachine;
    MovieTexture m_movie;
    AudioSource m_voiceOverSource;
    static TutorialMovieDialog g_instance;
    /// <summary>
    /// Both music and effects fade unless the caller passes another mask.
    /// </summary>
    static PlayerPreferences.eFadeMask g_audioFadeMask = PlayerPreferences.eFadeMask.BOTH;

    public static void InitScreen( string movieID, bool fullscreen = false, PlayerPreferences.eFadeMask audioFadeMask = PlayerPreferences.eFadeMask.BOTH )
    {
        g_movieID = movieID;
        g_fullscreen = fullscreen;
        g_audioFadeMask = audioFadeMask;
    }

    void Awake()
    {
        // Instance() returns whichever dialog woke most recently.
        g_instance = this;

        m_stateMachine = GameObjectUtils.GetChildComponent<SimpleStateMachine>( transform, "Anchor", true );
        // The voice-over source is added at runtime, so the prefab needs none.
        m_voiceOverSource = gameObject.AddComponent<AudioSource>();
    }

    public void OnTransitionInStarted()
    {
        m_stateMachine.SetState( g_fullscreen ? "Fullscreen" : "Windowed", false );
        UIMovieTexture movieTex = GameObjectUtils.GetChildComponent<UIMovieTexture>( transform, "MovieTexture", false );
        m_movie = Resources.Load( "Movies/" + g_movieID, typeof(MovieTexture) ) as MovieTexture;
        movieTex.m_movie = m_movie;
        movieTex.m_looping = false;
        movieTex.OnPlay();

        AudioClip clip = Resources.Load( "Movies/" + g_movieID + "_VO", typeof(AudioClip) ) as AudioClip;
        // A movie without a _VO clip simply plays with no voice-over.
        if ( clip != null )
        {
            m_voiceOverSource.clip = clip;
            m_voiceOverSource.Play();
        }

        PlayerPreferences.Instance().FadeOut( g_audioFadeMask );

        // The same gameObject is passed to RemovePauseRequest on exit, so the two requests pair
        // up.
        TimeScaleController.Instance().AddPauseRequest( m_stateMachine.gameObject, 0.0f );
    }
    
    void OnExitClicked()
    {
        PlayerPreferences.Instance().FadeIn( g_audioFadeMask );

        if ( m_movie != null )
        {
            m_movie.Stop();
        }
        // Clearing the movie keeps Update from calling exit again on later frames.
        m_movie = null;

        m_voiceOverSource.Stop();
        m_voiceOverSource.clip = null;

        TimeScaleController.Instance().RemovePauseRequest( m_stateMachine.gameObject );

        // The stack check lets exit run both from a button and from Update without a second
        // removal.
        if ( FEScreenManager.Instance().IsScreenOnStack( name ) )
        {
            FEScreenManager.Instance().RemoveScreen( name );
        }
    }

    void OnBackButton()
    {
        OnExitClicked();
    }

    void Update()
    {
        // Because our movie textures are set to not loop
        // we need to monitor them and turn off the movie
        // when finished playing
        if ( m_movie != null && m_movie.isPlaying == false
            && FEScreenManager.Instance().IsTransitioning() == false )
        {
            // Skipped during screen transitions, so a movie that has not started yet while fading
            // in is not mistaken for a finished one.
            OnExitClicked();
        }
    }

    public bool IsPlaying()
    {
        // False when no movie is loaded.
        return ( ( m_movie != null ) && m_movie.isPlaying );
    }

    public static TutorialMovieDialog Instance()
    {
        return g_instance;
    }
}
