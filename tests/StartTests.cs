/*
 * Runs the game from a built boot object through the front end, campaign clock, pause, quit and
 * mission loading. Every test calls Boot first. Boot activates a configured BootFrontend, waits
 * out its yield frames, adds a ring of six linked cities and sets whether the tutorial was played.
 * That flag decides whether the game lands on the front end or on the tutorial story. Tests then
 * advance frames with Engine.Step and read the singletons through Instance.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The start, from the boot scene's object to the front end and a mission.
/// </summary>
public class StartTests : GameTest
{
	[Fact]
	public void BootReachesTheFrontEnd()
	{
		GameObject boot = Boot(true);

		Assert.NotNull(ExtractionData.Instance());
		Assert.NotNull(GlobeDataController.Instance());
		Assert.NotNull(Globe.Instance());
		Assert.False(UICamera.ignoreInput);
		// Unity's overloaded equality makes a destroyed object compare equal to null, so this
		// asserts the boot object was destroyed.
		Assert.True(boot == null);
		Assert.Equal(FlowController.eState.FRONTEND, FlowController.Instance().GetState());
		Assert.True(FEFlowController.Instance().IsAtState("MissionScreen"));
	}

	[Fact]
	public void FreshProfileBootsToTheTutorialStory()
	{
		// Without the tutorial played, the game stops at the pre-mission story with no campaign
		// running.
		Boot(false);

		Assert.Equal(FlowController.eState.PRE_MISSION_STORY, FlowController.Instance().GetState());
		Assert.NotNull(Object.FindObjectOfType(typeof(PreMissionStoryScreen)));
		Assert.Equal(GameStateDataController.eMetaGameState.NONE, GameStateDataController.Instance().GetMetaGameState());
	}

	[Fact]
	public void EscapeOnTheStoryStartsTheTutorialMissionWithItsSquad()
	{
		Boot(false);

		// Escape skips the story. Three steps later the tutorial mission has two soldiers: the
		// first at level 40 with an M60 and a SPAS12, the second with a MiniUzi and a loaded
		// primary.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step(3);

		Assert.Equal(FlowController.eState.MISSION, FlowController.Instance().GetState());
		Assert.NotNull(Object.FindObjectOfType(typeof(LevelBootup15)));
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		Assert.Equal(eMode.TUTORIAL, setup.GetMode());
		Assert.Equal(2, setup.GetNumSoldiers());
		Assert.Equal(40, setup.GetSoldier(0).GetLevel());
		Assert.Equal("M60", setup.GetSoldier(0).GetPrimaryWeaponID());
		Assert.Equal("SPAS12", setup.GetSoldier(0).GetSecondaryWeaponID());
		Assert.Equal("MiniUzi", setup.GetSoldier(1).GetSecondaryWeapon().GetEquipmentID());
		Assert.True(setup.GetSoldier(1).GetPrimaryWeapon().GetAmmo() > 0);
	}

	[Fact]
	public void AnOutbreakFadesTheFrontEndMusicToItsTrack()
	{
		Boot(true);
		// Time is accelerated and up to 900 steps wait for an outbreak; 60 more steps then let the
		// music change complete.
		TimeData.Instance().SkipToTimeAcceleration(30f);
		for (int i = 0; i < 900 && !OutbreakDataController.Instance().IsOutbreakInProgress(); ++i)
		{
			Engine.Step();
		}
		Engine.Step(60);

		MusicManager music = MusicManager.Instance();
		// Array.Find returns null when no source plays, which would make the next line throw. The
		// playing source must hold m_intensity3 at full volume.
		AudioSource playing = System.Array.Find(music.GetComponents<AudioSource>(), source => source.isPlaying);
		Assert.Same(music.m_intensity3, playing.clip);
		Assert.Equal(1f, playing.volume);
	}

	[Fact]
	public void NewCampaignStartsAndItsClockRuns()
	{
		Boot(true);
		Assert.Equal(GameStateDataController.eMetaGameState.IN_PROGRESS, GameStateDataController.Instance().GetMetaGameState());
		float time = TimeData.Instance().GetTimePassed();
		// At acceleration 30, 100 steps must add more than 50 to the time passed. Up to 900 steps
		// then wait for any infection, which must grow over the next 100.
		TimeData.Instance().SkipToTimeAcceleration(30f);
		Engine.Step(100);
		Assert.True(TimeData.Instance().GetTimePassed() > time + 50f);

		for (int i = 0; i < 900 && TotalInfection() == 0f; ++i)
		{
			Engine.Step();
		}
		float infection = TotalInfection();
		Assert.True(infection > 0f);
		Engine.Step(100);
		Assert.True(TotalInfection() > infection);
	}

	[Fact]
	public void FlowEventMovesToItsScreenAndBack()
	{
		Boot(true);
		FEScreenManager screens = FEScreenManager.Instance();
		// The roster screen starts inactive. ON_ROSTER must show it and ON_DONE must hide it
		// again.
		GameObject roster = Child(screens.gameObject, "SoldierRosterScreen");
		roster.SetActive(false);

		FEFlowController.Instance().SendFlowEvent("ON_ROSTER");
		Assert.True(FEFlowController.Instance().IsAtState("Roster"));
		Assert.True(screens.IsAtScreen("SoldierRosterScreen"));
		Assert.True(roster.activeSelf);

		FEFlowController.Instance().SendFlowEvent("ON_DONE");
		Assert.True(FEFlowController.Instance().IsAtState("MissionScreen"));
		Assert.True(screens.IsAtScreen("MissionScreen"));
		Assert.False(roster.activeSelf);
	}

	[Fact]
	public void TheBriefingWaitsForTheAdvisorThenReachesTheMissionScreen()
	{
		Boot(true);
		// The front end loads again, as after a mission; its screens are built before it starts.
		FlowController.Instance().LoadFrontEnd();
		Engine.Step();
		GameObject screens = FEScreenManager.Instance().gameObject;
		GameObject intro = Child(screens, "StageIntroScreen");
		intro.SetActive(false);
		intro.AddComponent<StageIntroScreen>();
		Make<RandomZomberryRewardWidget>();
		GameObject dialog = Child(screens, "CharacterDialog");
		dialog.SetActive(false);
		UILabel message = Child(dialog, "MessageLabel").AddComponent<UILabel>();
		// The ContinueButton sends OnContinueClicked to the dialog itself, which is how the test
		// advances past the first line.
		UIButtonMessage next = Child(dialog, "ContinueButton").AddComponent<UIButtonMessage>();
		next.target = dialog;
		next.functionName = "OnContinueClicked";
		Child(dialog, "GotoButton");
		dialog.AddComponent<CharacterDialog>();

		// The flow holds at StageIntro on the new-locations line until the click. Afterwards the
		// clock line shows, the flow reaches MissionScreen, and ON_ROSTER works there.
		Engine.Step(200);
		Assert.Equal("TEXT_Number_Of_New_Locations", message.text);
		Assert.True(FEFlowController.Instance().IsAtState("StageIntro"));
		Assert.True(UICamera.HostClick(next.gameObject));
		Engine.Step(100);
		Assert.Equal("TEXT_Clock_Is_Ticking", message.text);
		Assert.True(FEFlowController.Instance().IsAtState("MissionScreen"));
		FEFlowController.Instance().SendFlowEvent("ON_ROSTER");
		Assert.True(FEFlowController.Instance().IsAtState("Roster"));
	}

	[Fact]
	public void PauseStopsTheFrontEndClockAndClosingRestartsIt()
	{
		Boot(true);
		GameObject pause = new GameObject("PauseDialog");
		pause.SetActive(false);
		pause.AddComponent<PauseDialog>();
		GameObject quit = Child(pause, "QuitCampainButton");
		Child(pause, "CloudButton");

		// The children exist before activation, and once active the dialog must show the quit
		// button.
		pause.SetActive(true);
		Assert.True(quit.activeSelf);
		float time = TimeData.Instance().GetTimePassed();
		// Ten paused steps must leave the clock unchanged, FETimeManager disabled and the time
		// scale at 0. Closing reverses all three.
		Engine.Step(10);
		Assert.False(FETimeManager.Instance().enabled);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(time, TimeData.Instance().GetTimePassed());

		pause.SendMessage("OnCloseClicked");
		Engine.Step(10);
		Assert.True(FETimeManager.Instance().enabled);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(TimeData.Instance().GetTimePassed() > time);
	}

	[Fact]
	public void QuittingTheStageEndsTheCampaign()
	{
		Boot(true);
		Assert.True(PlayerData15.Instance().GetNumCredits() > 0);

		// Quitting the stage zeroes the credits and returns the meta game state to NONE.
		ExtractionData.Instance().QuitStage();

		Assert.Equal(0, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(GameStateDataController.eMetaGameState.NONE, GameStateDataController.Instance().GetMetaGameState());
	}

	[Fact]
	public void LoadingAMissionStartsTheLevelBootOnce()
	{
		Boot(true);

		// A second LoadMission before the first completes returns false, so only one load starts.
		Assert.True(FlowController.Instance().LoadMission());
		Assert.False(FlowController.Instance().LoadMission());
		Engine.Step(2);

		Assert.Equal(FlowController.eState.MISSION, FlowController.Instance().GetState());
		LevelBootup15 boot = Object.FindObjectOfType(typeof(LevelBootup15)) as LevelBootup15;
		Assert.NotNull(boot);
		Assert.True(FrontEndStateController.Instance() == null);

		// Reloading the level destroys the old boot object and leaves exactly one LevelBootup15.
		Application.LoadLevel(Application.loadedLevelName);
		Engine.Step(2);
		Assert.True(boot == null);
		Assert.Single(Object.FindObjectsOfType(typeof(LevelBootup15)));
	}

	[Fact]
	public void SettingsAndBindingsAreKeptFromOneRunToTheNext()
	{
		Boot(true);
		// Volumes, a rebound key, quality and resolution are all changed before the quit so the
		// second run can check each was kept.
		PlayerPreferences.Instance().musicVolume = 0.3f;
		PlayerPreferences.Instance().sfxVolume = 0.45f;
		ButtonConfig.Instance().m_players[0].mappingLookup[ButtonConfig.ControlOperation.SelectionUp].input[0].SetControls(KeyCode.W);
		ButtonConfig.Instance().Save();
		QualitySettings.SetQualityLevel(2, true);
		Screen.SetResolution(1600, 900, false);
		GameObject dialog = new GameObject("QuitDialog");
		Child(dialog, "MessageLabel").AddComponent<UILabel>();
		// Confirming the quit means only three of the ten steps advance the frame count, and
		// Engine.Quit then ends the run.
		dialog.AddComponent<ConfirmQuitDialog>().SendMessage("OnYesClicked");
		int frame = Time.frameCount;
		Engine.Step(10);
		Assert.Equal(frame + 3, Time.frameCount);
		Engine.Quit();

		// After Engine.Reset and a fresh Boot, every setting from the first run must read back
		// unchanged.
		Engine.Reset();
		Boot(true);
		Assert.Equal(0.3f, PlayerPreferences.Instance().musicVolume);
		Assert.Equal(0.45f, PlayerPreferences.Instance().sfxVolume);
		Assert.Equal(KeyCode.W, ButtonConfig.Instance().m_players[0].mappingLookup[ButtonConfig.ControlOperation.SelectionUp].input[0].m_key);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(1600, Screen.width);
		Assert.Equal(900, Screen.height);
	}

	private static float TotalInfection()
	{
		// Sums infection over every globe location. Zero means no city is infected yet, which the
		// clock test polls for.
		float total = 0f;
		foreach (GlobeLocationData city in GlobeDataController.Instance().GetLocations())
		{
			total += city.GetInfectionLevel();
		}
		return total;
	}

	/// <summary>
	/// The boot scene's object as the player builds it. While the boot screen shows, the globe gets
	/// a ring of linked cities; with the tutorial played the boot goes on to the front end and
	/// starts a campaign there.
	/// </summary>
	private static GameObject Boot(bool playedTutorial)
	{
		GameObject boot = new GameObject("BootFrontEnd");
		// The object stays inactive until the logo, loading screen and panel fields are assigned,
		// because Unity defers the component's Awake until activation.
		boot.SetActive(false);
		BootFrontend bootFrontend = boot.AddComponent<BootFrontend>();
		bootFrontend.m_prinetiaLogo = Child(boot, "Logo");
		bootFrontend.m_LoadingScreenLogo = Child(boot, "LoadingScreenLogo");
		bootFrontend.m_LoadingScreenSpinner = Child(boot, "LoadingScreenSpinner");
		bootFrontend.m_blackPanel = Child(boot, "BlackPanel");
		boot.SetActive(true);
		// Stepping m_yieldFrames plus three frames lets boot create the globe singletons used
		// below.
		Engine.Step(bootFrontend.m_yieldFrames + 3);
		GlobeDataController globe = GlobeDataController.Instance();
		for (int i = 0; i < 6; ++i)
		{
			// Each city lies 2160 units from the origin, rotated i times 60 degrees about the Y
			// axis. For example, i = 3 gives 180 degrees, the point (0, 0, -2160).
			Vector3 position = Quaternion.Euler(0f, i * 60f, 0f) * new Vector3(0f, 0f, 2160f);
			globe.FindOrCreateGlobeLocationData(i, "City" + i, eLocale.CITY, Globe.Instance().GetLongLatFromLocal(position), position);
		}
		for (int i = 0; i < 6; ++i)
		{
			// Link i joins city i to city (i + 1) % 6, so Link5 joins city 5 back to city 0 and
			// closes the ring.
			globe.FindOrCreateGlobeLocationLinkData(i, "Link" + i, i, (i + 1) % 6);
		}
		PettyData.Instance().m_playedThroughTutorial = playedTutorial;
		// The flag is set before the final 100 steps, which take the game to either the front end
		// or the tutorial story.
		Engine.Step(100);
		return boot;
	}
}
