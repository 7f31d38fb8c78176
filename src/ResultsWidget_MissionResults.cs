/*
 * A results-screen panel that shows the mission type, location and progress against target, then
 * counts the progress up from zero. On enable it fills its labels from CurrentMissionSetup and
 * CurrentMissionResults, or from fixed sample values when those are unavailable. StartResults,
 * given a PlayMaker FSM, runs a coroutine that starts the ticker, waits for it to stop and sends
 * m_finishedEvent to that FSM.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class ResultsWidget_MissionResults : MonoBehaviour 
{
	private SimpleStateMachine m_missionTypeStateMachine	= null;
	public string m_finishedEvent						= "ON_TICKER_END";			///< Event send to playmaker FSM at end of results ticker.

	private UILabel m_locationLabel							= null;
	private UILabel m_missionStatResultLabel				= null;
	private UILabel m_missionStatTargetLabel				= null;
	private UILabelNumberTicker m_resultTicker				= null;
	private int m_missionProgress							= 0;

	//-----------------------------------------------------------------------
	void Awake()
	{
		m_missionTypeStateMachine			= GameObjectUtils.GetChildComponent<SimpleStateMachine>( transform, "MissionType", true );
		m_locationLabel						= GameObjectUtils.GetChildComponent<UILabel>( transform, "CODE_LocationLabel", true );
		m_missionStatResultLabel			= GameObjectUtils.GetChildComponent<UILabel>( transform, "CODE_MissionResultStat", true );
		m_missionStatTargetLabel			= GameObjectUtils.GetChildComponent<UILabel>( transform, "CODE_MissionTargetStat", true );
		// Same child as the result label: the ticker animates the number shown there.
		m_resultTicker						= GameObjectUtils.GetChildComponent<UILabelNumberTicker>( transform, "CODE_MissionResultStat", true );
	}

	//-----------------------------------------------------------------------
	void OnEnable()
	{
		// Resets the mission-type display before one of the branches below chooses a state.
		m_missionTypeStateMachine.SetState( null, false );

		if ( CurrentMissionSetup.Instance() != null && CurrentMissionResults.Instance() != null
			&& CurrentMissionResults.Instance().m_modeResults != null)
		{
			// The state is picked by the mode's ToString name, so MissionType needs a state with
			// exactly that name for each mode.
			m_missionTypeStateMachine.SetState( CurrentMissionSetup.Instance().GetMode().ToString(), false );

			int missionTarget			= CurrentMissionResults.Instance().m_modeResults.GetTarget();
			m_missionProgress			= CurrentMissionResults.Instance().m_modeResults.GetProgress();

			m_locationLabel.text		= CurrentMissionSetup.Instance().GetLocationName();
			// Starts at 0 because DoResultsTicker counts from 0 up to m_missionProgress.
			m_missionStatResultLabel.text	= "0";
			m_missionStatTargetLabel.text	= missionTarget.ToString();
		}
		else // Debugging from results screen directly
		{
			// With sample data the location label keeps whatever text it already had.
			m_missionTypeStateMachine.SetState( eMode.EXTERMINATE.ToString(), false );
			m_missionStatResultLabel.text	= "0";
			m_missionStatTargetLabel.text	= "20";
			m_missionProgress			= 20;
		}
	}

	//-----------------------------------------------------------------------
	void StartResults( PlayMakerFSM fsm )
	{
		StartCoroutine( DoResultsTicker( fsm ) );
	}

	//-----------------------------------------------------------------------
	private IEnumerator DoResultsTicker( PlayMakerFSM fsm )
	{
		// Counts from 0 to the stored progress; with the sample data that is 0 to 20.
		m_resultTicker.Go( 0, m_missionProgress );
		
		while( m_resultTicker.IsUpdating() )
		{
			// Yields one frame at a time until the ticker reports it has finished.
			yield return 0;
		}
		
		// Without an FSM the count still runs, but no event is sent.
		if ( fsm != null )
		{
			fsm.SendEvent( m_finishedEvent );		
		}
	}
}
