/*
 * Tests that drive the front-end screens end to end, from game data through simulated input to
 * visible widget state. Each test either boots the game to the mission screen or makes only the
 * managers it needs. It then builds the screen's GameObject hierarchy by child name, acts through
 * flow events, UICamera.HostClick, HostInput and Engine key, axis and frame calls, and asserts on
 * the game data and on which SimpleStateMachine state each widget shows. The private helpers at
 * the end build those hierarchies; the components under test look their children up by these
 * names. Singletons such as SoldierRoster, PlayerData15 and FEScreenManager carry state between
 * the steps of one test. Many assertions only hold after Engine.Step has run the frames that
 * Start, Update or a transition need.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The front-end screens, driven through the flow events and the clicks that UICamera
/// delivers, on the data that the start builds.
/// </summary>
public class FrontEndScreenTests : GameTest
{
	/// <summary>
	/// The roster is expected to open with 2 available soldiers and 5 recruits. Assigning moves one
	/// soldier from the available tab to the outpost tab. A capacity of 1 then makes the remaining
	/// soldier show SQUAD_FULL. One hire costs 1000 of the 1500 credits, and a second hire is
	/// refused.
	/// </summary>
	[Fact]
	public void RosterListsByTabHiresARecruitAndAssignsASoldierToTheHelicopter()
	{
		// 1500 credits are enough for exactly one hire at the cost the assertions below imply
		// (1500 - 1000 = 500), and not for a second.
		HelicopterData heli = BootToFrontEnd(1500);
		// The cost curve is replaced so the recruit price depends only on this test's data.
		SoldierRoster.Instance().m_costPerLevel = new NormalisedAnimationCurve(0, 20, 1000, 5000);
		// The screen hierarchy must exist before ON_ROSTER, so the screen manager can find
		// SoldierRosterScreen when the event pushes it.
		GameObject screen = RosterScreenObject();
		GameObject tabs = GameObjectUtils.FindChildGameObject(screen.transform, "Tabs");
		GameObject actions = GameObjectUtils.FindChildGameObject(screen.transform, "Actions");

		// The helicopter ID is given before the screen opens; the assign step below checks the
		// soldier is assigned to this helicopter.
		RosterScreen.InitScreen(heli.GetID());
		FEFlowController.Instance().SendFlowEvent("ON_ROSTER");
		Assert.True(FEScreenManager.Instance().IsAtScreen("SoldierRosterScreen"));
		// Tab counts are label text, read from the label under each tab's current state, so they
		// compare as strings.
		Assert.Equal("2", TabCount(tabs, "0_AVAILABLE"));
		Assert.Equal("5", TabCount(tabs, "3_RECRUITS"));
		Assert.True(IsState(actions, "ASSIGN"));

		// The assign button acts on the soldier the screen selects on entry, which the assertion
		// below expects to be the first soldier in the roster.
		SoldierData first = SoldierRoster.Instance().m_soldiers[0];
		// No frames are stepped after this HostClick, so the assertions expect the assign and the
		// widget refresh to happen within the click itself.
		UICamera.HostClick(Find(actions, "AssignButton"));
		Assert.True(first.IsAssignedToHelicopter(heli.GetID()));
		Assert.Equal("1", TabCount(tabs, "0_AVAILABLE"));
		Assert.Equal("1", TabCount(tabs, "1_AT_OUTPOST"));
		Assert.True(IsState(actions, "ASSIGNED"));

		// With one soldier already assigned, a capacity of 1 leaves no room. Selecting the only
		// soldier still in the available tab (grid item "0", now that the first has moved out)
		// must show SQUAD_FULL.
		heli.m_capacity = 1;
		Click(Find(screen, "Grid").transform.Find("0").gameObject);
		Assert.True(IsState(actions, "SQUAD_FULL"));

		Click(Find(tabs, "3_RECRUITS"));
		Assert.True(IsState(actions, "HIRE"));
		// The hire is expected to take 1000 credits: 1500 - 1000 = 500, and the recruit count
		// drops from 5 to 4.
		UICamera.HostClick(Find(actions, "HireButton"));
		Assert.Equal(500, PlayerData15.Instance().GetNumCredits());
		Assert.Equal("4", TabCount(tabs, "3_RECRUITS"));
		Click(Find(screen, "Grid").transform.Find("0").gameObject);
		// The next recruit shows CANT_AFFORD, so its price must exceed the 500 credits left.
		Assert.True(IsState(actions, "CANT_AFFORD"));
		// The selected recruit is captured before the click, so the test can check the click did
		// not hire it.
		SoldierData recruit = SoldierRosterListOf(screen).GetSelectedSoldier();
		// The hire button sits under the HIRE state, not the shown CANT_AFFORD state, yet it is
		// clicked directly. The soldier staying a recruit and the credits staying at 500 show the
		// hire is refused.
		UICamera.HostClick(Find(actions, "HireButton"));
		Assert.True(recruit.IsRecruit());
		Assert.Equal(500, PlayerData15.Instance().GetNumCredits());
	}

	/// <summary>
	/// Awarding 1500 XP and pressing the accuracy upgrade is expected to spend 1000 XP. Accuracy
	/// goes from 0 to 1 and the soldier's level rises by one. The XP label shows the remaining 500.
	/// </summary>
	[Fact]
	public void TrainingAStatSpendsXpAndRaisesTheStat()
	{
		BootToFrontEnd(0);
		// The assertions imply the first upgrade costs 1000 XP on this curve: 1500 - 1000 = 500.
		SoldierRoster.Instance().m_xpCostCurves[0] = new NormalisedAnimationCurve(0, 10, 1000, 5000);
		GameObject screen = RosterScreenObject();
		SoldierData soldier = SoldierRoster.Instance().m_soldiers[0];
		soldier.AwardXP(1500);
		// The level is read after the XP award, so the later level + 1 check isolates the effect
		// of the upgrade.
		int level = soldier.GetLevel();

		FEFlowController.Instance().SendFlowEvent("ON_ROSTER");
		// UpgradeButton is a state child several levels under Training/AccuracyButton, so Find
		// must search below direct children.
		UICamera.HostClick(Find(screen, "UpgradeButton"));

		Assert.Equal(500, soldier.GetAvailableXP());
		Assert.Equal(1, soldier.GetStatLevel(eSoldierStat.ACCURACY));
		Assert.Equal(level + 1, soldier.GetLevel());
		Assert.Equal("500", Find(screen, "CODE_XP").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// With 1000 credits, buying the 600-credit AK47 leaves 400 and makes it the soldier's primary.
	/// Switching back to the already owned MP5 costs nothing.
	/// </summary>
	[Fact]
	public void BuyingAWeaponSpendsCreditsAndArmsTheSoldierAndAnOwnedOneIsEquipped()
	{
		BootToFrontEnd(1000);
		// The nice name is what the weapon list shows; ListItem finds a row by this label text.
		Gun("AK47", 600).m_niceName = "AK47";
		// This frame lets the new gun register before the weapon screen is built and listed.
		Engine.Step();
		EquipmentDatabase.Instance().FindEquipment("MP5").m_niceName = "MP5";
		GameObject screen = WeaponScreenObject();
		GameObject buttons = Find(screen, "CODE_Buttons");
		SoldierData soldier = SoldierRoster.Instance().m_soldiers[0];
		// The soldier and the MP5 are selected before the flow events, so the weapon screen opens
		// on this soldier with the MP5 already selected.
		FrontEndStateController.Instance().SetSelectedSoldier(soldier);
		FrontEndStateController.Instance().SetSelectedEquipment(EquipmentDatabase.Instance().FindEquipment("MP5"));

		// The two events are sent in this order to reach SoldierWeaponSelectScreen, as the next
		// assertion checks.
		FEFlowController.Instance().SendFlowEvent("ON_SQUAD_INVENTRY");
		FEFlowController.Instance().SendFlowEvent("ON_SELECT_WEAPON");
		Assert.True(FEScreenManager.Instance().IsAtScreen("SoldierWeaponSelectScreen"));
		Assert.True(IsState(buttons, "NONE"));

		Click(ListItem(screen, "AK47"));
		Assert.True(IsState(buttons, "BUY"));
		// 1000 - 600 = 400 credits. The purchase also makes the AK47 the primary weapon, with no
		// separate equip click.
		Click(Find(buttons, "BuyButton"));
		Assert.Equal(400, PlayerData15.Instance().GetNumCredits());
		Assert.True(soldier.IsGunOwned("AK47"));
		Assert.Equal("AK47", soldier.GetPrimaryWeaponID());

		// The MP5 is owned but no longer equipped, so EQUIP is offered rather than BUY.
		Click(ListItem(screen, "MP5"));
		Assert.True(IsState(buttons, "EQUIP"));
		UICamera.HostClick(Find(buttons, "EquipButton"));
		Assert.Equal("MP5", soldier.GetPrimaryWeaponID());
		Assert.Equal(400, PlayerData15.Instance().GetNumCredits());
	}

	/// <summary>
	/// Yes calls the callback with true and pops the dialog. Escape acts as Back and calls it with
	/// false.
	/// </summary>
	[Fact]
	public void YesNoDialogAnswersItsCallerAndBackCountsAsNo()
	{
		FEScreenManager screens = Make<FEScreenManager>();
		GameObject dialog = YesNoScreen();
		DialogManager dialogs = Make<DialogManager>();
		Engine.Step();
		// The answer is nullable, so "never answered" stays distinct from a No answer.
		bool? answer = null;

		DialogManager.Instance().ShowYesNo("Sell?", "Yes", "No", yes => answer = yes);
		Assert.Equal("Sell?", Find(dialog, "MessageLabel").GetComponent<UILabel>().text);
		UICamera.HostClick(Find(dialog, "YesButton"));
		Assert.True(answer);
		Assert.False(screens.IsScreenOnStack("YesNoDialog"));

		// This call goes through the made instance rather than Instance(); both are expected to
		// reach the same dialog.
		dialogs.ShowYesNo("Sure?", "Yes", "No", yes => answer = yes);
		Engine.PressKey(KeyCode.Escape);
		// The pressed key only takes effect once a frame runs.
		Engine.Step();
		Assert.False(answer);
		Assert.False(screens.IsScreenOnStack("YesNoDialog"));
	}

	/// <summary>
	/// The pause dialog is built with volume, quality, resolution and framerate widgets. The test
	/// checks that each widget applies its setting as soon as its value changes. Quitting and
	/// confirming Yes must then end the stage, go to DoomsdayScreen and restore a time scale of 1.
	/// </summary>
	[Fact]
	public void PauseSettingsWidgetsApplyAndQuitEndsTheStage()
	{
		BootToFrontEnd(1000);
		// A 1280x720 full-screen start gives the resolution widget a known step: Up is expected to
		// move it to 1366x768.
		UnityEngine.Screen.SetResolution(1280, 720, true);
		GameObject pause = Screen(FEScreenManager.Instance().gameObject, "PauseDialog");
		pause.AddComponent<PauseDialog>();
		Button(pause, "QuitCampainButton", pause, "OnQuitCampaignClicked");
		Child(pause, "CloudButton");
		GameObject music = Child(pause, "MusicSlider");
		UISlider musicSlider = music.AddComponent<UISlider>();
		music.AddComponent<PauseWidget_VolumeSlider>();
		GameObject quality = Child(pause, "QualitySlider");
		UISlider qualitySlider = quality.AddComponent<UISlider>();
		quality.AddComponent<PauseWidget_QualitySlider>();
		GameObject resolution = Child(pause, "Resolution");
		resolution.AddComponent<PauseWidget_ScreenResolution>();
		Child(resolution, "CODE_DisplaySize").AddComponent<UILabel>();
		Child(resolution, "AssignToggle").AddComponent<UIToggle>();
		Button(resolution, "Up", resolution, "OnIncreaseResolution");
		GameObject framerate = Child(pause, "Framerate");
		framerate.AddComponent<PauseWidget_TargetFramerate>();
		Child(framerate, "CODE_FramerateCap").AddComponent<UILabel>();
		Button(framerate, "Up", framerate, "OnIncreaseFramerateCap");
		// Quitting the campaign asks for confirmation, so a YesNo dialog must exist for the Yes
		// click below.
		GameObject yesNo = YesNoScreen();
		// DoomsdayScreen is where quitting is expected to land.
		Screen(FEScreenManager.Instance().gameObject, "DoomsdayScreen");
		Make<DialogManager>();
		Engine.Step();

		// A campaign is started so there is a stage in progress for the quit to end.
		GameStateDataController.Instance().StartCampaign();
		DialogManager.Instance().ShowPause();
		// These frames let the dialog open and its widgets read the current settings; the quality
		// slider is expected to start at 0.6.
		Engine.Step(10);
		Assert.True(pause.activeInHierarchy);
		Assert.Equal(0.6f, qualitySlider.value, 3);
		// Slider values are asserted without stepping, so each widget must react to the value
		// change itself.
		musicSlider.value = 0.25f;
		Assert.Equal(0.25f, PlayerPreferences.Instance().musicVolume);
		qualitySlider.value = 0.2f;
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Click(Find(resolution, "Up"));
		Assert.Equal(1366, UnityEngine.Screen.width);
		Assert.Equal("1366x768", Find(resolution, "CODE_DisplaySize").GetComponent<UILabel>().text);
		// Turning the toggle on is expected to leave full-screen mode.
		Find(resolution, "AssignToggle").GetComponent<UIToggle>().value = true;
		Assert.False(UnityEngine.Screen.fullScreen);
		Click(Find(framerate, "Up"));
		Assert.Equal(70, Application.targetFrameRate);
		Assert.Equal("70", Find(framerate, "CODE_FramerateCap").GetComponent<UILabel>().text);

		Click(Find(pause, "QuitCampainButton"));
		Click(Find(yesNo, "YesButton"));
		// Credits read 0 after the quit, down from the 1000 set at boot.
		Assert.Equal(0, PlayerData15.Instance().GetNumCredits());
		Assert.False(GameStateDataController.Instance().IsStageInProgress());
		Assert.True(FEScreenManager.Instance().IsAtScreen("DoomsdayScreen"));
		Assert.False(pause.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Opening the pause over the mission screen and closing it must leave the mission screen on
	/// top, with no PauseDialog on the stack.
	/// </summary>
	[Fact]
	public void ClosingThePauseLeavesTheStackAsItWas()
	{
		BootToFrontEnd(0);
		GameObject pause = Screen(FEScreenManager.Instance().gameObject, "PauseDialog");
		pause.AddComponent<PauseDialog>();
		// The quit and cloud buttons are plain children with no handler; only the close button is
		// clicked here.
		Child(pause, "QuitCampainButton");
		Child(pause, "CloudButton");
		Button(pause, "CloseButton", pause, "OnCloseClicked");

		DialogManager.Instance().ShowPause();
		Click(Find(pause, "CloseButton"));
		Assert.True(FEScreenManager.Instance().IsAtScreen("MissionScreen"));
		Assert.False(FEScreenManager.Instance().IsScreenOnStack("PauseDialog"));
	}

	/// <summary>
	/// Clicking the primary binding blocks UI input while it waits for a key. Pressing M stores the
	/// binding in PlayerPrefs. A freshly created ButtonConfig is then expected to load that
	/// binding, so holding M counts as Shoot.
	/// </summary>
	[Fact]
	public void RebindingAControlSavesItAndTheSchemeUsesIt()
	{
		GameObject screen = Make<SendFlowEventOnBackButton>().gameObject;
		GameObject row = Child(screen, "Row");
		foreach (string label in new[] { "CODE_Operation", "CODE_Primary", "CODE_Secondary" })
		{
			Child(row, label).AddComponent<UILabel>();
		}
		PauseWidget_ControlMapping mapping = row.AddComponent<PauseWidget_ControlMapping>();
		// The 0 here matches the "Controls_0_" part of the PlayerPrefs key checked below.
		mapping.SetOperation(ButtonConfig.ControlOperation.Shoot, 0);

		mapping.PrimaryClicked();
		// After two frames the widget is waiting for a key, shown by UICamera ignoring input.
		Engine.Step(2);
		Assert.True(UICamera.ignoreInput);
		Engine.PressKey(KeyCode.M);
		// Three frames let the key be read, the binding saved and UI input restored.
		Engine.Step(3);
		Assert.False(UICamera.ignoreInput);
		Assert.StartsWith("Button;M;", PlayerPrefs.GetString("Controls_0_Shoot"));

		// Object.Destroy takes effect at the end of the frame, so a step is needed before
		// Instance() can yield a new ButtonConfig that reads the saved binding.
		Object.Destroy(ButtonConfig.Instance().gameObject);
		Engine.Step();
		// SetKey holds M down across frames, unlike PressKey, so IsHeld can see it.
		Engine.SetKey(KeyCode.M, true);
		Engine.Step();
		Assert.True(ButtonConfig.Instance().IsHeld(ButtonConfig.ControlOperation.Shoot));
	}

	/// <summary>
	/// Sending ON_STAGE_FAILED enters the StageFailed flow state and starts a music transition.
	/// After 100 frames the transition is over and only the failure clip plays: once, at full
	/// volume, and not as front-end music.
	/// </summary>
	[Fact]
	public void AFailedStageFlowStateCrossFadesToTheFailureTrack()
	{
		BootToFrontEnd(0);
		GameObject go = Screen(FlowController.Instance().gameObject, "Music");
		MusicManager music = go.AddComponent<MusicManager>();
		music.m_intensity1 = new AudioClip { length = 60f };
		music.m_failure = new AudioClip { length = 20f };
		go.SetActive(true);
		Engine.Step();

		FEFlowController.Instance().SendFlowEvent("ON_STAGE_FAILED");
		Assert.True(FEFlowController.Instance().IsAtState("StageFailed"));
		Assert.True(music.IsTransitioning());
		Engine.Step(100);
		Assert.False(music.IsTransitioning());
		// The manager uses more than one AudioSource for the crossfade, so the test picks the
		// first one still playing.
		AudioSource playing = System.Array.Find(go.GetComponents<AudioSource>(), source => source.isPlaying);
		Assert.Same(music.m_failure, playing.clip);
		Assert.False(playing.loop);
		Assert.Equal(1f, playing.volume);
		Assert.False(music.IsPlayingFrontendMusic());
	}

	/// <summary>
	/// A soldier at half health, back at base, heals over real time and the health bar tracks it.
	/// Paying through the Zomberries button heals him fully at once, and the pay button and ETA
	/// label are hidden.
	/// </summary>
	[Fact]
	public void AnInjuredSoldierHealsOverTimeAndPayingHealsHimAtOnce()
	{
		BootToFrontEnd(0);
		// Recovery is set to 10/60 of a minute (ten seconds), so the 100 ms sleep below should
		// give a small but measurable gain, which the 0.505–0.9 range accepts.
		MetaGameParams.Instance().m_soldierHealthRecoveryMinutes = 10f / 60f;
		SoldierData soldier = SoldierRoster.Instance().m_soldiers[0];
		soldier.SetHealth(0.5f);
		// Returning to base is what lets healing start from the 0.5 health just set.
		soldier.ReturnedToBase();
		GameObject bar = Screen(FEScreenManager.Instance().gameObject, "HealthBar");
		Child(bar, "Slider").AddComponent<UISlider>();
		Child(bar, "HealthETALabel").AddComponent<UILabel>();
		GameObject pay = Child(bar, "PayButton");
		Child(pay, "GreenZomberriesLabel").AddComponent<UILabel>();
		ZomberriesButton button = pay.AddComponent<ZomberriesButton>();
		button.m_target = bar;
		button.m_functionName = "OnZomberriesPaidForHealth";
		bar.AddComponent<SoldierHealthBarWidget>();
		bar.SetActive(true);
		// The widget gets its soldier by message before any frame runs, so its first update
		// already shows this soldier.
		bar.SendMessage("OnSetSoldier", soldier);

		// The sleep lets real time pass, since frame steps alone are not what the healing progress
		// is measured against here.
		System.Threading.Thread.Sleep(100);
		Engine.Step();
		float health = soldier.GetHealth();
		Assert.InRange(health, 0.505f, 0.9f);
		Assert.True(soldier.IsHealing());
		// A second frame lets the widget refresh the label and slider after the health change; the
		// slider is compared to 2 decimal places.
		Engine.Step();
		Assert.True(Find(bar, "HealthETALabel").activeSelf);
		Assert.Equal(soldier.GetHealth(), Find(bar, "Slider").GetComponent<UISlider>().value, 2);

		Click(pay);
		Assert.Equal(1f, soldier.GetHealth());
		Assert.False(soldier.IsHealing());
		Assert.False(pay.activeSelf);
		Assert.False(Find(bar, "HealthETALabel").activeSelf);
	}

	/// <summary>
	/// Slot 0 shows the assigned soldier with his model, and slot 1 shows RECRUIT. Buying primary
	/// ammo adds two clips and charges two clip costs. Grenades cost 100 each and stop at 2, at
	/// which point the buy button hides. Unassigning turns slot 0 back into RECRUIT.
	/// </summary>
	[Fact]
	public void SquadInventoryShowsTheSquadBuysAmmoAndGrenadesAndUnassigns()
	{
		HelicopterData heli = BootToFrontEnd(1000);
		EquipmentDatabase.Instance().FindEquipment("StandardGrenade").m_cost = 100;
		SoldierData soldier = SoldierRoster.Instance().m_soldiers[0];
		soldier.AssignToHelicopter(heli.GetID());
		soldier.MissionFinished(1f, 0, 0, 0);
		SquadInventryScreen squad = SquadScreen(heli, soldier);

		FEFlowController.Instance().SendFlowEvent("ON_SQUAD_INVENTRY");
		Assert.True(IsState(squad.m_soldiers[0].m_uiRoot, "ASSIGNED"));
		Assert.True(IsState(squad.m_soldiers[1].m_uiRoot, "RECRUIT"));
		// The slot's model node is expected to hold one child, created from the prefab registered
		// under the soldier's model resource path in SquadScreen.
		Assert.Equal(1, squad.m_soldiers[0].m_model.transform.childCount);
		GameObject primary = Find(squad.m_soldiers[0].m_uiRoot, "PRIMARY");
		int ammo = soldier.GetPrimaryWeapon().GetAmmo();
		Click(Find(primary, "BuyAmmoButton"));
		int clip = EquipmentDatabase.Instance().FindEquipment("MP5").GetComponent<GunStats>().GetClipSize();
		// One click buys two clips: ammo goes up by 2 × clip size and credits go down by 2 × clip
		// cost.
		Assert.Equal(ammo + 2 * clip, soldier.GetPrimaryWeapon().GetAmmo());
		Assert.Equal(1000 - 2 * EquipmentDatabase.Instance().FindEquipment("MP5").GetComponent<GunStats>().m_clipCost, PlayerData15.Instance().GetNumCredits());
		// Credits are read again here so the grenade charge (2 × 100 = 200) is measured apart from
		// the ammo purchase.
		int credits = PlayerData15.Instance().GetNumCredits();
		GameObject grenades = Find(squad.m_soldiers[0].m_uiRoot, "GRENADES");
		Click(Find(grenades, "BuyAmmoButton"));
		Click(Find(grenades, "BuyAmmoButton"));
		Assert.Equal(2, soldier.GetNumGrenades());
		Assert.Equal(credits - 200, PlayerData15.Instance().GetNumCredits());
		// At 2 of 2 grenades the buy button is hidden, as the "2/2" label confirms.
		Assert.False(Find(grenades, "BuyAmmoButton").activeSelf);
		Assert.Equal("2/2", Find(grenades, "AmmoAmount_Label").GetComponent<UILabel>().text);

		Click(Find(squad.m_soldiers[0].m_uiRoot, "UnassignButton"));
		Assert.False(soldier.IsAssignedToHelicopter(heli.GetID()));
		Assert.True(IsState(squad.m_soldiers[0].m_uiRoot, "RECRUIT"));
	}

	/// <summary>
	/// Going from the squad screen to the roster, assigning a soldier, and sending ON_DONE must
	/// return to SquadInventryScreen. Slot 0 must then show the newly assigned soldier instead of
	/// RECRUIT.
	/// </summary>
	[Fact]
	public void BackFromTheRosterTheSquadScreenShowsTheSoldierJustAssigned()
	{
		HelicopterData heli = BootToFrontEnd(0);
		SquadInventryScreen squad = SquadScreen(heli, SoldierRoster.Instance().m_soldiers[0]);
		GameObject actions = Find(RosterScreenObject(), "Actions");
		FEFlowController.Instance().SendFlowEvent("ON_SQUAD_INVENTRY");
		Assert.True(IsState(squad.m_soldiers[0].m_uiRoot, "RECRUIT"));

		// This moves from the squad screen to the roster. The assign click that follows acts on
		// the roster's selected soldier, which slot 0 is expected to show afterwards.
		squad.OnSelectSquad();
		UICamera.HostClick(Find(actions, "AssignButton"));
		FEFlowController.Instance().SendFlowEvent("ON_DONE");
		Assert.True(FEScreenManager.Instance().IsAtScreen("SquadInventryScreen"));
		Assert.True(IsState(squad.m_soldiers[0].m_uiRoot, "ASSIGNED"));
	}

	/// <summary>
	/// The text entry dialog hands the validated, submitted text to its callback and pops itself.
	/// The options dialog makes one button per option from its prefab and closes after passing the
	/// chosen option to its callback.
	/// </summary>
	[Fact]
	public void TextEntryAndOptionsDialogsAnswerTheirCaller()
	{
		FEScreenManager screens = Make<FEScreenManager>();
		GameObject entry = Screen(screens.gameObject, "TextEntryDialog");
		entry.AddComponent<TextEntryDialog>();
		Child(entry, "Title").AddComponent<UILabel>();
		GameObject field = Child(entry, "Input");
		UIInput input = field.AddComponent<UIInput>();
		Child(field, "EntryLabel").AddComponent<UILabel>();
		// Wiring onSubmit to OnTextEntered is what routes the submit from the input field to the
		// dialog.
		input.onSubmit.Add(new EventDelegate(entry.GetComponent<TextEntryDialog>(), "OnTextEntered"));
		string answer = null;

		// InitScreen is called before the push, so the title and callback are set when the dialog
		// opens.
		TextEntryDialog.InitScreen("Name?", "Save", text => answer = text, NGUIUtils.ValidateSaveGameName);
		screens.PushScreen("TextEntryDialog");
		Engine.Step(10);
		Assert.Equal("Name?", Find(entry, "Title").GetComponent<UILabel>().text);
		// HostInput types into the selected object, so the field is selected first.
		UICamera.selectedObject = field;
		// The newline submits. The text passes through the validator given to InitScreen, and the
		// answer arrives as "My save", without the leading space and the '!'.
		Assert.True(UICamera.HostInput(" My save!\n"));
		Assert.Equal("My save", answer);
		Assert.False(screens.IsScreenOnStack("TextEntryDialog"));

		// This dialog is not on the screen stack; it is built and initialised directly.
		GameObject options = new GameObject("OptionsDialog");
		Child(options, "MessageLabel").AddComponent<UILabel>();
		GameObject prefab = Child(options, "OptionButtonPrefab");
		prefab.AddComponent<UIButtonMessage>().target = options;
		Child(prefab, "Label").AddComponent<UILabel>();
		OptionsDialog dialog = options.AddComponent<OptionsDialog>();
		dialog.Init("Which?", new System.Collections.Generic.List<string> { "Left", "Right" }, option => answer = option);
		UIButtonMessage[] buttons = options.GetComponentsInChildren<UIButtonMessage>();
		// Two buttons for two options: the prefab itself is not counted among them.
		Assert.Equal(2, buttons.Length);
		Assert.Equal("Right", buttons[1].GetComponentInChildren<UILabel>().text);
		UICamera.HostClick(buttons[1].gameObject);
		Assert.Equal("Right", answer);
		Assert.False(options.activeSelf);
	}

	/// <summary>
	/// Four toggles are laid out in world space, and the test checks directional navigation between
	/// them. Right arrow, then joystick left, then Down move the selection to Right, Mid and Below;
	/// a further Down stays on Below, which has nothing under it. Return clicks the selection and
	/// flips its toggle.
	/// </summary>
	[Fact]
	public void KeysAndPadMoveTheSelectionAcrossTheScreenAndConfirmClicksIt()
	{
		FEScreenManager screens = Make<FEScreenManager>();
		GameObject screen = Screen(screens.gameObject, "Menu");
		screen.AddComponent<Camera>();
		screen.AddComponent<UICamera>();
		GameObject layer = Child(screen, "Layer");
		layer.AddComponent<FELayer>();
		foreach (string name in new[] { "Left", "Mid", "Right", "Below" })
		{
			GameObject button = Child(layer, name);
			// The positions are Left (-3, 0), Mid (0, 0), Right (3, 0) and Below (0, -3), all at z
			// 10, so moves are judged by direction.
			button.transform.position = new Vector3(name == "Left" ? -3f : name == "Right" ? 3f : 0f, name == "Below" ? -3f : 0f, 10f);
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIToggle>();
		}
		DirectionalFrontendControl control = Make<DirectionalFrontendControl>();
		// -1 sets every bit of the layer mask, so buttons on any layer can be selected.
		control.m_validLayers = -1;
		screens.PushScreen("Menu");
		Engine.Step(10);

		Engine.PressKey(KeyCode.RightArrow);
		Engine.Step();
		Assert.Equal("Right", control.GetSelection().name);
		Assert.False(control.IsUsingMouseControl());
		// The axis is held for one frame and then released, so it counts as a single move to the
		// left.
		Engine.SetAxis("Joystick1Axis1", -1f);
		Engine.Step();
		Engine.SetAxis("Joystick1Axis1", 0f);
		Assert.Equal("Mid", control.GetSelection().name);
		Engine.PressKey(KeyCode.DownArrow);
		Engine.Step();
		Assert.Equal("Below", control.GetSelection().name);
		// Moving the selection also sets UICamera.selectedObject, so NGUI sees the same object the
		// control reports.
		Assert.Same(Find(layer, "Below"), UICamera.selectedObject);
		Engine.PressKey(KeyCode.DownArrow);
		Engine.Step();
		Assert.Equal("Below", control.GetSelection().name);

		bool before = Find(layer, "Below").GetComponent<UIToggle>().value;
		Engine.PressKey(KeyCode.Return);
		Engine.Step();
		Assert.NotEqual(before, Find(layer, "Below").GetComponent<UIToggle>().value);
	}

	/// <summary>
	/// The battle log first shows the queued text, then a message about a soldier with XP to train.
	/// Its Goto button selects that soldier and pushes SoldierTrainingScreen.
	/// </summary>
	[Fact]
	public void BattleLogCyclesItsNewsAndGotoOpensTheSoldierItNames()
	{
		HelicopterData heli = BootToFrontEnd(0);
		Vector3 position = new Vector3(0f, 0f, 2160f);
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(0, "City0", eLocale.CITY, Globe.Instance().GetLongLatFromLocal(position), position);
		// SoldierTrainingScreen only has to exist so Goto has a screen to push.
		Screen(FEScreenManager.Instance().gameObject, "SoldierTrainingScreen");
		GameObject log = Screen(FEScreenManager.Instance().gameObject, "BattleLog");
		log.AddComponent<AnimatedAlpha>();
		GameObject ticker = Child(log, "Ticker");
		ticker.AddComponent<ShowHideWidget>();
		GameObject label = Child(ticker, "BattleLogLabel");
		label.AddComponent<UILabel>();
		label.AddComponent<UILabelTicker>();
		Child(log, "Character").AddComponent<CharacterDialog>();
		Button(ticker, "GotoButton", log, "OnGotoClicked");
		BattleLogWidget widget = log.AddComponent<BattleLogWidget>();
		SoldierData soldier = SoldierRoster.Instance().m_soldiers[0];
		widget.QueueTickerText("Alpha is back.", heli);
		// The XP gives a soldier something to train, and the test expects that to produce the
		// "TEXT_Soldier_To_Train" message that follows the queued text.
		soldier.AwardXP(1500);

		FEScreenManager.Instance().PushScreen("BattleLog");
		// The number of frames the ticker needs is not fixed, so the test steps until the label
		// text matches.
		StepUntil(() => label.GetComponent<UILabel>().text == "Alpha is back.");
		StepUntil(() => label.GetComponent<UILabel>().text == "TEXT_Soldier_To_Train");
		Click(Find(ticker, "GotoButton"));
		Assert.Same(soldier, FrontEndStateController.Instance().GetSelectedSoldier());
		Assert.True(FEScreenManager.Instance().IsScreenOnStack("SoldierTrainingScreen"));
	}

	/// <summary>
	/// Steps one frame at a time until the condition holds, up to 1000 frames, then asserts it
	/// holds. The condition is checked before each step, so one that is already true costs no
	/// frames.
	/// </summary>
	private static void StepUntil(System.Func<bool> done)
	{
		for (int i = 0; i < 1000 && !done(); ++i)
		{
			Engine.Step();
		}
		Assert.True(done());
	}

	/// <summary>
	/// Boots as the player does, past the tutorial, to the front end at its mission screen, with
	/// one helicopter and the given credits.
	/// </summary>
	private static HelicopterData BootToFrontEnd(int credits)
	{
		// The tutorial flag is set before any frame runs, so the boot flow goes on to the mission
		// screen, which the assertion checks after 10 frames.
		FlowController.Instance().BootGame();
		PettyData.Instance().m_playedThroughTutorial = true;
		Engine.Step(10);
		Assert.True(FEFlowController.Instance().IsAtState("MissionScreen"));
		// StatsAndAchievements is made only when none exists, so there is never more than one.
		if (StatsAndAchievements.Instance() == null)
		{
			Make<StatsAndAchievements>();
		}
		PlayerData15.Instance().SetCredits(credits);
		// CreateHelicopter is given a prefab carrying HelicopterData and the MP5 equipment, and
		// returns the new helicopter's data.
		GameObject prefab = Engine.NewPrefab("Helicopter");
		prefab.AddComponent<HelicopterData>();
		return HelicopterDataController.Instance().CreateHelicopter("Alpha", 0, Quaternion.identity, prefab, EquipmentDatabase.Instance().FindEquipment("MP5"));
	}

	/// <summary>
	/// Builds the roster screen hierarchy: filter tabs, a soldier list fed from an item prefab, an
	/// info panel with a character node, action states with hire and assign buttons, and an
	/// accuracy training button. Each tab's states hold the CODE_AmountLabel that TabCount reads.
	/// </summary>
	private static GameObject RosterScreenObject()
	{
		GameObject screen = Screen(FEScreenManager.Instance().gameObject, "SoldierRosterScreen");
		screen.AddComponent<RosterScreen>();
		GameObject tabs = Child(screen, "Tabs");
		SoldierRosterFilterWidget filter = tabs.AddComponent<SoldierRosterFilterWidget>();
		foreach (string tab in new[] { "0_AVAILABLE", "1_AT_OUTPOST", "2_ON_MISSION", "3_RECRUITS" })
		{
			GameObject tabObject = States(tabs, tab, "SELECTED", "DESELECTED");
			// Each tab sends OnSelectionChanged to the filter widget, which the list follows
			// through m_filterTabs.
			AddMessage(tabObject, tabs, "OnSelectionChanged");
			foreach (Transform state in tabObject.transform)
			{
				Child(state.gameObject, "CODE_AmountLabel").AddComponent<UILabel>();
			}
		}
		GameObject item = Engine.NewPrefab("SoldierItem");
		States(item, "State", "SELECTED", "UNSELECTED");
		item.AddComponent<SoldierInfoTitleWidget>();
		item.AddComponent<SoldierRosterListItem>();
		GameObject list = Child(screen, "List");
		// The list is filled into Grid from this prefab; the tests reach items by Grid child name,
		// such as "0".
		list.AddComponent<GridPopulator>().m_itemPrefab = item;
		Child(list, "Grid").AddComponent<SRUIGrid>();
		list.AddComponent<SoldierRosterList>().m_filterTabs = filter;
		GameObject info = Child(screen, "Info");
		GameObject model = Child(screen, "CharacterNode");
		model.AddComponent<ShowHideWidget>();
		info.AddComponent<RosterSoldierInfoWidget>().m_model = model;
		Child(info, "Title").AddComponent<SoldierInfoTitleWidget>();
		GameObject actions = Child(screen, "Actions");
		actions.AddComponent<RosterSoldierActionsWidget>();
		GameObject states = States(actions, "States", "HIRE", "CANT_AFFORD", "ASSIGN", "ASSIGNED", "SQUAD_FULL", "NONE");
		Button(Find(states, "HIRE"), "HireButton", actions, "OnHireClicked");
		Button(Find(states, "ASSIGN"), "AssignButton", actions, "OnAssignClicked");
		GameObject training = Child(screen, "Training");
		training.AddComponent<SoldierTrainingWidget>();
		Child(training, "CODE_XP").AddComponent<UILabel>();
		GameObject upgrade = Child(training, "AccuracyButton");
		upgrade.AddComponent<SoldierTrainingButton>().m_statType = eSoldierStat.ACCURACY;
		GameObject upgradeStates = States(upgrade, "State", "UpgradeButton", "Unavailable");
		// The upgrade press goes from the UpgradeButton state child to the training button's
		// OnUpgrade.
		AddMessage(Find(upgradeStates, "UpgradeButton"), upgrade, "OnUpgrade");
		return screen;
	}

	/// <summary>
	/// Builds the weapon select layer. It holds a list of weapon items whose states pair the owned
	/// status with the selection, an icon, four stat sliders, and button states whose Buy and Equip
	/// buttons send to the layer.
	/// </summary>
	private static GameObject WeaponScreenObject()
	{
		GameObject screen = Screen(FEScreenManager.Instance().gameObject, "SoldierWeaponSelectScreen");
		GameObject layer = Child(screen, "Layer");
		layer.AddComponent<FELayer>();
		layer.AddComponent<SoldierWeaponSelectLayer>();
		GameObject item = Engine.NewPrefab("WeaponItem");
		// A null name puts the state machine on the item prefab itself, so each row's states sit
		// directly under it.
		States(item, null, "EQUIPED", "EQUIPED_SELECTED", "OWNED", "OWNED_SELECTED", "NOT_OWNED", "NOT_OWNED_SELECTED");
		item.AddComponent<SoldierWeaponListItem>();
		GameObject list = Child(layer, "List");
		list.AddComponent<GridPopulator>().m_itemPrefab = item;
		Child(list, "Grid").AddComponent<SRUIGrid>();
		list.AddComponent<SoldierWeaponList>();
		Child(layer, "Icon").AddComponent<EquipmentIconWidget>();
		GameObject stats = Child(layer, "Stats");
		stats.AddComponent<GunStatsWidget>();
		foreach (string bar in new[] { "AccuracyBar", "DamageBar", "FireRateBar", "RangeBar" })
		{
			Child(stats, bar).AddComponent<UISlider>();
		}
		GameObject buttons = States(layer, "CODE_Buttons", "BUY", "CANT_AFFORD", "LOW_GUN_SKILL", "EQUIP", "NONE");
		Button(Find(buttons, "BUY"), "BuyButton", layer, "OnBuy");
		Button(Find(buttons, "EQUIP"), "EquipButton", layer, "OnEquip");
		return screen;
	}

	/// <summary>
	/// Only a Yes button is built; the tests answer No through Escape.
	/// </summary>
	private static GameObject YesNoScreen()
	{
		GameObject dialog = Screen(FEScreenManager.Instance().gameObject, "YesNoDialog");
		dialog.AddComponent<YesNoDialog>();
		Child(dialog, "MessageLabel").AddComponent<UILabel>();
		Button(dialog, "YesButton", dialog, "OnYesClicked");
		return dialog;
	}

	/// <summary>
	/// The squad screen with two slots, showing the helicopter's squad, with the soldier's model
	/// among the resources.
	/// </summary>
	private static SquadInventryScreen SquadScreen(HelicopterData heli, SoldierData soldier)
	{
		heli.m_capacity = 2;
		GameObject model = Engine.NewPrefab("Model");
		model.AddComponent<Animator>();
		// The resource path is built from the soldier's model ID and level, so the screen's model
		// lookup for this soldier finds the prefab.
		Engine.SetResource("FrontEnd15/SoldierModels/Soldier" + soldier.GetModelID() + "_Level" + soldier.GetModelLevel(), model);
		GameObject screen = Screen(FEScreenManager.Instance().gameObject, "SquadInventryScreen");
		Child(screen, "ConfirmButton");
		SquadInventryScreen squad = screen.AddComponent<SquadInventryScreen>();
		squad.m_soldiers = new[] { SquadSlot(screen, "Slot0"), SquadSlot(screen, "Slot1") };
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);
		return squad;
	}

	/// <summary>
	/// Builds one squad slot: a state machine root with ASSIGNED, RECRUIT and NONE, a model node,
	/// and under ASSIGNED a title, an unassign button, and primary, secondary and grenade inventory
	/// widgets. Each widget's BuyAmmo button sends to the widget itself.
	/// </summary>
	private static SquadInventryScreen.SoldierWidgets SquadSlot(GameObject screen, string name)
	{
		SquadInventryScreen.SoldierWidgets slot = new SquadInventryScreen.SoldierWidgets();
		slot.m_uiRoot = States(screen, name, "ASSIGNED", "RECRUIT", "NONE");
		slot.m_model = Child(screen, name + "Model");
		slot.m_model.AddComponent<PlayMakerFSM>();
		GameObject assigned = Find(slot.m_uiRoot, "ASSIGNED");
		Child(assigned, "Title").AddComponent<SoldierInfoTitleWidget>();
		Child(assigned, "UnassignButton").AddComponent<SoldierUnassignButton>();
		GameObject inventory = Child(assigned, "Inventory");
		foreach (string widget in new[] { "PRIMARY", "SECONDARY", "GRENADES" })
		{
			GameObject go = Child(inventory, widget);
			go.AddComponent<UIDataDictionary>();
			Child(go, "AmmoAmount_Label").AddComponent<UILabel>();
			Child(go, "Icon").AddComponent<EquipmentIconWidget>();
			Button(go, "BuyAmmoButton", go, "BuyAmmo");
			if (widget == "GRENADES")
			{
				go.AddComponent<SoldierGrenadesWidget>();
			}
			else
			{
				go.AddComponent<SoldierSelectedGunInfoWidget>();
			}
		}
		// The inventory widget is added after its three children exist.
		inventory.AddComponent<SoldierInventryWidget>();
		return slot;
	}

	/// <summary>A gun in the catalogue as the data scene holds one; it joins the database in its Start.</summary>
	private static Equipment Gun(string name, int cost)
	{
		GameObject go = Child(EquipmentDatabase.Instance().gameObject, name);
		// One EquipmentStat child is added per GunStats.eStat value below NUM_STATS, named by that
		// value.
		for (int stat = 0; stat < (int)GunStats.eStat.NUM_STATS; ++stat)
		{
			Child(go, ((GunStats.eStat)stat).ToString()).AddComponent<EquipmentStat>();
		}
		go.AddComponent<GunStats>();
		Equipment gun = go.AddComponent<Equipment>();
		gun.m_type = Equipment.eType.PRIMARY;
		gun.m_cost = cost;
		return gun;
	}

	/// <summary>A click as UICamera delivers it, then the frames that the screen's transitions take.</summary>
	private static void Click(GameObject go)
	{
		// HostClick must report that the click was delivered, and then 10 frames run for any
		// transition.
		Assert.True(UICamera.HostClick(go));
		Engine.Step(10);
	}

	private static GameObject ListItem(GameObject screen, string niceName)
	{
		// Finds the row whose label reads niceName and returns its SoldierWeaponListItem ancestor,
		// or null if no label matches.
		foreach (UILabel label in Find(screen, "Grid").GetComponentsInChildren<UILabel>())
		{
			if (label.text == niceName)
			{
				return GameObjectUtils.FindComponentInParents<SoldierWeaponListItem>(label.transform).gameObject;
			}
		}
		return null;
	}

	private static GameObject Screen(GameObject parent, string name)
	{
		GameObject screen = Child(parent, name);
		// Screens start inactive; the tests expect them to be activated when pushed or shown.
		screen.SetActive(false);
		return screen;
	}

	/// <summary>A state machine with one child per state; null names it nothing and puts it on the parent.</summary>
	private static GameObject States(GameObject parent, string name, params string[] states)
	{
		GameObject go = name == null ? parent : Child(parent, name);
		go.AddComponent<SimpleStateMachine>();
		foreach (string state in states)
		{
			GameObject stateObject = Child(go, state);
			// Every state gets a CODE_WeaponName label, including states of non-weapon widgets, so
			// this one helper serves every state machine built here.
			Child(stateObject, "CODE_WeaponName").AddComponent<UILabel>();
		}
		return go;
	}

	private static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		GameObject button = Child(parent, name);
		AddMessage(button, target, function);
		return button;
	}

	private static void AddMessage(GameObject button, GameObject target, string function)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
	}

	private static GameObject Find(GameObject parent, string name)
	{
		return GameObjectUtils.FindChildGameObject(parent.transform, name);
	}

	private static bool IsState(GameObject parent, string state)
	{
		// Uses the object's own state machine, or else the first one among its children, inactive
		// ones included. If there is none, the [0] index throws.
		SimpleStateMachine machine = parent.GetComponent<SimpleStateMachine>() ?? parent.GetComponentsInChildren<SimpleStateMachine>(true)[0];
		return machine.IsState(state);
	}

	private static string TabCount(GameObject tabs, string tab)
	{
		// Transform.Find only looks at direct children, so the tab must be a direct child of tabs,
		// and the label a direct child of its current state.
		Transform state = tabs.transform.Find(tab).GetComponent<SimpleStateMachine>().GetCurrentStateTransform();
		return state.Find("CODE_AmountLabel").GetComponent<UILabel>().text;
	}

	private static SoldierRosterList SoldierRosterListOf(GameObject screen)
	{
		return screen.GetComponentInChildren<SoldierRosterList>();
	}
}
