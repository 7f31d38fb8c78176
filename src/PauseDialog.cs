/*
 * Pause menu that, while enabled, stops FETimeManager and holds a time-scale pause request, then
 * restores both when disabled. The quit-campaign button shows only while a stage is in progress,
 * and the cloud button only when cloud backup is enabled. Quitting asks for confirmation, and
 * declining returns to the pause dialog.
 */
using UnityEngine;

internal class PauseDialog : MonoBehaviour
{
	private bool m_gamePausedWhenOpened;

	private GameObject m_quitButton;

	private GameObject m_r2NetworkButton;

	private void Awake()
	{
		this.m_quitButton = GameObjectUtils.FindChildGameObject(base.transform, "QuitCampainButton");
		this.m_r2NetworkButton = GameObjectUtils.FindChildGameObject(base.transform, "CloudButton");
	}

	private void OnEnable()
	{
		if (FETimeManager.Instance())
		{
			// Remembers whether FETimeManager was enabled, so OnDisable restores that exact state
			// rather than forcing it on.
			this.m_gamePausedWhenOpened = FETimeManager.Instance().enabled;
			FETimeManager.Instance().enabled = false;
			TimeScaleController.Instance().AddPauseRequest(base.gameObject, 0f);
			GameObjectUtils.SetActiveRecursively(this.m_quitButton, GameStateDataController.Instance().IsStageInProgress());
		}
		if (!BuildSettings.EnableCloudBackup())
		{
			GameObjectUtils.SetActiveRecursively(this.m_r2NetworkButton, false);
		}
	}

	private void OnDisable()
	{
		TimeScaleController.Instance().RemovePauseRequest(base.gameObject);
		if (FETimeManager.Instance() != null)
		{
			FETimeManager.Instance().enabled = this.m_gamePausedWhenOpened;
		}
	}

	private void OnCloseClicked()
	{
		// The screen is removed from FEScreenManager under this GameObject's name before the
		// dialog hides.
		FEScreenManager.Instance().RemoveScreen(base.name);
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
	}

	private void OnTutorialClicked()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		MetaGameTutorialWidget.Instance().Show(false);
	}

	private void OnQuitCampaignClicked()
	{
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowYesNo(Localization.Get("TEXT_Confirm_Quit_Campaign"), Localization.Get("TEXT_Confirm_Yes"), Localization.Get("TEXT_Confirm_No"), new YesNoCallback(this.ConfirmQuitCampaign));
		}
		else
		{
			DialogManager.Instance().ShowYesNo("You will lose the soldiers you recruited, guns bought, and money earned in this campaign. Are you sure?", "Yes", "No", new YesNoCallback(this.ConfirmQuitCampaign));
		}
	}

	private void ConfirmQuitCampaign(bool yes)
	{
		if (yes)
		{
			// Confirming quits the stage and moves to the doomsday screen; declining reopens the
			// pause dialog through DialogManager.
			ExtractionData.Instance().QuitStage();
			FrontEndStateController.Instance().TransitionToNewScreen("DoomsdayScreen");
			GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		}
		else
		{
			DialogManager.Instance().ShowPause();
		}
	}
}
