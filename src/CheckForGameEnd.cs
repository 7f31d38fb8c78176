/*
 * Polls the meta game state each frame and, once it is neither IN_PROGRESS nor NONE, spins the
 * globe and sends the front end into the success or failure results flow; on failure it first sets
 * the failed-results screen's MovieID.
 */
using UnityEngine;

public class CheckForGameEnd : MonoBehaviour
{
	private void Update () 
	{
		GameStateDataController.eMetaGameState gameState = GameStateDataController.Instance().GetMetaGameState();
		if(gameState != GameStateDataController.eMetaGameState.IN_PROGRESS && 
		   gameState != GameStateDataController.eMetaGameState.NONE)
		{
			GlobeController.Instance().AutoSpin();
			if(gameState == GameStateDataController.eMetaGameState.SUCCESS || 
			   gameState == GameStateDataController.eMetaGameState.FINISHED)
			{
				FEFlowController.Instance().SendFlowEvent("ON_STAGE_SUCCESS");
			}
			else
			{
				PlayMakerFSM resultsFSM = FEScreenManager.Instance().GetComponentOnScreen<PlayMakerFSM>("StageResultsFailed");

				// Any ended state other than SUCCESS or FINISHED counts as failure, and only
				// FAILED_POPULATION gets the failure movie; every other failure uses the explosion
				// movie.
				if(gameState == GameStateDataController.eMetaGameState.FAILED_POPULATION)
				{
					resultsFSM.FsmVariables.GetFsmString("MovieID").Value = "EndMovie_Failure";
				}
				else
				{
					resultsFSM.FsmVariables.GetFsmString("MovieID").Value = "EndMovie_EarthExplosion";
				}
				FEFlowController.Instance().SendFlowEvent("ON_STAGE_FAILED");
			}
		}
	}
}
