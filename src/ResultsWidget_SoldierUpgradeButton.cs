/*
 * On click, it sets up the training screen for the soldier given to Init and sends the training
 * flow event; it does nothing before Init.
 */
using UnityEngine;

public class ResultsWidget_SoldierUpgradeButton : MonoBehaviour
{
	private SoldierData m_soldier;
	
	public void Init(SoldierData soldier)
	{
		m_soldier = soldier;
	}
	
	private void OnClick()
	{
		if(m_soldier != null)
		{
			SoldierTrainingScreen.InitScreen(m_soldier);
			FEFlowController.Instance().SendFlowEvent("ON_SOLDIER_TRAINING");			
		}
	}
}
