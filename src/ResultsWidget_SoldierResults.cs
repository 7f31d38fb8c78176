/*
 * When enabled, it hands each child result item its soldier's mission result. If setup, results or
 * rewards data is missing, it gives one shared story-mode result to every item instead.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;

public class ResultsWidget_SoldierResults : MonoBehaviour
{
	private ResultsWidget_SoldierResultItem[] m_soldierWidgets;

	private void Awake()
	{
		// Includes inactive children, so items hidden at start still receive results.
		m_soldierWidgets = gameObject.GetComponentsInChildren<ResultsWidget_SoldierResultItem>(true);
	}
	
	private void OnEnable()
	{
		if (CurrentMissionSetup.Instance() != null && CurrentMissionResults.Instance() != null && CurrentMissionResults.Instance().m_modeResults != null && CurrentMissionSetup.Instance().m_rewards != null)
		{
			for(int a = 0; a < m_soldierWidgets.Length; a++)
			{
				// Items beyond the number of soldier results receive null, which switches them to
				// their Off state.
				if(a < CurrentMissionResults.Instance().m_soldierResults.Count)
				{
					// Set Soldier
					m_soldierWidgets[a].OnSetResult(CurrentMissionResults.Instance().m_soldierResults[a]);
				}
				else
				{
					// Turn off
					m_soldierWidgets[a].OnSetResult(null);
				}
			}
		}
		else
		{
			// Story mode only
			CurrentMissionResults.SoldierResult soldierResult = new CurrentMissionResults.SoldierResult();
			soldierResult.m_health = 0.1911447f;
			soldierResult.m_recoveryBonus = 0.690000000f;
			soldierResult.m_xp = 100;

			for(int a = 0; a < m_soldierWidgets.Length; a++)
			{
				// Set Soldier
				m_soldierWidgets[a].OnSetResult(soldierResult);
			}
		}
	}
}
