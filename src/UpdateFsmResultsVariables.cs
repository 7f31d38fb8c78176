/*
 * When enabled, and only if setup, results and rewards all exist, it copies mission outcome data
 * into variables of a PlayMaker FSM. It hides the player camera and sets the reward, unlock,
 * success and percentage variables. A coroutine then waits for the player resources widget to
 * initialise and raises the reward flag if bonuses were awarded.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

public class UpdateFsmResultsVariables : MonoBehaviour
{
	public PlayMakerFSM m_fsm;
	
	private FsmBool m_hasRewards;
	private FsmBool m_hasUnlock;
	private FsmBool m_missionState;
	private FsmInt m_rewardScale;

	private void Awake()
	{
		// Falls back to an FSM on the same object when none is assigned in the inspector, since
		// the variable lookups below need one.
		if(m_fsm == null)
		{
			m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		}

		// Get fsm variables
		m_hasRewards = m_fsm.FsmVariables.FindFsmBool("hasRewards");
		m_hasUnlock = m_fsm.FsmVariables.FindFsmBool("hasUnlock");
		m_missionState = m_fsm.FsmVariables.FindFsmBool("missionState");
		m_rewardScale = m_fsm.FsmVariables.FindFsmInt("rewardPercentage");
	}
	
	private void OnEnable()
	{
		if (CurrentMissionSetup.Instance() != null && CurrentMissionResults.Instance() != null && CurrentMissionResults.Instance().m_modeResults != null && CurrentMissionSetup.Instance().m_rewards != null)
		{
			PlayerCamera.Instance().gameObject.SetActive(false);
			
			// Rewards
			m_hasRewards.Value = CurrentMissionSetup.Instance().m_rewards.HasRewards();
			m_hasUnlock.Value = CurrentMissionSetup.Instance().IsUnlockMission() || CurrentMissionSetup.Instance().m_rewards.GetInventoryUnlocks().Count > 0;
	
			// Mission state
			m_missionState.Value = CurrentMissionResults.Instance().IsSuccess();
			
			// % Reward
			float percentage = CurrentMissionResults.Instance().GetRewardPercentage();
			// Stored as a whole percentage rounded down, so 0.756 becomes 75.
			m_rewardScale.Value = Mathf.FloorToInt(percentage * 100f);
			
			StartCoroutine(CheckForRewards());
		}
	}
	
	private System.Collections.IEnumerator CheckForRewards()
	{
		ResultsWidget_PlayerResources playerResources = GameObjectUtils.GetComponentInChildrenInactive<ResultsWidget_PlayerResources>(transform);
		if(playerResources != null)
		{
			while(!playerResources.Initialised())
			{
				yield return 0;
			}

			// This only ever sets the flag to true, so a reward already found in OnEnable is never
			// cleared here.
			if(playerResources.WereBonusesAwarded())
			{
				m_hasRewards.Value = true;
			}
		}
	}
}
