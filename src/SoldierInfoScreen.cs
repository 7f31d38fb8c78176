/*
 * Shows the name, level and display state of the soldier selected in FrontEndStateController, and
 * refreshes these labels whenever that soldier's location changes. OnTransitionToScreenStarted
 * must run first: it fetches the soldier, looks up the labels and passes the soldier to child
 * components through an OnSetSoldier message.
 */
using UnityEngine;

class SoldierInfoScreen : MonoBehaviour
{
	private SoldierData 		m_soldier;
	private UILabel 			m_nameLabel;
	private UILabel 			m_levelLabel;
	private UILabel 			m_StateLabel;

	/// <summary>
	/// Starts at AT_BASE, so a soldier already at base causes no refresh in Update; the first view
	/// comes from OnTransitionToScreenStarted.
	/// </summary>
	private eSoldierLocation	m_lastState = eSoldierLocation.AT_BASE;


	void Update()
	{
		// Polls every frame; m_soldier stays null until the screen transition starts.
		if (m_soldier != null && m_lastState != m_soldier.GetLocation())
		{
			m_lastState = m_soldier.GetLocation();
			UpdateView();
		}
	}

	void OnTransitionToScreenStarted()
	{
		m_soldier = FrontEndStateController.Instance().GetSelectedSoldier();

		m_nameLabel = GameObjectUtils.FindChildTransform(transform, "Name").GetComponentInChildren<UILabel>();
		m_levelLabel = GameObjectUtils.FindChildTransform(transform, "Level").GetComponentInChildren<UILabel>();
		m_StateLabel = GameObjectUtils.FindChildTransform(transform, "State").GetComponentInChildren<UILabel>();

		GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);

		UpdateView();

	}

	void UpdateView()
	{
		m_nameLabel.text = m_soldier.GetName();
		m_levelLabel.text = m_soldier.GetLevel().ToString();
		m_StateLabel.text = m_soldier.GetDisplayState();
	}

	void OnTrainClicked()
	{
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
	}	

	void OnBackClicked()
	{
		FrontEndStateController.Instance().PushScreen("SoldierRosterScreen");
	}

}
