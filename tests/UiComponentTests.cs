using UnityEngine;
using Xunit;

/// <summary>
/// The project's own UI components, through the screens and widgets that use them.
/// </summary>
public class UiComponentTests : GameTest
{
	/// <summary>A roster whose soldier prefab holds one SoldierStat child per stat, and a soldier made from it.</summary>
	private static SoldierData MakeSoldier(int xp)
	{
		// Each of the five stat children is named by casting 0 to 4 to eSoldierStat, so the prefab
		// carries one SoldierStat per enum value from ACCURACY's index upward.
		GameObject prefab = Engine.NewPrefab("Soldier");
		for (int i = 0; i < 5; ++i)
		{
			Child(prefab, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
		}
		prefab.AddComponent<SoldierData>();
		GameObject rosterObject = new GameObject("SoldierRoster");
		// The roster object stays inactive while its prefab and XP cost curve are assigned,
		// because Unity defers Awake on an inactive object until it is activated; activating it
		// afterwards means the roster starts up with both fields already set.
		rosterObject.SetActive(false);
		SoldierRoster roster = rosterObject.AddComponent<SoldierRoster>();
		roster.m_soldierPrefab = prefab;
		// A single curve serves every stat; the tests below rely on it giving a first upgrade cost
		// of 500 XP.
		roster.m_xpCostCurves = new NormalisedAnimationCurve[] { new NormalisedAnimationCurve(0, 10, 500, 5000) };
		rosterObject.SetActive(true);
		Make<PlayerData15>().Reset();
		Make<StatsData>();
		SoldierData soldier = ((GameObject)Object.Instantiate(prefab)).GetComponent<SoldierData>();
		// One engine step runs between instantiating the soldier and awarding XP, so the new
		// soldier's start-up has happened before AwardXP.
		Engine.Step();
		soldier.AwardXP(xp);
		return soldier;
	}

	/// <summary>A SimpleStateMachine under parent with one child per state, each holding the named labels.</summary>
	private static SimpleStateMachine MakeStates(GameObject parent, string name, string[] states, params string[] labels)
	{
		// Each state becomes a child of the machine object and gets its own copy of every label,
		// so a label can be read from whichever state is current.
		GameObject machine = Child(parent, name);
		foreach (string state in states)
		{
			GameObject stateObject = Child(machine, state);
			foreach (string label in labels)
			{
				Child(stateObject, label).AddComponent<UILabel>();
			}
		}
		return machine.AddComponent<SimpleStateMachine>();
	}

	private static string Label(GameObject parent, string name)
	{
		// The lookup passes true, and the tests use it from a slot root to reach labels nested
		// inside state objects, which suggests it searches deeper than direct children.
		return GameObjectUtils.GetChildComponent<UILabel>(parent.transform, name, true).text;
	}

	[Fact]
	public void TrainingButtonOffersTheUpgradeOnlyWhenTheSoldierCanAffordIt()
	{
		// At 499 XP the soldier is one short of the 500 cost, which is the boundary this test
		// checks from both sides.
		SoldierData soldier = MakeSoldier(499);
		GameObject panel = new GameObject("Training");
		Child(panel, "CODE_XP").AddComponent<UILabel>();
		string[] states = { "UpgradeButton", "Unavailable" };
		GameObject accuracy = Child(panel, "Accuracy");
		Child(accuracy, "CODE_Level").AddComponent<UILabel>();
		SimpleStateMachine accuracyState = MakeStates(accuracy, "State", states, "CODE_XPCost");
		accuracy.AddComponent<SoldierTrainingButton>().m_statType = eSoldierStat.ACCURACY;
		GameObject locked = Child(panel, "Locked");
		SimpleStateMachine lockedState = MakeStates(locked, "State", states, "CODE_XPCost");
		// This button keeps the default m_statType and has no CODE_Level label; the test only
		// checks that it stays Unavailable after the XP change.
		locked.AddComponent<SoldierTrainingButton>();
		SoldierTrainingWidget widget = panel.AddComponent<SoldierTrainingWidget>();

		widget.Init(soldier);
		Assert.True(accuracyState.IsState("Unavailable"));
		Assert.False(accuracyState.GetStateObject("UpgradeButton").activeSelf);
		Assert.Equal("500", Label(accuracyState.GetCurrentStateGameObject(), "CODE_XPCost"));
		Assert.Equal("1", Label(accuracy, "CODE_Level"));
		// The panel's XP label shows the soldier's raw total, 499 here.
		Assert.Equal("499", Label(panel, "CODE_XP"));

		soldier.AwardXP(1);
		// Init is called again after the extra point so the widget reads the new 500 XP total; at
		// exactly the cost, the accuracy button switches to UpgradeButton.
		widget.Init(soldier);
		Assert.True(accuracyState.IsState("UpgradeButton"));
		Assert.False(accuracyState.GetStateObject("Unavailable").activeSelf);
		Assert.Equal("500", Label(accuracyState.GetCurrentStateGameObject(), "CODE_XPCost"));
		Assert.True(lockedState.IsState("Unavailable"));
	}

	/// <summary>
	/// A screen manager holding the save screen (its slot grid filled from a slot prefab with
	/// selected and unselected looks) and the yes/no dialog with its two buttons, after saving
	/// two manual games and an autosave.
	/// </summary>
	private static PauseWidget_SaveGameSelector MakeSaveScreen()
	{
		Make<ExtractionData>();
		SaveGameManager saves = Make<SaveGameManager>();
		saves.ManualSave("First");
		saves.ManualSave("Second");
		// Three saves are made in order First, Second, then the autosave, so the screen has three
		// slots to list.
		saves.AutoSave();

		GameObject slot = Engine.NewPrefab("Slot");
		MakeStates(slot, "STATES", new string[] { "SELECTED", "UNSELECTED" }, "CODE_DetailsLabel", "CODE_Date", "CODE_Time", "AutoSaveLabel");
		slot.AddComponent<PauseWidget_SaveGameSlot>();
		FEScreenManager screens = Make<FEScreenManager>();
		GameObject screen = Child(screens.gameObject, "SaveScreen");
		Child(screen, "SaveGameSlots").AddComponent<GridPopulator>().m_itemPrefab = slot;
		PauseWidget_SaveGameSelector selector = screen.AddComponent<PauseWidget_SaveGameSelector>();

		GameObject dialog = Child(screens.gameObject, "YesNoDialog");
		dialog.AddComponent<YesNoDialog>();
		Child(dialog, "MessageLabel").AddComponent<UILabel>();
		foreach (string answer in new string[] { "Yes", "No" })
		{
			UIButtonMessage button = Child(dialog, answer).AddComponent<UIButtonMessage>();
			button.target = dialog;
			// Each button sends OnYesClicked or OnNoClicked to the dialog, built from its answer
			// name.
			button.functionName = "On" + answer + "Clicked";
		}
		// The dialog starts inactive, and only SaveScreen is pushed, so the dialog is shown only
		// when a delete asks for it.
		dialog.SetActive(false);
		screens.PushScreen("SaveScreen");
		return selector;
	}

	private static Transform Slot(PauseWidget_SaveGameSelector selector, int index)
	{
		// Slots are found by their index as the child name under the grid, so index 0 is the first
		// slot listed.
		return selector.GetComponentInChildren<SRUIGrid>().transform.Find(index.ToString());
	}

	[Fact]
	public void SaveScreenListsOneSelectableSlotPerSaveNewestFirst()
	{
		PauseWidget_SaveGameSelector selector = MakeSaveScreen();

		Transform grid = selector.GetComponentInChildren<SRUIGrid>().transform;
		Assert.Equal(3, grid.childCount);
		// Newest first: index 0 is the autosave, 1 is "Second" and 2 is "First"; the details label
		// is filled inside each state object as well as being reachable from the slot root.
		Assert.Equal("AutoSave", Label(Slot(selector, 0).Find("STATES/UNSELECTED").gameObject, "CODE_DetailsLabel"));
		Assert.Equal("Second", Label(Slot(selector, 1).Find("STATES/SELECTED").gameObject, "CODE_DetailsLabel"));
		Assert.Equal("First", Label(Slot(selector, 2).gameObject, "CODE_DetailsLabel"));
		// Different local positions show the grid has laid the slots out instead of stacking them.
		Assert.NotEqual(Slot(selector, 1).localPosition, Slot(selector, 2).localPosition);

		UICamera.HostClick(Slot(selector, 1).gameObject);
		Assert.True(Slot(selector, 1).GetComponentInChildren<SimpleStateMachine>().IsState("SELECTED"));
		// Clicking a second slot deselects the first, so at most one slot is SELECTED at a time.
		UICamera.HostClick(Slot(selector, 2).gameObject);
		Assert.True(Slot(selector, 1).GetComponentInChildren<SimpleStateMachine>().IsState("UNSELECTED"));
		Assert.True(Slot(selector, 2).GetComponentInChildren<SimpleStateMachine>().IsState("SELECTED"));
	}

	[Fact]
	public void DeletingASaveAsksYesOrNoAndTheListShrinksOnYes()
	{
		PauseWidget_SaveGameSelector selector = MakeSaveScreen();
		GameObject dialog = FEScreenManager.Instance().transform.Find("YesNoDialog").gameObject;
		// Slot 1 ("Second") is selected so the delete acts on it.
		UICamera.HostClick(Slot(selector, 1).gameObject);

		selector.SendMessage("OnDeleteClicked");
		Assert.True(FEScreenManager.Instance().IsAtScreen("YesNoDialog"));
		Assert.Equal("TEXT_SaveGame_ConfirmDelete", Label(dialog, "MessageLabel"));
		UICamera.HostClick(dialog.transform.Find("No").gameObject);
		Assert.False(dialog.activeSelf);
		// Answering No only closes the dialog; all three saves remain.
		Assert.Equal(3, SaveGameManager.Instance().GetNumSlots());

		selector.SendMessage("OnDeleteClicked");
		UICamera.HostClick(dialog.transform.Find("Yes").gameObject);
		// One step after Yes lets the deletion and grid rebuild happen before the counts are
		// checked.
		Engine.Step();
		Assert.Equal(2, SaveGameManager.Instance().GetNumSlots());
		Assert.Equal(2, selector.GetComponentInChildren<SRUIGrid>().transform.childCount);
		// With "Second" gone, the list rebuilds as AutoSave then First, so "First" moves from
		// index 2 to index 1.
		Assert.Equal("First", Label(Slot(selector, 1).gameObject, "CODE_DetailsLabel"));
	}

	[Fact]
	public void ResultsCountTheMissionPayoutUpThenAwardItAndEndTheTicker()
	{
		SigslotSignals.RegisterAll();
		PlayerData15 player = Make<PlayerData15>();
		player.Reset();
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		Make<CurrentMissionSetup>().m_rewards = new MissionRewards();
		// The mission pays 1000 credits and 3 research points; the bonus label shows the research
		// reward as "+3" before results start.
		CurrentMissionSetup.Instance().m_rewards.SetRewards(1000, 3, null);
		CurrentMissionResults results = Make<CurrentMissionResults>();
		results.m_modeResults = new ExterminationResults(0.5f, 0.0f);
		results.m_teamExtracted = false;

		GameObject panel = new GameObject("Resources");
		Child(panel, "CODE_BonusCredits").AddComponent<UILabel>();
		Child(panel, "CODE_BonusResearchPoints").AddComponent<UILabel>();
		foreach (string name in new string[] { "CODE_Credits", "CODE_ResearchPoints" })
		{
			GameObject ticker = Child(panel, name);
			ticker.AddComponent<UILabel>();
			ticker.AddComponent<UILabelNumberTicker>();
		}
		panel.AddComponent<ResultsWidget_PlayerResources>();
		PlayMakerFSM fsm = panel.AddComponent<PlayMakerFSM>();
		fsm.AddState("Counting");
		fsm.AddState("Done");
		fsm.AddTransition("Counting", "ON_TICKER_END", "Done");
		Assert.Equal("+3", Label(panel, "CODE_BonusResearchPoints"));
		// Before StartResults the credits ticker shows the player's unchanged total.
		Assert.Equal(credits.ToString(), Label(panel, "CODE_Credits"));

		panel.SendMessage("StartResults", fsm);
		Engine.Step(15);
		int shown = int.Parse(Label(panel, "CODE_Credits"));
		// After 15 steps the ticker is partway, strictly between the old total and old total plus
		// 1000, while the player's stored credits are untouched until the count finishes.
		Assert.InRange(shown, credits + 1, credits + 999);
		Assert.Equal(credits, player.GetNumCredits());
		Assert.Equal("Counting", fsm.ActiveStateName);

		// After 30 more steps the count is complete: both labels show the new totals, the rewards
		// are added to the player, and ON_TICKER_END moves the FSM from Counting to Done.
		Engine.Step(30);
		Assert.Equal((credits + 1000).ToString(), Label(panel, "CODE_Credits"));
		Assert.Equal((research + 3).ToString(), Label(panel, "CODE_ResearchPoints"));
		Assert.Equal(credits + 1000, player.GetNumCredits());
		Assert.Equal(research + 3, player.GetNumResearchPoints());
		Assert.Equal("Done", fsm.ActiveStateName);
	}

	[Fact]
	public void HudShowsChainKillsInTurnAndRewritesTheChainLine()
	{
		MessageManager2d messages = Make<MessageManager2d>();
		messages.m_primaryLabel = Child(messages.gameObject, "Primary").AddComponent<UILabel>();
		messages.m_tertiaryLabel = Child(messages.gameObject, "Tertiary").AddComponent<UILabel>();
		PlayerScore score = Make<PlayerScore>();
		Engine.Step();

		score.SetChain(3);
		// A chain of 3 writes the chain line into the tertiary label straight away.
		Assert.NotEqual(string.Empty, messages.m_tertiaryLabel.text);
		score.AwardChainBonus(3);
		score.AwardChainBonus(4);
		string first = messages.m_primaryLabel.text;
		Assert.NotEqual(string.Empty, first);

		// Two chain bonuses were awarded; the primary label is still filled after 91 steps and
		// empty after 182, so the messages last longer than a single 91-step wait.
		Engine.Step(91);
		Assert.NotEqual(string.Empty, messages.m_primaryLabel.text);
		Engine.Step(91);
		Assert.Equal(string.Empty, messages.m_primaryLabel.text);
		Assert.NotEqual(string.Empty, messages.m_tertiaryLabel.text);
		// The chain line stays up after the kill messages clear and is emptied only when the chain
		// falls to 1.
		score.SetChain(1);
		Assert.Equal(string.Empty, messages.m_tertiaryLabel.text);
		Assert.Equal(2, score.GetNumChainBonuses());
	}

	[Fact]
	public void EarlyMissionHintsPauseTheGameInTheHelpPopupUntilItIsClicked()
	{
		Make<TimeScaleController>();
		Make<InGameProgressionData>();
		Make<CurrentMissionSetup>();
		GameObject popupObject = new GameObject("HudHelpPopUp");
		GameObject panel = Child(popupObject, "Panel");
		UILabel message = Child(panel, "Message").AddComponent<UILabel>();
		GameObject boss = Child(panel, "Boss");
		popupObject.AddComponent<HudHelpPopUp>().m_bossPortrait = boss;
		Hints hints = Make<Hints>();
		Engine.Step();
		// The popup panel starts hidden until a hint is shown.
		Assert.False(panel.activeSelf);

		hints.SendMessage("ShowHint", "Reload");
		Assert.True(panel.activeSelf);
		Assert.True(boss.activeSelf);
		Assert.Equal("Reload", message.text);
		// Showing the hint opens the panel with the boss portrait and the hint text, and sets the
		// time scale to 0.
		Assert.Equal(0.0f, Time.timeScale);

		UICamera.HostClick(popupObject);
		Assert.False(panel.activeSelf);
		Assert.False(HudHelpPopUp.Instance().IsShowing());
		// Clicking the popup hides the panel, clears IsShowing and sets the time scale back to 1.
		Assert.Equal(1.0f, Time.timeScale);
	}
}
