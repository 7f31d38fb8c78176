/*
 * A PlayMaker action that commits the current mission results, then has the flow controller load
 * the front end, and finishes at once. Each step is skipped if its singleton is missing.
 */
using UnityEngine;
using HutongGames.PlayMaker;

//-------------------------------------------------------------------------
public class ResultsAction_ContinueToFrontend : FsmStateAction
{
	// Code that runs on entering the state.
	public override void OnEnter()
	{
		if ( CurrentMissionResults.Instance() != null )
		{
			CurrentMissionResults.Instance().ApplyResults();
		}

		if ( FlowController.Instance() != null )
		{
			FlowController.Instance().LoadFrontEnd();
		}

		Finish();
	}
}
