/*
 * Panel that shows the selected helicopter's title, stats, squad and status child widgets,
 * swapping between helicopters with a hide-then-show transition. SetHelicopter stores the newest
 * helicopter and starts ShowNewHelicopter only while the ShowHideWidget is idle. The coroutine
 * loops until the helicopter it showed matches the latest one. OnEnable clears the stored
 * helicopter so the next selection is treated as new.
 */
using UnityEngine;
using System.Collections;

public class HelicopterRootWidget : MonoBehaviour 
{
    HelicopterTitleWidget m_helicopterTitle;
    HelicopterStatsWidget m_helicopterStats;
    HelicopterSquadWidget m_squadWidget;
    HelicopterStatusWidget m_helicopterStatus;
    HelicopterData m_helicopter;

    ShowHideWidget m_showHide;
    AnimatedAlpha m_animatedAlpha;

    /// <summary>
    /// All six child components are looked up once here and are needed by later calls.
    /// </summary>
    void Awake()
    {
        m_helicopterTitle = this.GetComponentInChildren<HelicopterTitleWidget>();
        m_helicopterStats = this.GetComponentInChildren<HelicopterStatsWidget>();
        m_squadWidget = this.GetComponentInChildren<HelicopterSquadWidget>();
        m_helicopterStatus = this.GetComponentInChildren<HelicopterStatusWidget>();
        m_showHide = this.GetComponentInChildren<ShowHideWidget>();
        m_animatedAlpha = this.GetComponentInChildren<AnimatedAlpha>();
    }

    void Start()
    {
        m_showHide.Hide();
    }

    void OnEnable()
    {
        // The panel starts fully transparent each time it is enabled.
        m_animatedAlpha.alpha = 0.0f;
        m_helicopter = null;
    }

    public void SetHelicopter( HelicopterData helicopter )
    {
        // Re-selecting the shown helicopter does nothing, so no fade is restarted.
        if ( m_helicopter == helicopter )
        {
            return;
        }

        m_helicopter = helicopter;

        // While a transition is busy only m_helicopter changes; a running ShowNewHelicopter reads
        // it after its fade-out and loops again if it differs.
        if ( m_showHide.IsBusy() == false )
        {
            StartCoroutine( ShowNewHelicopter() );
        }
    }

    // fade out the existing widget UI then fade in the new one
    IEnumerator ShowNewHelicopter()
    {
        HelicopterData nextHelicopter = null;
        do
        {
            m_showHide.Hide();

            while ( m_showHide.IsBusy() )
            {
                yield return 0;
            } 

            // we may have changed selected helicopter while fading
            // out. If so, loop around and fade out the current
            // helicopter before fading in the latest helicopter.
            nextHelicopter = m_helicopter;

            // A null helicopter leaves the panel hidden and ends the loop if the selection has not
            // changed since.
            if ( m_helicopter != null )
            {
                m_showHide.Show();

                m_helicopterTitle.OnSetHelicopter( m_helicopter );
                m_helicopterStats.OnSetHelicopter( m_helicopter );
                m_squadWidget.OnSetHelicopter( m_helicopter );
                m_helicopterStatus.Init( m_helicopter );

                while ( m_showHide.IsBusy() )
                {
                    yield return 0;
                } 
            }

        } while ( nextHelicopter != m_helicopter );
    }

    public void OnPanToLocation()
    {
        // Spins the globe to where the current helicopter is now, so a helicopter must have been
        // set.
        GlobeController.Instance().AutoSpinToLocation ( m_helicopter.GetCurrentCoords() );
    }
}
