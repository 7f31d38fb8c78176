/*
 * Checks rules carried by shared game types: mission specs filed by mode, research point foul-play
 * detection, and the continue dialog's message and callback.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the shared enums, delegates and secure values carry.
/// </summary>
public class SharedRulesTests : GameTest
{
	[Fact]
	public void MissionSpecsFillTheSlotOfTheirSixValueMode()
	{
		MissionSpecController controller = Make<MissionSpecController>();
		MissionSpec reinforcement = Child(controller.gameObject, "Reinforcement").AddComponent<MissionSpec>();
		reinforcement.m_mode = eMode.REINFORCEMENT;
		MissionSpec tutorial = Child(controller.gameObject, "Tutorial").AddComponent<MissionSpec>();
		tutorial.m_mode = eMode.TUTORIAL;

		// One step lets the specs register. A mode with no spec, RESCUE here, returns null.
		Engine.Step();

		Assert.Same(reinforcement, MissionSpecController.Instance().GetSpecForMode(eMode.REINFORCEMENT));
		Assert.Same(tutorial, MissionSpecController.Instance().GetSpecForMode(eMode.TUTORIAL));
		Assert.Null(MissionSpecController.Instance().GetSpecForMode(eMode.RESCUE));
	}

	[Fact]
	public void ResearchPointsAboveWhatWasEarnedAreFoulPlay()
	{
		PlayerData15 player = Make<PlayerData15>();
		player.Reset();
		Assert.False(player.IsResearchPointsFoulPlay());

		// After Reset the points equal m_startNumResearchPoints, and adding 10 that were never
		// earned must flag foul play.
		Assert.Equal(player.m_startNumResearchPoints, player.GetNumResearchPoints());

		player.AdjustResearchPoints(10);
		Assert.True(player.IsResearchPointsFoulPlay());
	}

	[Fact]
	public void ContinueDialogShowsItsMessageAndCallsBackOnClick()
	{
		FEScreenManager screens = Make<FEScreenManager>();
		GameObject dialog = Child(screens.gameObject, "ContinueDialog");
		dialog.AddComponent<ContinueDialog>();
		UILabel label = Child(dialog, "MessageLabel").AddComponent<UILabel>();
		Make<DialogManager>();
		Engine.Step();
		bool continued = false;

		DialogManager.Instance().ShowContinue("Mission complete", () => continued = true);
		Assert.Equal("Mission complete", label.text);

		// Clicking the dialog runs the callback and removes the dialog from the screen stack.
		UICamera.HostClick(dialog);
		Assert.True(continued);
		Assert.False(screens.IsScreenOnStack("ContinueDialog"));
	}
}
