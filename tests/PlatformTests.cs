/*
 * Exercises platform services against the test engine: Steam stat and achievement storage after
 * awarding credits, analytics logging on a credit spend, the tutorial movie dialog's pause and
 * close, the shootable credits roll, the location search's fallback when no location is found, and
 * the debug launcher starting a chosen mission. Each test builds only the objects its path
 * touches. It then advances frames with Engine.Step so the components' per-frame work runs before
 * the asserted values are read.
 */
using Steamworks;
using UnityEngine;
using VALVAVIO.PlayMaker;
using Xunit;

/// <summary>
/// The platform services (Steam stats, analytics, movies, credits, the debug launcher)
/// and the location search's fallback.
/// </summary>
public class PlatformTests : GameTest
{
	[Fact]
	public void MoneyEarnedInPlayIsStoredOnSteamWithItsAchievement()
	{
		// Stats are reset first so the stored credit total and the achievement reflect only this
		// test's award, and five steps give the new components frames to run before credits
		// arrive.
		SteamUserStats.ResetAllStats(true);
		StatsAndAchievements stats = Make<StatsAndAchievements>();
		PlayerData15 player = Make<PlayerData15>();
		Engine.Step(5);

		// One million credits must, within three steps, set stat_credits_earned to exactly 1000000
		// and unlock ACH_MONEY_BAGS.
		player.AwardCredits(1000000);
		Engine.Step(3);

		int credits;
		bool moneyBags;
		SteamUserStats.GetStat("stat_credits_earned", out credits);
		SteamUserStats.GetAchievement("ACH_MONEY_BAGS", out moneyBags);
		Assert.Equal(1000000, credits);
		Assert.True(moneyBags);
	}

	[Fact]
	public void SpendingCreditsLogsAnAnalyticsEventAndClearsTheSharedParameters()
	{
		AnalyticsTracker analytics = Make<AnalyticsTracker>();
		// The clock is reset so the TimeInMinutes field has a known base, though only the text
		// before its value is asserted.
		Make<TimeData>().Reset();
		PlayerData15 player = Make<PlayerData15>();
		player.SetCredits(500);

		// Spending 200 of 500 leaves 300 and logs exactly one event ending with currency, amount
		// and item. The shared parameter dictionary must be empty afterwards, so the next event
		// cannot inherit these fields.
		player.SpendCredits(200, "Medkit");

		Assert.Equal(300, player.GetNumCredits());
		string logged = Assert.Single(analytics.m_events);
		Assert.StartsWith("GameCurrencySpent TimeInMinutes=", logged);
		Assert.EndsWith("Currency=Credits Amount=200 Item=Medkit", logged);
		Assert.Empty(analytics.GetParamsDictionary());
	}

	[Fact]
	public void TutorialMovieDialogOpensPausedAndClosesWhenTheMovieEnds()
	{
		Make<PlayerPreferences>();
		Make<TimeScaleController>();
		FEScreenManager screens = Make<FEScreenManager>();
		// The dialog has an Anchor holding a state machine with Windowed and Fullscreen children,
		// plus a MovieTexture child, and starts inactive until it is pushed.
		GameObject dialog = Child(screens.gameObject, "TutorialMovieDialog");
		GameObject anchor = Child(dialog, "Anchor");
		anchor.AddComponent<SimpleStateMachine>();
		Child(anchor, "Windowed");
		GameObject fullscreen = Child(anchor, "Fullscreen");
		UIMovieTexture movieTexture = Child(dialog, "MovieTexture").AddComponent<UIMovieTexture>();
		dialog.AddComponent<TutorialMovieDialog>();
		dialog.SetActive(false);
		// The resource path ends in Shooting, matching m_movieID below, and the duration of 1.0
		// lets the movie finish within the later steps.
		Engine.SetResource("Movies/Shooting", new MovieTexture { duration = 1.0f });

		PlayTutorialMovie action = new PlayTutorialMovie();
		action.m_movieID = "Shooting";
		action.m_fullscreen = true;
		// With m_fullscreen set, entering the action must push the dialog, activate Fullscreen,
		// start playback and pause time at a time scale of 0.
		action.OnEnter();

		Assert.True(screens.IsScreenOnStack("TutorialMovieDialog"));
		Assert.True(fullscreen.activeSelf);
		Assert.True(movieTexture.m_movie.isPlaying);
		Assert.Equal(0.0f, Time.timeScale);

		// Within forty steps the movie must end, which pops the dialog, stops playback and
		// restores a time scale of 1.
		Engine.Step(40);
		Assert.False(screens.IsScreenOnStack("TutorialMovieDialog"));
		Assert.False(TutorialMovieDialog.Instance().IsPlaying());
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void CreditsRollToTheSignOnceEveryNameIsShot()
	{
		InGameCamera camera = Make<InGameCamera>();
		CreditsManager credits = Make<CreditsManager>();
		credits.m_signCamera = new GameObject("SignCamera");
		GameObject creditObject = Child(credits.gameObject, "Credit");
		creditObject.AddComponent<CanBeShotByPlayer>();
		ShootableCredit credit = creditObject.AddComponent<ShootableCredit>();
		Animation death = Child(creditObject, "Model").AddComponent<Animation>();
		death.AddClip(new AnimationClip { length = 1.0f }, "Death_SR");
		// The credit gets a camera position and a one-second Death_SR clip on its Model child, and
		// the shot must play that clip.
		credit.m_cameraPosition = Child(credits.gameObject, "CreditCamera").transform;
		Engine.Step();

		// Damage of 1.0 kills the credit: two steps later it is hidden, Death_SR plays and time
		// runs at 0.2.
		credit.GetComponent<Health>().Damage(Vector3.zero, Vector3.forward, null, 1.0f, true);
		Engine.Step(2);
		Assert.False(credit.gameObject.activeSelf);
		Assert.True(death.IsPlaying("Death_SR"));
		Assert.Equal(0.2f, Time.timeScale);

		// With the only credit shot, 600 steps must finish the roll and point the in-game camera
		// at m_signCamera.
		Engine.Step(600);
		Assert.Same(credits.m_signCamera, camera.GetTarget());
		Assert.True(credits.IsFinished());
	}

	[Fact]
	public void LocationSearchWithoutAFixFallsBackToTheDefaultPlace()
	{
		// The globe camera and globe are created by name alongside the location data, and no
		// location result is supplied.
		new GameObject("GlobeCamera").AddComponent<Camera>().gameObject.AddComponent<GlobeCamera>();
		new GameObject("Globe").AddComponent<SphereCollider>().gameObject.AddComponent<GlobeController>();
		PlayerLocationData location = Make<PlayerLocationData>();
		GameObject screen = new GameObject("LocationSearchScreen");
		Child(screen, "StateTextLabel").AddComponent<UILabel>();
		UILabel message = Child(screen, "MessageLabel").AddComponent<UILabel>();
		UILabelTicker ticker = Child(screen, "CurrentLocationLabel").AddComponent<UILabelTicker>();
		// Every control is created by name so that the Find calls below resolve.
		foreach (string button in new[] { "CancelButton", "ContinueButton", "CautionContinueButton", "RefreshButton", "RandomButton", "Spinner" })
		{
			Child(screen, button);
		}
		GameObject continueButton = screen.transform.Find("ContinueButton").gameObject;
		GameObject cautionButton = screen.transform.Find("CautionContinueButton").gameObject;
		screen.AddComponent<LocationSearchScreen>();
		Engine.Step();

		// Starting the transition without a location shows the caution continue button in place of
		// the plain one and leaves the leaderboard location invalid.
		screen.SendMessage("OnTransitionToScreenStarted");
		Engine.Step();
		Assert.True(cautionButton.activeSelf);
		Assert.False(continueButton.activeSelf);
		Assert.False(location.IsLeaderboardValid());

		// Continuing falls back to Brighton at latitude 50.824. It shows the no-GPS text and swaps
		// the plain continue button in.
		screen.SendMessage("OnContinueClicked");
		Assert.Equal("Brighton", location.GetCampaignLocationName());
		Assert.Equal(50.824f, location.GetCampaignLat());
		Assert.Equal(Localization.Get("TEXT_Experience_No_GPS"), message.text);
		Assert.True(continueButton.activeSelf);
	}

	[Fact]
	public void DebugLauncherStartsTheChosenMission()
	{
		// Signals are registered and the data singletons created before the launcher is made.
		SigslotSignals.RegisterAll();
		Make<ExtractionData>();
		Make<ProfileManager>();
		Make<SaveGameManager>();
		GameObject rosterObject = new GameObject("SoldierRoster");
		// The roster object is inactive while m_soldierPrefab is assigned, so the component's
		// Awake runs only once the prefab is set.
		rosterObject.SetActive(false);
		rosterObject.AddComponent<SoldierRoster>().m_soldierPrefab = Engine.NewPrefab("Soldier");
		rosterObject.SetActive(true);
		Make<CurrentMissionSetup>().gameObject.AddComponent<LevelSpec>();
		Make<InGameProgressionData>();
		Make<DifficultySettings>();
		Make<MissionSpecController>();
		// The stage prefab holds one rescue spec with credit and research pickups off, and it is
		// the only entry in m_stages.
		GameObject stage = Engine.NewPrefab("Stage1");
		MissionSpec rescue = Child(stage, "Rescue").AddComponent<MissionSpec>();
		rescue.m_mode = eMode.RESCUE;
		rescue.m_allowCreditPickups = false;
		rescue.m_allowResearchPickups = false;
		Make<GameStateDataController>().m_stages = new[] { stage };
		DebugLoadLevel launcher = Make<DebugLoadLevel>();
		// Auto start with zero soldiers in RESCUE mode must reach the MISSION state and load
		// MissionBoot15 within eight steps.
		launcher.m_autoStartLevel = true;
		launcher.m_numSoldiers = 0;
		launcher.m_mode = eMode.RESCUE;

		Engine.Step(8);

		Assert.Equal(FlowController.eState.MISSION, FlowController.Instance().GetState());
		Assert.Equal("MissionBoot15", Application.loadedLevelName);
		Assert.Equal(eMode.RESCUE, CurrentMissionSetup.Instance().GetMode());
	}
}
