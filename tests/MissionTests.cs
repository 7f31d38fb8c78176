/*
 * Tests that drive ground missions through the engine on the clean per-test state that GameTest
 * sets up. Helpers build scenes by hand: room blocks, scientists, a locale scene, a front end with
 * a two-soldier squad, a mission already under way, the in-game cameras and a zombie prefab. Each
 * Fact then advances time with Engine.Step and checks singletons reached through Instance().
 * Helpers stack in a fixed order: FrontEndWithSquad boots and loads the front end, StartMission
 * plus one step makes the mission setup, and Mission and Cameras build on that. Engine.Reset
 * clears all of it between tests, and once inside the extermination test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Ground missions, from the front end's start through the level, the modes and the results.
/// </summary>
public class MissionTests : GameTest
{
	/// <summary>A room block prefab: a 3x3 cell spec with exits at the middle of its north and/or south edge.</summary>
	static WorldGridBlock Block(string name, bool north, bool south, bool hideout)
	{
		// The block is made with Engine.NewPrefab, so it is a prefab like the ones the level
		// builder's block arrays hold, not a scene object.
		GameObject go = Engine.NewPrefab(name);
		WorldGridBlock block = go.AddComponent<WorldGridBlock>();
		block.m_spec = Child(go, "Spec").AddComponent<WorldGridBlockSpec>();
		// Fills every cell of a 3x3 footprint, with x and z each running 0 to 2, so each spec
		// lists 9 grid spaces.
		for (int x = 0; x < 3; ++x)
		{
			for (int z = 0; z < 3; ++z)
			{
				block.m_spec.m_gridSpaceBlocks.Add(new Coords(x, z));
			}
		}
		// An exit sits on the middle cell of an edge: (1,2) on the north edge, where z is largest,
		// and (1,0) on the south edge. The spawn block passes only north and the room passes both,
		// and the grid test expects 3 joins for 4 blocks.
		if (north)
		{
			block.m_spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(1, 2) });
		}
		if (south)
		{
			block.m_spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(1, 0) });
		}
		// Only a hideout block gets the flag and a civilian spawn point, at cell (0,0). The grid
		// test expects 2 hideouts for 2 civilians.
		if (hideout)
		{
			block.m_spec.m_canBeUsedAsCivilianHideout = true;
			block.m_spec.m_civilianSpawnPoints.Add(new Coords(0, 0));
		}
		// The boot test compares the leader's position with this spawn point's position on the
		// chosen spawn block.
		Child(go, "SpawnPoint").AddComponent<PlayerSpawnPoint>();
		return block;
	}

	/// <summary>
	/// Adds components to an object the caller passes in and returns that same object. This lets it
	/// equip prefabs, as in LocaleScene and the engineer, and plain scene objects, as in the
	/// extraction test.
	/// </summary>
	static GameObject Scientist(GameObject scientist)
	{
		scientist.AddComponent<CanBeAttackedByEnemy>();
		scientist.AddComponent<CanOpenDoors>();
		scientist.AddComponent<SphereCollider>();
		// A kinematic rigidbody is not moved by Unity's physics, so only code changes this
		// object's position.
		scientist.AddComponent<Rigidbody>().isKinematic = true;
		scientist.AddComponent<CharacterSteering>();
		scientist.AddComponent<CharacterFollowObject>();
		Child(scientist, "Model").AddComponent<RelayVisibilityMessages>();
		scientist.AddComponent<Civilian>();
		return scientist;
	}

	/// <summary>The locale scene's level builder with a spawn block, one room and a scientist and pod prefab.</summary>
	static LevelCreator LocaleScene()
	{
		// Nothing is stepped here. The builder, WorldGrid and ProceduralLevelCreator act only on
		// the caller's Engine.Step, after whatever mission state the caller has set up.
		LevelCreator creator = Make<LevelCreator>();
		creator.m_playerSpawnBlocks = new WorldGridBlock[] { Block("Spawn", true, false, false) };
		creator.m_roomBlocks = new WorldGridBlock[] { Block("Room", true, true, true) };
		creator.m_civilianPrefab = Scientist(Engine.NewPrefab("Scientist"));
		creator.m_zomPod = Engine.NewPrefab("ZomPod");
		creator.m_zomPod.AddComponent<ZomPod>();
		Make<WorldGrid>();
		Make<ProceduralLevelCreator>();
		return creator;
	}

	[Fact]
	public void LevelBuilderMakesAGridWhoseCountsMatchTheSpec()
	{
		// The LevelSpec goes on the same GameObject as CurrentMissionSetup, so the spec is found
		// with the setup rather than through the front end.
		LevelSpec spec = Make<CurrentMissionSetup>().gameObject.AddComponent<LevelSpec>();
		spec.m_numRooms = 3;
		spec.m_numCivilians = 2;
		spec.m_numPodsToSpawn = 2;
		spec.m_podSpread = 1.0f;
		Make<PlayerData15>();
		LocaleScene();

		// Three frames are enough for this setup to finish building, as the IsReady assert checks.
		Engine.Step(3);

		WorldGrid grid = WorldGrid.Instance();
		Assert.True(grid.IsReady());
		// Worked counts: 4 blocks are 1 spawn block plus the 3 rooms of m_numRooms, and 3 joins
		// are one fewer than the blocks. The 2 hideouts and 2 Civilians follow m_numCivilians, and
		// the 2 pods follow m_numPodsToSpawn.
		Assert.Equal(4, grid.m_blocks.Count);
		Assert.Equal(3, grid.m_blockJoins.Count);
		Assert.Single(grid.m_playerSpawnBlocks);
		Assert.Equal(2, grid.m_civilianHideouts.Count);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Civilian)).Length);
		Assert.Equal(2, ZomPodController.Instance().GetTotalNumZomPods());
		Assert.True(ZombieEnemyController.Instance() != null);
		// The first join recorded has the spawn block as its first side.
		Assert.Equal(grid.m_playerSpawnBlocks[0], grid.m_blockJoins[0].m_blockA);
	}

	/// <summary>The booted game on the front end with a helicopter at a city, carrying a soldier on the mission and one resting.</summary>
	static SoldierData[] FrontEndWithSquad()
	{
		// The helper boots, steps two frames, and only then loads the front end and steps again,
		// before it adds any campaign data.
		FlowController.Instance().BootGame();
		Engine.Step(2);
		FlowController.Instance().LoadFrontEnd();
		Engine.Step(2);
		// The city is location 0, and helicopter 7 is sent to location 0, so the mission started
		// from this helicopter takes place in this industrial city.
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(0, "Lagos", eLocale.INDUSTRIAL, Quaternion.identity, Vector3.zero);
		HelicopterData heli = Make<HelicopterData>();
		heli.Init("Alpha", 7, "Heli", 0, Quaternion.identity);
		heli.SendToMission(0, Quaternion.identity);
		// Both soldiers ride helicopter 7. The second is then marked as not on the mission, so the
		// start test expects only one soldier in the setup, the same object as squad[0].
		SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier(1, false);
		soldier.AssignToHelicopter(7);
		SoldierData resting = SoldierRoster.Instance().CreateNewSoldier(1, false);
		resting.AssignToHelicopter(7);
		resting.SetAssignedToMission(false);
		Make<GlobeSunDirection>();
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);
		// Index 0 is the soldier on the mission and index 1 is the resting one, and the tests rely
		// on this order.
		return new SoldierData[] { soldier, resting };
	}

	[Fact]
	public void FrontEndStartsAMissionAndTheBootWaitsForTheLevel()
	{
		SoldierData soldier = FrontEndWithSquad()[0];

		// One step after StartMission the flow is in MISSION. By then the setup holds the soldier,
		// mode EXTERMINATE, and the locale scene name LocaleHelper gives for industrial,
		// exterminate and the setup's time of day.
		FrontEndStateController.Instance().StartMission();
		Engine.Step();

		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		Assert.Equal(FlowController.eState.MISSION, FlowController.Instance().GetState());
		Assert.Equal(1, setup.GetNumSoldiers());
		Assert.Same(soldier, setup.GetSoldier(0));
		Assert.Equal(eMode.EXTERMINATE, setup.GetLevelSpec().m_ModeType);
		Assert.Equal(LocaleHelper.GetLocaleSceneName(eLocale.INDUSTRIAL, eMode.EXTERMINATE, setup.GetTimeOfDay()), setup.GetLevelSpec().m_localeName);
		Assert.NotNull(LevelBootup15.Instance());

		// The locale scene is added only after the mission starts, as a scene load would add it.
		// Unity's overloaded == reports a destroyed object as null, which is why the builder is
		// checked with creator == null rather than Assert.Null.
		LevelCreator creator = LocaleScene();
		Engine.Step(3);
		Assert.True(WorldGrid.Instance().IsReady());
		Assert.True(creator == null);
	}

	[Fact]
	public void RecordedResultsAreAppliedToTheCampaignBeforeTheFrontEndReturns()
	{
		SoldierData[] squad = FrontEndWithSquad();
		FrontEndStateController.Instance().StartMission();
		Engine.Step();
		CurrentMissionResults results = CurrentMissionResults.Instance();
		// The city comes from the mission setup and is infected by hand, so the test can check
		// that the results clear it.
		GlobeLocationData city = CurrentMissionSetup.Instance().GetLocation();
		city.Infect();
		// Soldier 0 gets a negative first value and soldier 1 a positive one. The asserts below
		// expect soldier 0 dead and soldier 1 at health 0.7.
		results.AddSoldierResult(squad[0], -0.1f, 50, 0, 0, 0, 0.0f);
		results.AddSoldierResult(squad[1], 0.5f, 50, 1, 0, 0, 0.2f);
		// With a second argument of 0.0 the result counts as success. The next assert shows that
		// 0.1 in its place gives FAILED.
		results.MissionFinished(new ExterminationResults(0.8f, 0.0f), true);
		Assert.True(results.IsSuccess());
		Assert.Equal(eModeResult.FAILED, new ExterminationResults(0.8f, 0.1f).GetResult(false));
		// A two-state FSM stands in for the results screen: sending ON_CONTINUE enters Continue,
		// which runs ResultsAction_ContinueToFrontend.
		PlayMakerFSM fsm = Make<PlayMakerFSM>();
		fsm.AddState("Results");
		fsm.AddState("Continue", new ResultsAction_ContinueToFrontend());
		fsm.AddTransition("Results", "ON_CONTINUE", "Continue");

		fsm.SendEvent("ON_CONTINUE");
		// Health is checked before any step, so the results are applied to soldier 1 during
		// SendEvent itself. The roster, the setup, the mode results and the FRONTEND state are
		// checked only after one more frame.
		Assert.Equal(0.7f, squad[1].GetHealth(), 3);
		Engine.Step();

		Assert.True(squad[0].IsDead());
		Assert.False(city.IsInfected());
		Assert.DoesNotContain(squad[0], SoldierRoster.Instance().m_soldiers);
		Assert.Equal(0, CurrentMissionSetup.Instance().GetNumSoldiers());
		Assert.Null(results.m_modeResults);
		Assert.Equal(FlowController.eState.FRONTEND, FlowController.Instance().GetState());
	}

	/// <summary>A block of the grid with an extraction area of radius 6 and its safe point at the centre.</summary>
	static WorldGridBlock ExtractionBlock(string name, Vector3 position)
	{
		// The block is a child of the WorldGrid object, so a WorldGrid must exist first, as
		// Mission makes one just before calling this. It stays inactive while its parts and
		// position are set, so Unity runs their Awake only once the hierarchy is complete.
		GameObject block = Child(WorldGrid.Instance().gameObject, name);
		block.SetActive(false);
		WorldGridBlock gridBlock = block.AddComponent<WorldGridBlock>();
		gridBlock.m_spec = block.AddComponent<WorldGridBlockSpec>();
		GameObject area = Child(block, "ExtractionArea");
		area.AddComponent<SphereCollider>().isTrigger = true;
		area.GetComponent<SphereCollider>().radius = 6.0f;
		// The safe point is a child at local origin, so it sits at the centre of the 6-unit
		// trigger sphere.
		area.AddComponent<ExtractionArea>().m_safePoint = Child(area, "SafePoint").transform;
		block.transform.position = position;
		block.SetActive(true);
		return gridBlock;
	}

	/// <summary>A mission under way: one soldier with his guns, pods, the spawn block with its extraction area, the helicopters' prefabs, and the mode.</summary>
	static void Mission(int numPods)
	{
		// The mission is started and stepped once before any in-level object exists, matching the
		// order the boot test follows.
		SoldierData data = FrontEndWithSquad()[0];
		FrontEndStateController.Instance().StartMission();
		Engine.Step();
		Make<StatsAndAchievements>();
		Make<AudioManager>();
		Make<LayerManager>();
		GameObject compass = new GameObject("Compass");
		Child(compass, "Marker");
		compass.AddComponent<CompassWidget>();
		Make<Camera>("InGameCamera").gameObject.AddComponent<InGameCamera>();
		Make<WorldGrid>();
		WorldGridBlock spawnBlock = ExtractionBlock("SpawnBlock", Vector3.zero);
		Child(spawnBlock.gameObject, "SpawnPoint").AddComponent<PlayerSpawnPoint>();
		WorldGrid.Instance().m_playerSpawnBlocks.Add(spawnBlock);
		// Both osprey prefabs are registered as resources under these paths. The landing one has
		// OspreyDropOff with a camera, and the outro one has an Outro_Landing clip and
		// OspreyPickup. Tests send OnLanded to them by hand rather than waiting for a flight.
		foreach (string path in new string[] { "IntroOutro/LandingOsprey", "IntroOutro/OutroOsprey" })
		{
			GameObject osprey = Engine.NewPrefab(path);
			osprey.AddComponent<OspreyRoot>();
			GameObject heli = Child(osprey, "Helicopter");
			heli.AddComponent<AudioSource>();
			if (path.EndsWith("LandingOsprey"))
			{
				heli.AddComponent<OspreyDropOff>().m_cameras = new GameObject[] { Child(heli, "Camera") };
			}
			else
			{
				heli.AddComponent<Animation>().AddClip(new AnimationClip(), "Outro_Landing");
				heli.AddComponent<OspreyPickup>();
			}
			Engine.SetResource(path, osprey);
		}
		// The pods exist before ZomPodController is made, and tests later read them back through
		// its m_zomPods list.
		for (int i = 0; i < numPods; ++i)
		{
			GameObject pod = new GameObject("ZomPod");
			Child(pod, "Model").AddComponent<Animator>();
			pod.AddComponent<ZomPod>();
		}
		Make<ZomPodController>();

		// The soldier is parented under LocalSoldierController and then registered with it through
		// AddSoldier, after SetData gives it the squad's first soldier.
		GameObject soldier = new GameObject("PlayerSoldier");
		soldier.transform.parent = Make<LocalSoldierController>().transform;
		soldier.AddComponent<CanBeAttackedByEnemy>();
		soldier.AddComponent<SphereCollider>();
		soldier.AddComponent<Rigidbody>().isKinematic = true;
		soldier.AddComponent<Health>();
		soldier.AddComponent<PlayerState>();
		Child(soldier, "GrenadeLauncher").AddComponent<LocalGrenadeLauncher>();
		PlayerGunManager guns = soldier.AddComponent<PlayerGunManager>();
		for (int i = 0; i < 3; ++i)
		{
			GameObject gun = Child(soldier, "Gun" + i);
			gun.AddComponent<GunAmmo>();
			gun.AddComponent<SoldierGunState>();
			// Gun slots 0, 1 and 2 get the soldier's owned guns 0, 1 and 0, because of i % 2.
			guns.SetGun(i, gun, data.GetOwnedGunByIndex(i % 2));
		}
		LocalPlayer player = soldier.AddComponent<LocalPlayer>();
		player.SetData(data);
		LocalSoldierController.Instance().AddSoldier(player);
	}

	[Fact]
	public void ExterminationEndsWhenThePodsAreKilledTheSquadDiesOrTimeRunsOut()
	{
		Mission(2);
		ExterminateMode mode = Make<ExterminateMode>();
		// Two frames after the mode is made, the drop-off's landing is faked, which begins play.
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		// Iterates over a copy of m_zomPods, so the loop is unaffected by any change to the list
		// while the pods are killed.
		foreach (ZomPod pod in ZomPodController.Instance().m_zomPods.ToArray())
		{
			pod.SendMessage("OnKilled", true);
		}
		Engine.Step();
		// With both pods dead the objective is complete, but the flow stays in Playing until the
		// squad is out.
		Assert.True(mode.GetComponent<GameModeExtractionLogic>().IsObjectiveComplete());
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));

		// A soldier killed this way does not end play within 100 frames. After SoldierNotRevived
		// it is still Playing at 80 frames and in Results by 100. Progress is 2, the pods killed,
		// and the grade is GOLD.
		LocalSoldierController.Instance().GetSoldierHealth(0).Suicide();
		Engine.Step(100);
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		LocalSoldierController.Instance().SoldierNotRevived(0);
		Engine.Step(80);
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		Engine.Step(20);
		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		ExterminationResults results = (ExterminationResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(2, results.GetProgress());
		Assert.Equal(eModeResult.GOLD, results.GetResult(false));

		// Resets the engine and builds a second mission inside the same test, for the timer
		// scenario.
		Engine.Reset();
		Mission(2);
		mode = Make<ExterminateMode>();
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		// (40, 0, 40) is about 56.6 units from the spawn block's centre, well outside the 6-unit
		// extraction area, so the squad cannot board.
		LocalPlayer.Instance().transform.position = new Vector3(40.0f, 0.0f, 40.0f);
		// With 1 second left on the timer, extraction is called within 31 frames. The helicopter
		// then leaves without the team, and 160 more frames reach Results with progress 0, FAILED
		// and no team extracted.
		mode.GetComponent<GameModeTimer>().SetTime(1.0f);
		Engine.Step(31);
		Assert.True(mode.GetComponent<GameModeExtractionLogic>().IsExtractionCalled());
		Engine.Step(140);
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		Engine.Step(20);
		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		results = (ExterminationResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(0, results.GetProgress());
		Assert.Equal(eModeResult.FAILED, results.GetResult(false));
		Assert.False(CurrentMissionResults.Instance().m_teamExtracted);
		Assert.True(mode.GetComponent<GameModeExtractionLogic>().HasHelicopterTakenOff());
	}

	/// <summary>The results screen's FSM, which moves on when a widget's ticker ends.</summary>
	static PlayMakerFSM ResultsScreenFsm()
	{
		PlayMakerFSM fsm = Make<PlayMakerFSM>();
		fsm.AddState("Ticking");
		fsm.AddState("Done");
		fsm.AddTransition("Ticking", "ON_TICKER_END", "Done");
		return fsm;
	}

	[Fact]
	public void ResultsWidgetTicksThenPaysTheRewardShareOfCreditsAndResearchPoints()
	{
		// Registers the signals and resets the player data, and the credits and research points
		// read next are the baseline for the payout.
		SigslotSignals.RegisterAll();
		PlayerData15 player = Make<PlayerData15>();
		player.Reset();
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		CurrentMissionSetup setup = Make<CurrentMissionSetup>();
		setup.m_rewards = new MissionRewards();
		// The rewards are 1000 credits and 4 research points, and RescueResults(3, 4) rescues 3 of
		// 4. The expected payout of 750 credits and 3 points is 3/4 of each reward.
		setup.m_rewards.SetRewards(1000, 4, new List<MissionRewards.InventoryUnlock>());
		CurrentMissionResults results = Make<CurrentMissionResults>();
		results.m_modeResults = new RescueResults(3, 4);
		results.m_teamExtracted = false;
		GameObject widget = new GameObject("PlayerResources");
		// The widget is inactive while its labels and tickers are added, so the results widget
		// starts with all of them present.
		widget.SetActive(false);
		Child(widget, "CODE_BonusCredits").AddComponent<UILabel>();
		Child(widget, "CODE_BonusResearchPoints").AddComponent<UILabel>();
		foreach (string ticker in new string[] { "CODE_Credits", "CODE_ResearchPoints" })
		{
			GameObject go = Child(widget, ticker);
			go.AddComponent<UILabel>();
			go.AddComponent<UILabelNumberTicker>();
		}
		widget.AddComponent<ResultsWidget_PlayerResources>();
		widget.SetActive(true);
		PlayMakerFSM fsm = ResultsScreenFsm();

		widget.SendMessage("StartResults", fsm);
		// After 15 frames the tickers are still running and no credits are paid. By 45 frames the
		// FSM is Done and the reward has been added.
		Engine.Step(15);
		Assert.Equal("Ticking", fsm.ActiveStateName);
		Assert.Equal(credits, player.GetNumCredits());
		Engine.Step(30);

		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Equal(credits + 750, player.GetNumCredits());
		Assert.Equal(research + 3, player.GetNumResearchPoints());

		// Turning the widget off and on again refreshes its labels, and the bonus label then shows
		// +3.
		widget.SetActive(false);
		widget.SetActive(true);
		Assert.Equal("+3", widget.transform.Find("CODE_BonusResearchPoints").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ExtractionButtonCallsTheHelicopterAndRescueCountsTheScientistsAboard()
	{
		Mission(0);
		// The target is 2 scientists. Found stands at the origin, inside the spawn block's
		// extraction area. Lost stands at (60, 0, 60), far outside it.
		CurrentMissionSetup.Instance().GetLevelSpec().m_numCivilians = 2;
		GameObject found = Scientist(new GameObject("Found"));
		Scientist(new GameObject("Lost")).transform.position = new Vector3(60.0f, 0.0f, 60.0f);
		Make<CivilianController>();
		SearchAndRescueMode mode = Make<SearchAndRescueMode>();
		GameObject widget = new GameObject("ExtractionWidget");
		// The button sends OnExtractionClicked to the widget object, where ExtractionWidget
		// handles it.
		UIButtonMessage button = Child(widget, "ExtractionButton").AddComponent<UIButtonMessage>();
		button.target = widget;
		button.functionName = "OnExtractionClicked";
		widget.AddComponent<ExtractionWidget>();
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Engine.Step(2);
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		Assert.True(extraction.IsPlayerInArea());
		// Just after landing the player is in the area but the button is hidden. The test runs 600
		// frames before it clicks.
		Assert.False(button.gameObject.activeSelf);
		Engine.Step(600);

		// HostClick acts as a click on the button, and the extraction is called before the next
		// frame.
		UICamera.HostClick(button.gameObject);
		Assert.True(extraction.IsExtractionCalled());
		((OspreyPickup)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		Engine.Step(2);
		// Two frames after the pickup lands, the scientist in the area and the player are
		// deactivated, having boarded. After 200 frames the results count 1 of 2 rescued, with the
		// team extracted.
		Assert.False(found.activeSelf);
		Assert.False(LocalPlayer.Instance().gameObject.activeSelf);
		Assert.True(extraction.HasHelicopterTakenOff());
		Engine.Step(200);

		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		RescueResults results = (RescueResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(1, results.GetProgress());
		Assert.Equal(2, results.GetTarget());
		Assert.True(CurrentMissionResults.Instance().m_teamExtracted);
	}

	/// <summary>A soldier row of the results screen, with the states and named children the row looks up.</summary>
	static ResultsWidget_SoldierResultItem SoldierRow(GameObject parent, string name)
	{
		// Builds a row with its three state children, DeadSoldier, Off and UPGRADE, plus the FSM
		// and the XP ticker the row looks up by name.
		GameObject row = Child(parent, name);
		row.AddComponent<SimpleStateMachine>();
		row.AddComponent<UIDataDictionary>();
		foreach (string state in new string[] { "DeadSoldier", "Off", "UPGRADE" })
		{
			Child(row, state);
		}
		Child(row, "SoldierItem").AddComponent<PlayMakerFSM>();
		GameObject xp = Child(row.transform.Find("SoldierItem").gameObject, "CODE_TotalXP");
		xp.AddComponent<UILabel>();
		xp.AddComponent<UILabelNumberTicker>();
		return row.AddComponent<ResultsWidget_SoldierResultItem>();
	}

	[Fact]
	public void SoldierResultRowsTickAndAwardTheXpOfTheLivingSoldiers()
	{
		SoldierData[] squad = FrontEndWithSquad();
		CurrentMissionResults results = CurrentMissionResults.Instance();
		// Soldier 0 earns 120, which the test expects later as added XP. Soldier 1 is killed after
		// its result is recorded, so its row shows the dead state.
		results.AddSoldierResult(squad[0], 0.8f, 120, 0, 0, 0, 0.0f);
		results.AddSoldierResult(squad[1], 0.5f, 70, 0, 0, 0, 0.0f);
		squad[1].Killed();
		results.MissionFinished(new RescueResults(1, 1), true);
		int xp = squad[0].GetAvailableXP();
		GameObject screen = new GameObject("SoldierResults");
		ResultsWidget_SoldierResultItem alive = SoldierRow(screen, "Soldier1");
		ResultsWidget_SoldierResultItem dead = SoldierRow(screen, "Soldier2");
		ResultsWidget_SoldierResultItem unused = SoldierRow(screen, "Soldier3");
		// The screen widget is added last, after all three rows exist. The rows are set up at
		// once: the second shows DeadSoldier and the third, with no soldier for it, shows Off.
		screen.AddComponent<ResultsWidget_SoldierResults>();
		Assert.True(dead.transform.Find("DeadSoldier").gameObject.activeSelf);
		Assert.True(unused.transform.Find("Off").gameObject.activeSelf);
		PlayMakerFSM fsm = ResultsScreenFsm();

		// Only the living soldier's row is started. Its XP is unchanged after 15 frames and grows
		// by 120 by 45 frames, when the FSM is Done.
		alive.SendMessage("StartResults", fsm);
		Engine.Step(15);
		Assert.Equal(xp, squad[0].GetAvailableXP());
		Engine.Step(30);

		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Equal(xp + 120, squad[0].GetAvailableXP());
	}

	/// <summary>The in-game cameras and controls that the modes look up, on a built grid.</summary>
	static void Cameras()
	{
		Make<PlayerControls>();
		Make<PlayerCamera>();
		Make<ViewObjectCamera>();
		Make<TimeScaleController>();
		Make<Camera>("HUDCamera").gameObject.AddComponent<HUDCamera>();
		GameObject map = new GameObject("MapCamera");
		// The map camera is made inactive, as the HUD's other cameras are left for the modes to
		// switch.
		map.SetActive(false);
		map.AddComponent<Camera>();
		map.AddComponent<InGameMapCamera>();
		// The grid was built by hand rather than by the level builder, so it is marked ready here.
		WorldGrid.Instance().SetReady();
	}

	/// <summary>A zombie prefab as the enemy specs hold it.</summary>
	static GameObject Zombie()
	{
		// A new prefab is made on each call, so each caller gets its own zombie prefab to register
		// or instantiate.
		GameObject zombie = Engine.NewPrefab("Zombie");
		zombie.AddComponent<Rigidbody>();
		zombie.AddComponent<SphereCollider>();
		foreach (System.Type type in new[] { typeof(CanBeShotByPlayer), typeof(CharacterSteering), typeof(Enemy), typeof(ZombieEnemy) })
		{
			zombie.AddComponent(type);
		}
		Child(zombie, "Sight").AddComponent<EnemySight>();
		return zombie;
	}

	[Fact]
	public void EngineerRepairsTheInstallationWhileEnemyWavesSpawn()
	{
		Mission(0);
		Cameras();
		Make<EnemyUpdateController>().gameObject.AddComponent<ZombieEnemyController>();
		// The drone is disabled so that only the engineer and the zombies act around the
		// installation.
		Make<Drone>().enabled = false;
		Make<SearchAndRepairModeSpec>();
		GameObject engineer = Engine.NewPrefab("Engineer");
		engineer.AddComponent<Health>();
		// The engineer prefab is registered under Characters/Engineer and has Health on top of the
		// scientist's parts.
		Engine.SetResource("Characters/Engineer", Scientist(engineer));
		GameObject installation = new GameObject("Installation");
		// The installation is built inactive, with its body on the World layer, and activated at
		// (3, 0, 0) once complete.
		installation.SetActive(false);
		GameObject body = Child(installation, "Body");
		body.layer = LayerMask.NameToLayer("World");
		body.AddComponent<BoxCollider>();
		installation.transform.position = new Vector3(3.0f, 0.0f, 0.0f);
		RepairableObject repairable = installation.AddComponent<RepairableObject>();
		repairable.m_effects = new GameObject[] { Engine.NewPrefab("Sparks"), Engine.NewPrefab("Smoke") };
		installation.SetActive(true);
		// The waypoint at z = -15 lies between the installation at z = 0 and the spawner at z =
		// -20. The spawner is attached to the installation facing forward.
		Child(WorldGrid.Instance().gameObject, "WayPoint").AddComponent<AIWayPoint>().transform.position = new Vector3(3.0f, 0.0f, -15.0f);
		Make<AIController>();
		EnemySpawner spawner = Make<EnemySpawner>();
		spawner.transform.position = new Vector3(3.0f, 0.0f, -20.0f);
		repairable.AddSpawner(spawner, Vector3.forward);
		Make<EnemySpawnPool>().AddEnemyType(Zombie(), 20);
		SearchAndRepairMode mode = Make<SearchAndRepairMode>();
		Engine.Step(3);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		// After 600 frames the repair is partly done and zombies have spawned from the pool of 20.
		// After 1500 more frames the repair is complete and the objective is met.
		Engine.Step(600);

		Assert.True(repairable.GetRepairLevel() > 0.0f);
		Assert.False(repairable.IsRepaired());
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(ZombieEnemy)));
		Engine.Step(1500);

		Assert.True(repairable.IsRepaired());
		Assert.Equal(1, mode.GetObjectsRepaired());
		Assert.True(mode.GetComponent<GameModeExtractionLogic>().IsObjectiveComplete());
	}

	[Fact]
	public void EscorteesWalkBehindTheSquadIntoTheBunker()
	{
		Mission(0);
		Cameras();
		// Two waypoints lead toward the bunker at z = 30, at z = 20 and z = 28 along x = 2.
		foreach (float z in new float[] { 20.0f, 28.0f })
		{
			Child(WorldGrid.Instance().gameObject, "WayPoint").AddComponent<AIWayPoint>().transform.position = new Vector3(2.0f, 0.0f, z);
		}
		Make<AIController>();
		Make<EnemyUpdateController>();
		Make<MaintainSoldierFormation>();
		GameObject soldier = LocalPlayer.Instance().gameObject;
		// Player movement is disabled, so only the test moves the soldier, by setting velocity and
		// position.
		soldier.AddComponent<LocalPlayerMovement>().enabled = false;
		soldier.AddComponent<CanBeDamagedByExplosion>();
		// The spawn block's extraction area is turned off, which leaves the bunker's as the only
		// one.
		WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>().gameObject.SetActive(false);
		WorldGridBlock bunker = ExtractionBlock("Bunker", new Vector3(0.0f, 0.0f, 30.0f));
		WorldGrid.Instance().m_escortEndBlocks.Add(bunker);
		Child(bunker.gameObject, "Flare").AddComponent<RescueFlare>().transform.position = bunker.transform.position;
		CurrentMissionSetup.Instance().GetLevelSpec().m_numEscortees = 2;
		GameObject escortee = Engine.NewPrefab("Escortee");
		foreach (System.Type type in new[] { typeof(Rigidbody), typeof(SphereCollider), typeof(Health), typeof(CanBeAttackedByEnemy), typeof(CanOpenDoors), typeof(CharacterSteering), typeof(CharacterFollowObject), typeof(AutoUpdateCharacterSteering), typeof(CanPerformAction), typeof(Escortee) })
		{
			escortee.AddComponent(type);
		}
		// Escortees are registered with m_wantingAction already set on their CanPerformAction.
		escortee.GetComponent<CanPerformAction>().m_wantingAction = true;
		Engine.SetResource("Characters/Escortee", escortee);
		EscortMode mode = Make<EscortMode>();
		Engine.Step(3);
		soldier.transform.position = new Vector3(4.0f, 0.0f, 15.0f);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		// The soldier moves forward at unit speed for 60 frames, and the leading escortee is
		// expected to pass z = 3.
		soldier.rigidbody.velocity = Vector3.forward;
		Engine.Step(60);
		soldier.rigidbody.velocity = Vector3.zero;
		Assert.True(mode.GetLeader().transform.position.z > 3.0f);
		Assert.Equal(0, mode.GetNumCiviliansSaved());
		// (4, 0, 26) is about 5.66 units from the bunker's centre at (0, 0, 30), inside its 6-unit
		// area. After 600 frames both escortees are saved and Results is reached.
		soldier.transform.position = new Vector3(4.0f, 0.0f, 26.0f);
		Engine.Step(600);

		Assert.Equal(2, mode.GetNumCiviliansSaved());
		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		RescueResults results = (RescueResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(2, results.GetProgress());
		Assert.True(CurrentMissionResults.Instance().m_teamExtracted);
	}

	[Fact]
	public void ReinforcementAlternatesThreeKindsOfWaveFromBothDirectionsThenExtracts()
	{
		Mission(0);
		Cameras();
		Make<EnemyUpdateController>().gameObject.AddComponent<ZombieEnemyController>();
		Make<Drone>().enabled = false;
		ReinforcementModeSpec spec = MissionSpecController.Instance().GetSpecForMode(eMode.REINFORCEMENT).GetComponentInChildren<ReinforcementModeSpec>();
		// Sets the spec to 2 soldiers, 6 waves, 4 enemies per wave and 0.25 between spawns. The
		// asserts below expect 6 waves and 2 soldiers alive.
		spec.m_numOfSoldiers = new IntLinearProgression(2, 2, 0, 1);
		spec.m_numOfWaves = new IntLinearProgression(6, 6, 0, 1);
		spec.m_numEnemiesPerWaves = new IntLinearProgression(4, 4, 0, 1);
		spec.m_timeBetweenSpawns = new FloatLinearProgression(0.25f, 0.25f, 0, 1);
		GameObject grid = WorldGrid.Instance().gameObject;
		// Direction 0 has spawners at x = 0 and x = 1 with z = 30, and direction 1 at x = 30 and x
		// = 31 with z = 0. So x > 20 tells a zombie from direction 1.
		for (int i = 0; i < 2; ++i)
		{
			GameObject prefab = Engine.NewPrefab("Reinforcement");
			foreach (System.Type type in new[] { typeof(Rigidbody), typeof(SphereCollider), typeof(Health), typeof(CanBeAttackedByEnemy), typeof(CharacterSteering), typeof(ReinforcementSoldier) })
			{
				prefab.AddComponent(type);
			}
			// Resource names are numbered from 1, so the two prefabs are Reinforcement_Soldier_1
			// and Reinforcement_Soldier_2.
			Engine.SetResource("Characters/Reinforcement_Soldier_" + (i + 1), prefab);
			Child(grid, "Marker").AddComponent<ReinforcementSoldierMarker>().transform.position = new Vector3(i * 3.0f, 0.0f, 5.0f);
			GameObject direction = Child(grid, "Direction" + i);
			for (int j = 0; j < 2; ++j)
			{
				Child(direction, "Spawner").AddComponent<EnemySpawner>().transform.position = new Vector3(30.0f * i + j, 0.0f, 30.0f * (1 - i));
			}
		}
		Make<EnemySpawnPool>().AddEnemyType(Zombie(), 12);
		// The popup and help widgets are built inactive with the named children they look up, and
		// the wave messages are read from the help label.
		GameObject popup = new GameObject("Popup");
		popup.SetActive(false);
		foreach (string display in new[] { "CODE_PrimaryMessage", "CODE_SecondaryMessage", "CODE_TertiaryMessage" })
		{
			GameObject root = Child(popup, display);
			root.AddComponent<PlayMakerFSM>().AddState("Waiting");
			GameObject states = Child(root, "States");
			states.AddComponent<SimpleStateMachine>();
			Child(states, "NEUTRAL").AddComponent<UILabel>();
		}
		popup.AddComponent<HudWidget_PopupMessage>();
		popup.SetActive(true);
		GameObject help = new GameObject("Help");
		help.SetActive(false);
		UILabel helpText = Child(help, "CODE_MessageText").AddComponent<UILabel>();
		help.AddComponent<HudWidget_HelpMessage>();
		help.SetActive(true);
		ReinforcementMode mode = Make<ReinforcementMode>();
		Engine.Step(3);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		bool[] attacked = new bool[2];
		List<string> waveTypes = new List<string>();
		// Runs up to 1200 rounds of 10 frames each, stopping when extraction is called.
		for (int frame = 0; frame < 1200 && !extraction.IsExtractionCalled(); ++frame)
		{
			Engine.Step(10);
			// Each wave message is recorded once and the label is cleared, so the same message is
			// not counted again on later rounds.
			if (helpText.text.StartsWith("TEXT_ReinforcementWave"))
			{
				waveTypes.Add(helpText.text);
				helpText.text = "";
			}
			// Every zombie alive is killed at once, which lets the next wave come, and the side it
			// came from is noted.
			foreach (ZombieEnemy zombie in Object.FindObjectsOfType(typeof(ZombieEnemy)))
			{
				attacked[zombie.transform.position.x > 20.0f ? 1 : 0] = true;
				zombie.GetComponent<Health>().Suicide();
			}
		}

		Assert.True(extraction.IsExtractionCalled());
		Assert.Equal(6, mode.GetWaveNum());
		// The waves use exactly 3 message types, and no two waves in a row share one.
		Assert.Equal(3, new HashSet<string>(waveTypes).Count);
		for (int i = 1; i < waveTypes.Count; ++i)
		{
			Assert.NotEqual(waveTypes[i - 1], waveTypes[i]);
		}
		Assert.Equal(new bool[] { true, true }, attacked);
		Assert.Equal(2, mode.GetNumSoldiersAlive());
		((OspreyPickup)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		Engine.Step(200);
		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		ExterminationResults results = (ExterminationResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(6, results.GetProgress());
		Assert.Equal(6, results.GetTarget());
		Assert.Equal(eModeResult.GOLD, results.GetResult(false));
	}

	[Fact]
	public void TutorialTeachesShootingWhenAnEnemyNearsThenOpensTheExtractionOnceThePodsDie()
	{
		Mission(2);
		Cameras();
		Make<EnemyUpdateController>().gameObject.AddComponent<ZombieEnemyController>();
		LocalSoldierController.Instance().gameObject.AddComponent<Hints>();
		GameObject hud = new GameObject("HUD");
		// The HUD is built inactive with its named panels and dialogs, and HUDPanelController is
		// added before activation.
		hud.SetActive(false);
		Child(hud, "GamePanel");
		foreach (string panel in new[] { "PausePanel", "MapPanel", "TutorialPanel" })
		{
			Child(hud, panel).AddComponent<UIPanel>();
		}
		Child(hud, "RevivePanel").AddComponent<RevivePanel>();
		Child(hud, "QuitDialog").AddComponent<ConfirmQuitDialog>();
		Child(hud, "SpendGoldDialog").AddComponent<ConfirmSpendGoldDialog>();
		TutorialWidget lessons = Child(hud, "Tutorials").AddComponent<TutorialWidget>();
		lessons.m_targetingPrefab = Engine.NewPrefab("TargetingLesson");
		lessons.m_movingTargetingPrefab = Engine.NewPrefab("MovingTargetingLesson");
		hud.AddComponent<HUDPanelController>();
		hud.SetActive(true);
		TutorialMode mode = Make<TutorialMode>();
		Engine.Step(3);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Engine.Step(60);
		Assert.False(lessons.IsShowingTutorial());

		// A zombie is placed 8 units from the soldier after 60 quiet frames. Within 10 frames the
		// shooting lesson shows and time is paused at scale 0.
		GameObject zombie = Object.Instantiate(Zombie(), new Vector3(0.0f, 0.0f, 8.0f), Quaternion.identity) as GameObject;
		Engine.Step(10);
		Assert.True(lessons.IsShowingTutorial());
		Assert.Equal(0.0f, Time.timeScale);
		zombie.GetComponent<Health>().Suicide();
		lessons.CloseTutorial();
		Engine.Step(900);
		ExtractionArea area = mode.GetComponent<GameModeExtractionLogic>().GetExtractionArea();
		ZomPod[] pods = ZomPodController.Instance().m_zomPods.ToArray();
		// Killing the first pod shows a lesson again. Once it is closed, time returns to scale 1,
		// but the extraction area stays disabled.
		pods[0].SendMessage("OnKilled", true);
		Engine.Step(300);
		Assert.True(lessons.IsShowingTutorial());
		lessons.CloseTutorial();
		Engine.Step(40);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(area.enabled);

		// Only after the second pod dies is the extraction area enabled, within 120 frames.
		pods[1].SendMessage("OnKilled", true);
		Engine.Step(120);
		Assert.True(area.enabled);
	}

	[Fact]
	public void EquipmentPayoutAddsTheInventoryUnlockThenOwnsTheUnlockedItem()
	{
		SigslotSignals.RegisterAll();
		EquipmentDatabase database = Make<EquipmentDatabase>();
		Equipment tower = Child(database.gameObject, "Tower").AddComponent<Equipment>();
		tower.m_researchPointCost = 5;
		// The tower starts with 1 instance. The unlock of 3 makes the expected maximum 1 + 3 = 4.
		tower.m_startInstances = 1;
		tower.m_niceName = "Sentry";
		CurrentMissionSetup setup = Make<CurrentMissionSetup>();
		setup.m_rewards = new MissionRewards();
		// The reward unlocks 3 more Tower items, named by the equipment's object name, with no
		// credits or research points.
		setup.m_rewards.SetRewards(0, 0, new List<MissionRewards.InventoryUnlock> { new MissionRewards.InventoryUnlock("Tower", 3) });
		Make<CurrentMissionResults>().m_modeResults = new RescueResults(1, 1);
		GameObject widget = new GameObject("UnlockedEquipment");
		widget.SetActive(false);
		GameObject states = Child(widget, "UNLOCK_STATES");
		states.AddComponent<SimpleStateMachine>();
		GameObject item = Child(states, "ITEM");
		Child(item, "CODE_UnlockedItem").AddComponent<UILabel>();
		Child(item, "CODE_IconNode").AddComponent<EquipmentIconWidget>();
		// INVENTRY is the name the widget looks up, and TOWER under UnlockState holds the count
		// label.
		GameObject unlockStates = Child(Child(states, "INVENTRY"), "UnlockState");
		unlockStates.AddComponent<SimpleStateMachine>();
		UILabel count = Child(Child(unlockStates, "TOWER"), "CODE_InventoryLabel").AddComponent<UILabel>();
		widget.AddComponent<ResultsWidget_UnlockedEquipment>();
		// One frame passes with the widget inactive. The payout shows only after activation.
		Engine.Step();

		widget.SetActive(true);
		Engine.Step(2);
		// With no equipment unlock, the widget shows the inventory count as +3 Sentry and raises
		// the maximum, but the tower is not owned.
		Assert.Equal("+3 Sentry", count.text);
		Assert.True(count.gameObject.activeInHierarchy);
		Assert.Equal(4, tower.GetMaxAllowedInstances());
		Assert.False(database.IsOwned(tower));

		// Setting m_equipmentUnlock and refreshing the widget switches it to the item state. The
		// label shows the name, the count label is hidden and the tower becomes owned.
		setup.m_rewards.m_equipmentUnlock = "Tower";
		widget.SetActive(false);
		widget.SetActive(true);
		Engine.Step(2);
		Assert.Equal("Sentry", item.transform.Find("CODE_UnlockedItem").GetComponent<UILabel>().text);
		Assert.False(count.gameObject.activeInHierarchy);
		Assert.True(database.IsOwned(tower));
	}

	[Fact]
	public void BootSpawnsTheSquadAtTheSpawnPointThenAddsTheModeAndIsReady()
	{
		SoldierData soldier = FrontEndWithSquad()[0];
		FrontEndStateController.Instance().StartMission();
		Engine.Step();
		SoldierCreator creator = Engine.NewPrefab("SoldierCreator").AddComponent<SoldierCreator>();
		GameObject model = Engine.NewPrefab("Model");
		Child(model, "GunBone");
		// All eight character prefab arrays share one model with a GunBone child.
		creator.m_character1Prefabs = creator.m_character2Prefabs = creator.m_character3Prefabs = creator.m_character4Prefabs = new[] { model };
		creator.m_character5Prefabs = creator.m_character6Prefabs = creator.m_character7Prefabs = creator.m_character8Prefabs = new[] { model };
		// Each prefab the boot loads is registered as a resource under the path it is loaded from.
		Engine.SetResource("Gameplay/SoldierCreator", creator.gameObject);
		Engine.SetResource("Extraction15/Management/LocalPlayerController", Engine.NewPrefab("Squad").AddComponent<LocalSoldierController>().gameObject);
		GameObject player = Engine.NewPrefab("LocalPlayer");
		foreach (System.Type type in new[] { typeof(Rigidbody), typeof(SphereCollider), typeof(Player), typeof(PlayerState), typeof(LocalPlayer), typeof(PlayerGunManager), typeof(LocalPlayerMovement),
			typeof(WaypointMarker), typeof(SimpleAI.Navigation.SimplePathRequester), typeof(Health), typeof(CanBeAttackedByEnemy), typeof(CanBeDamagedByExplosion), typeof(LocalPlayerMelee) })
		{
			player.AddComponent(type);
		}
		Engine.SetResource("Gameplay/LocalPlayer", player);
		foreach (string gun in new[] { "MP5", "G18" })
		{
			GameObject prefab = Engine.NewPrefab(gun);
			prefab.AddComponent<AutomaticGunSpec>();
			prefab.AddComponent<GunAmmo>();
			prefab.AddComponent<SoldierGunState>();
			Engine.SetResource("Weapons/" + gun, prefab);
		}
		Engine.SetResource("Weapons/GrenadeLauncher", Engine.NewPrefab("GrenadeLauncher").AddComponent<LocalGrenadeLauncher>().gameObject);
		Engine.SetResource("Gameplay/InGameCamera", Engine.NewPrefab("InGameCamera").AddComponent<InGameCamera>().gameObject);
		Engine.SetResource("Gameplay/PlayerCamera", Engine.NewPrefab("PlayerCamera").AddComponent<PlayerCamera>().gameObject);
		Engine.SetResource("Gameplay/AudioManager", Engine.NewPrefab("AudioManager").AddComponent<AudioManager>().gameObject);
		Engine.SetResource("SpecialWeapons/Drone", Engine.NewPrefab("Drone").AddComponent<Drone>().gameObject);
		// The boot is not ready before the locale scene exists.
		Assert.False(LevelBootup15.Instance().IsReady());
		LocaleScene();

		// Three frames after the locale scene is added, the boot is ready. The leader is squad[0],
		// standing on the spawn block's spawn point. ExterminateMode is on the boot object, a
		// drone exists, and the main camera is InGameCamera's.
		Engine.Step(3);
		Assert.True(LevelBootup15.Instance().IsReady());
		LocalPlayer leader = LocalSoldierController.Instance().GetManagedSoldier(0).soldier;
		Assert.Same(soldier, leader.GetSoldierData());
		Assert.Equal(WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<PlayerSpawnPoint>().transform.position, leader.transform.position);
		Assert.NotNull(LevelBootup15.Instance().GetComponent<ExterminateMode>());
		Assert.NotNull(Drone.Instance());
		Assert.Same(InGameCamera.Instance().camera, Camera.main);
	}
}
