/*
 * A singleton set in Start, so Instance returns null to any caller that runs before that. The
 * working Show methods follow one pattern: store the message and callback in the target dialog's
 * statics through InitScreen, then push that dialog by name on FEScreenManager. The dialog's own
 * handler later calls back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen-based dialog front; ShowYesNo, ShowContinue and ShowPause open a screen; ShowCharacter opens the
/// CharacterDialog, found by its screen name but not stacked, as it hides itself, and IsShowing says whether it
/// is still up; the other methods only log an error.
/// </summary>
internal class DialogManager : MonoBehaviour {
	private static DialogManager g_instance = null;

	public static DialogManager Instance()
	{
		return g_instance;
	}
	
	private void Start () {
		g_instance = this;
	}
	
	public void CloseAll()
	{
        Debug.LogError("CloseAll");
	}

	/// <summary>
	/// Reads the activeSelf flag of the CharacterDialog object rather than checking the screen
	/// stack.
	/// </summary>
	public bool IsShowing()
	{
        return FEScreenManager.Instance().GetComponentOnScreen<CharacterDialog>("CharacterDialog").gameObject.activeSelf;
	}

	public void ShowPause()
	{
        FEScreenManager.Instance().PushScreen("PauseDialog");
	}

	/// <summary>
	/// InitScreen must run before PushScreen so the dialog already holds the message and callback
	/// when its transition starts.
	/// </summary>
	public void ShowYesNo(string message, string yesLabelString, string noLabelString, YesNoCallback callback )
	{
        YesNoDialog.InitScreen(message, callback);
        FEScreenManager.Instance().PushScreen("YesNoDialog");
	}

	/// <summary>
	/// Forwards to the two-argument overload.
	/// </summary>
	public void ShowContinue(string message, string buttonString, ContinueCallback callback )
	{
        ShowContinue(message, callback);
	}

	public void ShowContinue(string message, ContinueCallback callback )
	{
        ContinueDialog.InitScreen(message, callback);
        FEScreenManager.Instance().PushScreen("ContinueDialog");
	}

    public void ShowCharacter(string message, bool tickerText = true, float autoContinueAfterTime = 0f)
    {
        // Passes the message, ticker flag and auto-continue time straight to CharacterDialog.Init;
        // no screen is pushed.
        FEScreenManager.Instance().GetComponentOnScreen<CharacterDialog>("CharacterDialog").Init(message, tickerText, autoContinueAfterTime);
    }

    public void ShowCharacterSmall(string message, bool tickerText = true, float autoContinueAfterTime = 0f)
    {
        Debug.LogError("ShowCharacterSmall");
    }

    public void ShowCharacterGoto(string message, string gotoText, ContinueCallback callback, bool tickerText = true, float autoContinueAfterTime = 0f)
    {
        Debug.LogError("ShowCharacterGoto");
    }

    public void ShowConfirmQuitDialog()
    {
        Debug.LogError("ShowConfirmQuitDialog");
    }

	public void ShowOptions(string message, List<string> options, OptionsCallback callback)
    {
        Debug.LogError("ShowOptions");
    }
	
	public void ShowHelpDialog()
	{
        Debug.LogError("ShowHelpDialog");
	}

	public void CloseCharacter()
	{
        Debug.LogError("CloseCharacter");
	}

	public void ShowFillSpeedUp()
	{
        Debug.LogError("ShowFillSpeedUp");
	}

	public void ShowHelicopterAssign(string message, GlobeLocationData location, YesNoCallback callback)
	{
        Debug.LogError("ShowHelicopterAssign");
	}

	public void ShowGroundReport(GlobeLocationData location)
	{
        Debug.LogError("ShowGroundReport");
	}

	public void ShowProtectionMissionDetails(GlobeLocationData locationData)
	{
        Debug.LogError("ShowProtectionMissionDetails");
	}
}
