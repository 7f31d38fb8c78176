/*
 * Drives the first-aid button, which switches between available and inactive looks depending on
 * packs left and whether the controller can apply one. It shows a gold button once packs run out
 * and spends a pack to heal on click.
 */
using UnityEngine;

class HealthPackWidget : MonoBehaviour
{
	UILabel m_numPacksLabel;

	GameObject m_activeState;
	GameObject m_inactiveState;

	GameObject m_goldButton;

	void Awake()
	{
		m_numPacksLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumLabel", true);

		m_activeState = GameObjectUtils.FindChildGameObject( transform, "FirstAid_Available");
		m_inactiveState = GameObjectUtils.FindChildGameObject( transform, "FirstAid_Inactive");

		m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");
		UILabel goldLabel = m_goldButton.GetComponentInChildren<UILabel>();
		goldLabel.text = "DEPRECATED";
	}

	void OnEnable()
	{
		UpdateView();
	}

	void Update()
	{
		if (LocalSoldierController.Instance() == null)
			return;
		
		// The button is enabled only with at least one pack and a soldier that can take one; the
		// active and inactive objects are always set to opposite states.
		bool packCountZero = (PlayerData15.Instance().GetNumHealthPacks() <= 0);
		bool enabled = !packCountZero && LocalSoldierController.Instance().CanApplyHealthPack();

		if (m_activeState.activeInHierarchy != enabled)
		{
			GameObjectUtils.SetActiveRecursively(m_activeState, enabled);
		}
		if (m_inactiveState.activeInHierarchy == enabled)
		{
			GameObjectUtils.SetActiveRecursively(m_inactiveState, !enabled);
		}

		if (m_goldButton.activeInHierarchy != packCountZero)
		{
			GameObjectUtils.SetActiveRecursively(m_goldButton, packCountZero);
		}
	}

	/// <summary>
	/// The count label is refreshed only here, which runs on enable, after a click and after a
	/// confirmed purchase, not every frame.
	/// </summary>
	void UpdateView()
	{
		m_numPacksLabel.text = "" + PlayerData15.Instance().GetNumHealthPacks();
	}

	// When the healthpack button is clicked, try and heal your current soldier.
	void OnClick()
	{
		if (PlayerData15.Instance().GetNumHealthPacks() > 0 && LocalSoldierController.Instance().CanApplyHealthPack())
		{
			PlayerData15.Instance().SpendHealthPack();
			LocalSoldierController.Instance().ApplyHealthPack();
			UpdateView();
		}
	}

	// confirmation spend gold button has been clicked
	void OnGoldClicked()
	{
		HUDPanelController.Instance().SpendGold(OnGoldSpendConfirmed);
	}

	private void OnGoldSpendConfirmed(bool confirmed)
	{
		if (confirmed)
		{
			// A confirmed purchase adds five packs and relabels the count; the gold button then
			// hides on the next Update.
			PlayerData15.Instance().AddHealthPacks(5);
			UpdateView();
		}
	}
}
