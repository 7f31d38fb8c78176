using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 9: ground missions, from the front end's start through the level, the modes and the results.
/// </summary>
public class MissionTests : GameTest
{
	/// <summary>A room block prefab: a 3x3 cell spec with exits at the middle of its north and/or south edge.</summary>
	static WorldGridBlock Block(string name, bool north, bool south, bool hideout)
	{
		GameObject go = Engine.NewPrefab(name);
		WorldGridBlock block = go.AddComponent<WorldGridBlock>();
		block.m_spec = Child(go, "Spec").AddComponent<WorldGridBlockSpec>();
		for (int x = 0; x < 3; ++x)
		{
			for (int z = 0; z < 3; ++z)
			{
				block.m_spec.m_gridSpaceBlocks.Add(new Coords(x, z));
			}
		}
		if (north)
		{
			block.m_spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(1, 2) });
		}
		if (south)
		{
			block.m_spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(1, 0) });
		}
		if (hideout)
		{
			block.m_spec.m_canBeUsedAsCivilianHideout = true;
			block.m_spec.m_civilianSpawnPoints.Add(new Coords(0, 0));
		}
		Child(go, "SpawnPoint").AddComponent<PlayerSpawnPoint>();
		return block;
	}

	static GameObject Scientist(GameObject scientist)
	{
		scientist.AddComponent<CanBeAttackedByEnemy>();
		scientist.AddComponent<CanOpenDoors>();
		scientist.AddComponent<SphereCollider>();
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
		LevelSpec spec = Make<CurrentMissionSetup>().gameObject.AddComponent<LevelSpec>();
		spec.m_numRooms = 3;
		spec.m_numCivilians = 2;
		spec.m_numPodsToSpawn = 2;
		spec.m_podSpread = 1.0f;
		Make<PlayerData15>();
		LocaleScene();

		Engine.Step(3);

		WorldGrid grid = WorldGrid.Instance();
		Assert.True(grid.IsReady());
		Assert.Equal(4, grid.m_blocks.Count);
		Assert.Equal(3, grid.m_blockJoins.Count);
		Assert.Single(grid.m_playerSpawnBlocks);
		Assert.Equal(2, grid.m_civilianHideouts.Count);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Civilian)).Length);
		Assert.Equal(2, ZomPodController.Instance().GetTotalNumZomPods());
		Assert.Equal(grid.m_playerSpawnBlocks[0], grid.m_blockJoins[0].m_blockA);
	}

	/// <summary>The booted game on the front end with a helicopter at a city, carrying a soldier on the mission and one resting.</summary>
	static SoldierData[] FrontEndWithSquad()
	{
		FlowController.Instance().BootGame();
		Engine.Step(2);
		FlowController.Instance().LoadFrontEnd();
		Engine.Step(2);
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(0, "Lagos", eLocale.INDUSTRIAL, Quaternion.identity, Vector3.zero);
		HelicopterData heli = Make<HelicopterData>();
		heli.Init("Alpha", 7, "Heli", 0, Quaternion.identity);
		heli.SendToMission(0, Quaternion.identity);
		SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier(1, false);
		soldier.AssignToHelicopter(7);
		SoldierData resting = SoldierRoster.Instance().CreateNewSoldier(1, false);
		resting.AssignToHelicopter(7);
		resting.SetAssignedToMission(false);
		Make<GlobeSunDirection>();
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);
		return new SoldierData[] { soldier, resting };
	}

	[Fact]
	public void FrontEndStartsAMissionAndTheBootWaitsForTheLevel()
	{
		SoldierData soldier = FrontEndWithSquad()[0];

		FrontEndStateController.Instance().StartMission();
		Engine.Step();

		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		Assert.Equal(FlowController.eState.MISSION, FlowController.Instance().GetState());
		Assert.Equal(1, setup.GetNumSoldiers());
		Assert.Same(soldier, setup.GetSoldier(0));
		Assert.Equal(eMode.EXTERMINATE, setup.GetLevelSpec().m_ModeType);
		Assert.Equal(LocaleHelper.GetLocaleSceneName(eLocale.INDUSTRIAL, eMode.EXTERMINATE, setup.GetTimeOfDay()), setup.GetLevelSpec().m_localeName);
		Assert.NotNull(LevelBootup15.Instance());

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
		results.AddSoldierResult(squad[0], -0.1f, 50, 0, 0, 0, 0.0f);
		results.AddSoldierResult(squad[1], 0.5f, 50, 1, 0, 0, 0.2f);
		results.MissionFinished(new ExterminationResults(0.8f, 0.0f), true);
		Assert.True(results.IsSuccess());
		Assert.Equal(eModeResult.FAILED, new ExterminationResults(0.8f, 0.1f).GetResult(false));
		PlayMakerFSM fsm = Make<PlayMakerFSM>();
		fsm.AddState("Results");
		fsm.AddState("Continue", new ResultsAction_ContinueToFrontend());
		fsm.AddTransition("Results", "ON_CONTINUE", "Continue");

		fsm.SendEvent("ON_CONTINUE");
		Assert.Equal(0.7f, squad[1].GetHealth(), 3);
		Engine.Step();

		Assert.True(squad[0].IsDead());
		Assert.DoesNotContain(squad[0], SoldierRoster.Instance().m_soldiers);
		Assert.Equal(0, CurrentMissionSetup.Instance().GetNumSoldiers());
		Assert.Null(results.m_modeResults);
		Assert.Equal(FlowController.eState.FRONTEND, FlowController.Instance().GetState());
	}

	/// <summary>A mission under way: one soldier with his guns, pods, the spawn block with its extraction area, the helicopters' prefabs, and the mode.</summary>
	static void Mission(int numPods)
	{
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
		GameObject block = Child(Make<WorldGrid>().gameObject, "SpawnBlock");
		block.SetActive(false);
		WorldGridBlock spawnBlock = block.AddComponent<WorldGridBlock>();
		spawnBlock.m_spec = block.AddComponent<WorldGridBlockSpec>();
		Child(block, "SpawnPoint").AddComponent<PlayerSpawnPoint>();
		GameObject area = Child(block, "ExtractionArea");
		area.AddComponent<SphereCollider>().isTrigger = true;
		area.GetComponent<SphereCollider>().radius = 6.0f;
		area.AddComponent<ExtractionArea>();
		block.SetActive(true);
		WorldGrid.Instance().m_playerSpawnBlocks.Add(spawnBlock);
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
		for (int i = 0; i < numPods; ++i)
		{
			GameObject pod = new GameObject("ZomPod");
			Child(pod, "Model").AddComponent<Animator>();
			pod.AddComponent<ZomPod>();
		}
		Make<ZomPodController>();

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
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		foreach (ZomPod pod in ZomPodController.Instance().m_zomPods.ToArray())
		{
			pod.SendMessage("OnKilled", true);
		}
		Engine.Step();
		Assert.True(mode.GetComponent<GameModeExtractionLogic>().IsObjectiveComplete());
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));

		LocalSoldierController.Instance().GetSoldierHealth(0).Suicide();
		Engine.Step(80);
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		Engine.Step(20);
		Assert.True(FEFlowController.Instance().IsAtState("Results"));
		ExterminationResults results = (ExterminationResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(2, results.GetProgress());
		Assert.Equal(eModeResult.GOLD, results.GetResult(false));

		Engine.Reset();
		Mission(2);
		mode = Make<ExterminateMode>();
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		LocalPlayer.Instance().transform.position = new Vector3(40.0f, 0.0f, 40.0f);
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
		SigslotSignals.RegisterAll();
		PlayerData15 player = Make<PlayerData15>();
		player.Reset();
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		CurrentMissionSetup setup = Make<CurrentMissionSetup>();
		setup.m_rewards = new MissionRewards();
		setup.m_rewards.SetRewards(1000, 4, new List<MissionRewards.InventoryUnlock>());
		CurrentMissionResults results = Make<CurrentMissionResults>();
		results.m_modeResults = new RescueResults(3, 4);
		results.m_teamExtracted = false;
		GameObject widget = new GameObject("PlayerResources");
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
		Engine.Step(15);
		Assert.Equal("Ticking", fsm.ActiveStateName);
		Assert.Equal(credits, player.GetNumCredits());
		Engine.Step(30);

		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Equal(credits + 750, player.GetNumCredits());
		Assert.Equal(research + 3, player.GetNumResearchPoints());
	}

	[Fact]
	public void ExtractionButtonCallsTheHelicopterAndRescueCountsTheScientistsAboard()
	{
		Mission(0);
		CurrentMissionSetup.Instance().GetLevelSpec().m_numCivilians = 2;
		GameObject found = Scientist(new GameObject("Found"));
		Scientist(new GameObject("Lost")).transform.position = new Vector3(60.0f, 0.0f, 60.0f);
		Make<CivilianController>();
		SearchAndRescueMode mode = Make<SearchAndRescueMode>();
		GameObject widget = new GameObject("ExtractionWidget");
		UIButtonMessage button = Child(widget, "ExtractionButton").AddComponent<UIButtonMessage>();
		button.target = widget;
		button.functionName = "OnExtractionClicked";
		widget.AddComponent<ExtractionWidget>();
		Engine.Step(2);
		((OspreyDropOff)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Engine.Step(2);
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		Assert.True(extraction.IsPlayerInArea());
		Assert.False(button.gameObject.activeSelf);
		Engine.Step(600);

		UICamera.HostClick(button.gameObject);
		Assert.True(extraction.IsExtractionCalled());
		((OspreyPickup)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		Engine.Step(2);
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
		results.AddSoldierResult(squad[0], 0.8f, 120, 0, 0, 0, 0.0f);
		results.AddSoldierResult(squad[1], 0.5f, 70, 0, 0, 0, 0.0f);
		squad[1].Killed();
		results.MissionFinished(new RescueResults(1, 1), true);
		int xp = squad[0].GetAvailableXP();
		GameObject screen = new GameObject("SoldierResults");
		ResultsWidget_SoldierResultItem alive = SoldierRow(screen, "Soldier1");
		ResultsWidget_SoldierResultItem dead = SoldierRow(screen, "Soldier2");
		ResultsWidget_SoldierResultItem unused = SoldierRow(screen, "Soldier3");
		screen.AddComponent<ResultsWidget_SoldierResults>();
		Assert.True(dead.transform.Find("DeadSoldier").gameObject.activeSelf);
		Assert.True(unused.transform.Find("Off").gameObject.activeSelf);
		PlayMakerFSM fsm = ResultsScreenFsm();

		alive.SendMessage("StartResults", fsm);
		Engine.Step(15);
		Assert.Equal(xp, squad[0].GetAvailableXP());
		Engine.Step(30);

		Assert.Equal("Done", fsm.ActiveStateName);
		Assert.Equal(xp + 120, squad[0].GetAvailableXP());
	}
}
