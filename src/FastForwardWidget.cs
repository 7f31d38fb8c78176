/*
 * Drives two speed buttons that switch time acceleration to a medium rate or to TimeData's
 * maximum; pressing the active button again goes back to normal. While accelerated, the subscribed
 * helicopter and location signals, a helicopter newly ready for a ground mission, or a time scale
 * of zero drop back to normal speed. The event cases also select the subject, spin the globe to
 * it, message the current screen and block speed-up input for about a second. Disabling the widget
 * unsubscribes and stops acceleration.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastForwardWidget : MonoBehaviour
{
	private enum SpeedState
	{
		Normal,
		MediumForward,
		FastForward
	}

	/// <summary>
	/// Seconds for which speed-up requests are refused after an event has stopped acceleration.
	/// Update counts this down using Time.deltaTime.
	/// </summary>
	private const float IGNORE_INPUT_TIME = 1.0f;
	private const float MEDIUM_FORWARD_SPEED = 10.0f;
	
	/// <summary>
	/// Input is accepted while this is zero or below; it starts at -1 and the event handlers set it
	/// to IGNORE_INPUT_TIME.
	/// </summary>
	private float m_ignoreInputTime = -1;

	private SimpleStateMachine m_mediumButtonState;
	private SimpleStateMachine m_fastButtonState;
	private SpeedState m_speed;

	/// <summary>
	/// Ready teams are tracked here so that a team becoming ready interrupts fast forward like any
	/// other helicopter event.
	/// </summary>
	private List<HelicopterData> m_teamsReadyForDeploy = new List<HelicopterData>();

	void Awake()
	{
		m_mediumButtonState = transform.GetChildComponent<SimpleStateMachine>("CODE_FastForwardWidget_Medium", true);
		m_fastButtonState = transform.GetChildComponent<SimpleStateMachine>("CODE_FastForwardWidget_Fast", true);
	}

	private void OnPress( bool pressed )
	{
		if ( pressed )
		{
			// Only the button states go back to Normal here; TimeData is not told to stop
			// accelerating.
			ResetButtons();
		}
	}

	/*--------------------------------------------------------------------------------------------
	Public
	--------------------------------------------------------------------------------------------*/

	public void SetMediumSpeed()
	{
		// Pressing the active speed again turns it off, and this path is not blocked by
		// m_ignoreInputTime.
		if (m_speed == SpeedState.MediumForward)
		{
			ResetButtons();
			TimeData.Instance().StopTimeAcceleration();
		}
		else
		{
			// Switching to a speed is refused while the ignore timer runs, for example during the
			// 1 second after an event.
			if ( m_ignoreInputTime > 0 )
			{
				return;
			}

			TimeData.Instance().SkipToTimeAcceleration( MEDIUM_FORWARD_SPEED );
			SetSpeed(SpeedState.MediumForward);
		}
	}

	public void SetFastSpeed()
	{
		if (m_speed == SpeedState.FastForward)
		{
			ResetButtons();
			TimeData.Instance().StopTimeAcceleration();
		}
		else
		{
			if ( m_ignoreInputTime > 0 )
			{
				return;
			}

			// Fast speed reads the current maximum from TimeData instead of using a constant.
			TimeData.Instance().SkipToTimeAcceleration( TimeData.Instance().m_maxTimeScaleAcceleration );
			SetSpeed(SpeedState.FastForward);
		}
	}

	/*--------------------------------------------------------------------------------------------
	Private
	--------------------------------------------------------------------------------------------*/
	
	private void ResetButtons( bool forceUpdate = false )
	{
		SetSpeed(SpeedState.Normal, forceUpdate);
	}

	private void SetSpeed(SpeedState speed, bool forceUpdate = false)
	{
		m_speed = speed;
		// Both buttons are set from the same m_speed, so at most one of them shows FAST at a time.
		m_mediumButtonState.SetState(m_speed == SpeedState.MediumForward ? "FAST" : "NORMAL", forceUpdate);
		m_fastButtonState.SetState(m_speed == SpeedState.FastForward ? "FAST" : "NORMAL", forceUpdate);
	}

	private void OnEnable()
	{
		// forceUpdate is true only here, so on enable both button state machines are given the
		// Normal state.
		ResetButtons( true );
		// Each name registered here matches a private handler below, and OnDisable unregisters the
		// same seven names.
		SigslotController.RegisterSlot( this, "OnHelicopterAttackFinished" );
		SigslotController.RegisterSlot( this, "OnHelicopterDisinfectFinished" );
		SigslotController.RegisterSlot( this, "OnHelicopterFullyRefueled" );
		SigslotController.RegisterSlot( this, "OnOutbreakCreated" );
		SigslotController.RegisterSlot( this, "OnOutbreakStarted" );
		SigslotController.RegisterSlot( this, "OnMissionCreated" );
		SigslotController.RegisterSlot( this, "OnLocationSignedUp" );
	}
	
	private void OnDisable()
	{
		SigslotController.UnRegisterSlot( this, "OnHelicopterAttackFinished" );
		SigslotController.UnRegisterSlot( this, "OnHelicopterDisinfectFinished" );
		SigslotController.UnRegisterSlot( this, "OnHelicopterFullyRefueled" );
		SigslotController.UnRegisterSlot( this, "OnOutbreakCreated" );
		SigslotController.UnRegisterSlot( this, "OnOutbreakStarted" );
		SigslotController.UnRegisterSlot( this, "OnMissionCreated" );
		SigslotController.UnRegisterSlot( this, "OnLocationSignedUp" );
		
		// Acceleration is stopped on disable whatever the current speed state is.
		TimeData.Instance().StopTimeAcceleration();
	}
	
	private void HelicopterEvent( HelicopterData helicopter )
	{
		// At normal speed these events are ignored, so they only ever interrupt an accelerated
		// speed.
		if ( m_speed == SpeedState.Normal )
		{
			return;
		}
		
		ResetButtons();
		TimeData.Instance().StopTimeAcceleration();
		m_ignoreInputTime = IGNORE_INPUT_TIME;
		
		FrontEndStateController.Instance().OnHelicopterSelected( helicopter );
		
		GlobeController.Instance().AutoSpinToLocation( helicopter.GetCurrentCoords() );
		
		// A location is selected only when the helicopter is currently at one.
		if ( helicopter.IsAtLocation() )
		{
			int locationId = helicopter.GetLocationID();
			GlobeLocationData location = GlobeDataController.Instance().GetLocationData( locationId );
			FrontEndStateController.Instance().OnInfectedNodeSelected( location );
		}
		
		// MissionControlScreen answers this message by auto-selecting a helicopter control group.
		FrontEndStateController.Instance().SendCurrentScreenMessage( "OnFastForwardSelectHelicopter", null );
	}
	
	private void LocationEvent( GlobeLocationData location )
	{
		if ( m_speed == SpeedState.Normal )
		{
			return;
		}
		
		ResetButtons();
		TimeData.Instance().StopTimeAcceleration();
		m_ignoreInputTime = IGNORE_INPUT_TIME;
		
		FrontEndStateController.Instance().OnInfectedNodeSelected( location );
		
		GlobeController.Instance().AutoSpinToLocation( location.GetCoords() );
		
		FrontEndStateController.Instance().SendCurrentScreenMessage( "OnFastForwardSelectLocation", null );
	}
	
	private void OnHelicopterAttackFinished( HelicopterData helicopter )
	{
		HelicopterEvent( helicopter );
	}

	private void OnHelicopterDisinfectFinished( HelicopterData helicopter )
	{
		HelicopterEvent( helicopter );
	}

	private void OnHelicopterFullyRefueled( HelicopterData helicopter )
	{
		HelicopterEvent( helicopter );
	}

	private void OnOutbreakStarted( GlobeLocationData location )
	{
		LocationEvent( location );
	}

	private void OnOutbreakCreated( GlobeLocationData location )
	{
		LocationEvent( location );
	}

	private void OnMissionCreated( GlobeLocationData location )
	{
		LocationEvent( location );
	}

	private void OnLocationSignedUp( GlobeLocationData location )
	{
		LocationEvent( location );
	}

	private void Update () 
	{
		if ( m_speed != SpeedState.Normal )
		{
			// A time scale of exactly zero ends acceleration and resets the buttons.
			if ( TimeData.Instance().GetTimeScale() == 0.0f )
			{
				ResetButtons();
				TimeData.Instance().StopTimeAcceleration();
			}
		}

		HelicopterDataController helicopterController = HelicopterDataController.Instance();
		// This readiness scan matches DeployGroundTeamQuickLinkWidget. A newly ready team is
		// always recorded, but HelicopterEvent only acts on it while the speed is accelerated.
		m_teamsReadyForDeploy.RemoveAll(x=> x == null);

		for (int i = 0; i < helicopterController.GetNumHelicopters(); ++i)	
		{
			HelicopterData helicopter = helicopterController.GetHelicopterByIndex(i);

			bool readyForDeploy = false;
			if (helicopter.IsReadyForGroundMission()) 
			{
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());
				if (location.CanAGroundTeamGoIn())
				{
					readyForDeploy = true;
				}
			}

			if (m_teamsReadyForDeploy.Contains(helicopter) != readyForDeploy)
			{
				if (readyForDeploy)
				{
					m_teamsReadyForDeploy.Add(helicopter);
					HelicopterEvent(helicopter);
				}
				else
				{
					m_teamsReadyForDeploy.Remove(helicopter);
				}
			}
		}

		// Once the timer reaches zero or below, SetMediumSpeed and SetFastSpeed accept input
		// again.
		if ( m_ignoreInputTime > 0 )
		{
			m_ignoreInputTime -= Time.deltaTime;
		}
	}
}
