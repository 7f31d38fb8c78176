using UnityEngine;

///\class HUDPanelController
///\brief Toggles the visibility of the panels on the HUD.
class HUDPanelController : MonoBehaviour
{
	UIPanel[] m_gamePanels;
	UIPanel m_pausePanel;
	UIPanel m_mapPanel;
	UIPanel m_tutorialPanel;
	RevivePanel m_revivalPanel;
	ConfirmQuitDialog m_quitDialog;
	ConfirmSpendGoldDialog m_spendGoldDialog;

	TutorialWidget m_tutorials;

	/// <summary>Singleton for easy access.</summary>
	static HUDPanelController g_instance = null;

	/// <summary>Accessor for singleton.</summary>
	public static HUDPanelController Instance() { return g_instance; }

	void Awake()
	{
		g_instance = this;

		Transform gamePanelRoot = transform.FindChild("GamePanel");
		// true includes inactive children, so game panels that are hidden are collected too.
		m_gamePanels = gamePanelRoot.GetComponentsInChildren<UIPanel>(true);

		m_pausePanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "PausePanel", true);
		m_mapPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "MapPanel", true);
		m_tutorialPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "TutorialPanel", true);
		m_revivalPanel = GameObjectUtils.GetChildComponent<RevivePanel>(transform, "RevivePanel", true);
		m_quitDialog = gameObject.GetComponentInChildren<ConfirmQuitDialog>();
		m_spendGoldDialog = gameObject.GetComponentInChildren<ConfirmSpendGoldDialog>();

		m_tutorials = gameObject.GetComponentInChildren<TutorialWidget>();

		foreach (UIPanel panel in m_gamePanels)
		{
			// Game panels are toggled through their enabled flag, keeping them active, while the
			// overlay panels are switched off as whole objects.
			panel.enabled = true;
		}
		// Disable the rest
		GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_spendGoldDialog.gameObject, false);
	}

	///\fn void OnMapOpenClicked()
	///\brief Fires when the map is turned on. Stops the game and hides normal controls.
	void OnMapOpenClicked()
	{
		InGameMap.Instance().EnableMap();
		// Audio mix 0 while the map is open. Every close path must restore it to 1.
		AudioManager.Instance().SetMix(0.0f);

		// Disable normal panels.
		foreach (UIPanel panel in m_gamePanels)
		{
			panel.enabled = false;
		}

		GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, true);
	}

	///\fn void OnMapCloseClicked()
	///\brief Fires when the map is turned off. Resumes the game and shows the normal controls.
	void OnMapCloseClicked()
	{
		InGameMap.Instance().DisableMap();
		AudioManager.Instance().SetMix(1.0f);
		GameObjectUtils.SetActiveRecursively(m_mapPanel.gameObject, false);

		foreach (UIPanel panel in m_gamePanels)
		{
			panel.enabled = true;
		}
	}

	///\fn void OnPauseClicked()
	///\brief Fires when the player has paused the game. Shows the pause panel.
	void OnPauseClicked()
	{
		// Pausing is ignored while the tutorial panel is open, since the pause panel is already
		// hidden under it.
		if (m_tutorialPanel.gameObject.activeInHierarchy)
			return;

		if (MessageManager2d.Instance() != null)
		{
			MessageManager2d.Instance().Clear();
		}
		if (MessageManager3d.Instance() != null)
		{
			MessageManager3d.Instance().Clear();
		}

		AudioManager.Instance().SetMix(0.0f);
		// The request is keyed on the panel object, so removing it needs that same object.
		TimeScaleController.Instance().AddPauseRequest(m_pausePanel.gameObject, 0);
		GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, true);
	}

	///\fn void OnUnpauseClicked()
	///\brief Fires when the player has unpaused the game. Hides the pause panel.
	void OnUnpauseClicked()
	{
		AudioManager.Instance().SetMix(1.0f);
		TimeScaleController.Instance().RemovePauseRequest(m_pausePanel.gameObject);
		GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
	}

	///\fn void OnTutorialClicked()
	///\brief Fires when the player has clicked the Tutorial button. Shows the tutorial panel.
	void OnTutorialClicked()
	{
		// The pause request from OnPauseClicked stays active while the tutorial is open.
		GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, true);
	}

	///\fn void OnTutorialContinueClicked()
	///\brief Fires when the player closes the tutorial panel. Goes back to the pause panel.
	void OnTutorialContinueClicked()
	{
		GameObjectUtils.SetActiveRecursively(m_tutorialPanel.gameObject, false);
		GameObjectUtils.SetActiveRecursively(m_pausePanel.gameObject, true);
	}

	///\fn void ShowRevivePanel(int soldierIndex, LocalPlayer player, Health health)
	///\brief Pops up the dialog that allows the player to revive a solder with gold.
	public void ShowRevivePanel(int soldierIndex, LocalPlayer player, Health health)
	{
		if (m_tutorialPanel.gameObject.activeInHierarchy)
			return;

		if (MessageManager2d.Instance() != null)
		{
			MessageManager2d.Instance().Clear();
		}
		if (MessageManager3d.Instance() != null)
		{
			MessageManager3d.Instance().Clear();
		}

		AudioManager.Instance().SetMix(0.0f);
		TimeScaleController.Instance().AddPauseRequest(m_revivalPanel.gameObject, 0);
		GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, true);
		// Init runs after activation, so the panel's Awake has already found its labels.
		m_revivalPanel.Init(soldierIndex, player, health);
	}

	///\fn void CloseRevivalPanel()
	///\brief Hides the revival panel.
	public void CloseRevivalPanel()
	{
		AudioManager.Instance().SetMix(1.0f);
		TimeScaleController.Instance().RemovePauseRequest(m_revivalPanel.gameObject);
		GameObjectUtils.SetActiveRecursively(m_revivalPanel.gameObject, false);
	}

	public bool IsRevivalPanelShowing()
	{
		return m_revivalPanel.gameObject.activeInHierarchy;
	}

	///\fn void SpendGold(ConfirmSpendGoldDialog.SpendGoldCallback callback)
	///\brief Pops up a dialog that allows the player to spend gold on stuff.
	public void SpendGold(ConfirmSpendGoldDialog.SpendGoldCallback callback)
	{
		m_spendGoldDialog.Init(callback);
	}

	void Update()
	{
		// Android back button, simulated with Esc elsewhere
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_quitDialog.gameObject.activeInHierarchy)
			{
				GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, false);
				return;
			}

			if (m_mapPanel.gameObject.activeInHierarchy)
			{
				OnMapCloseClicked();
				return;
			}
			else if (m_tutorials.IsShowingTutorial())
			{
				m_tutorials.CloseTutorial();
				return;
			}

			if (m_tutorialPanel.gameObject.activeInHierarchy)
			{
				OnTutorialContinueClicked();
				return;
			}
			else if (m_pausePanel.gameObject.activeInHierarchy)
			{
				OnUnpauseClicked();
				return;
			}
			else if (m_revivalPanel.gameObject.activeInHierarchy)
			{
				// Backing out of the revive dialog counts as abandoning the soldier.
				m_revivalPanel.OnAbandonClicked();
				return;
			}
			else if (HudHelpPopUp.Instance().IsShowing())
			{
				HudHelpPopUp.Instance().Close();
				return;
			}
			else if (HintBar.Instance() != null && HintBar.Instance().IsShowingMessage())
			{
				HintBar.Instance().KillMessage();
				return;
			}

			GameObjectUtils.SetActiveRecursively(m_quitDialog.gameObject, true);
			m_quitDialog.Init();
		}
	}
}
