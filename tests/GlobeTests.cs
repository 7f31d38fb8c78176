/*
 * Drives the globe's strategy layer from start to finish. Boot creates a ring of cities and links,
 * lets the caller add extra places at ID 10 through a callback, and then loads the front end. Each
 * test then steps frames with Engine.Step and asserts on the Instance() controllers. Screens,
 * dialogs and list items that the game finds by name are built from named children with Child and
 * Make. StepUntil runs frames until a condition holds or a frame budget is spent, then asserts
 * that condition. GameTest gives every test a fresh engine and data folder, and the assembly runs
 * the tests one at a time.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The globe's strategy layer, driven by the front-end clock and the UI's handlers.
/// </summary>
public class GlobeTests : GameTest
{
	/// <summary>Boots the game with n cities in a ring linked in order; extra places are added before the campaign starts.</summary>
	private static GlobeLocationLinkData[] Boot(int n, Action<GlobeLocationLinkData[]> beforeStart = null)
	{
		// Booting and three frames come before any location is created, and the locations exist
		// before LoadFrontEnd, so the campaign sees the whole ring.
		FlowController.Instance().BootGame();
		Engine.Step(3);
		GlobeDataController globe = GlobeDataController.Instance();
		GlobeLocationLinkData[] links = new GlobeLocationLinkData[n];
		for (int i = 0; i < n; ++i)
		{
			// The point (0, 0, 2160) is rotated about the vertical axis by i * 360 / n degrees, so
			// every city lies on a level circle of radius 2160. For n = 4, i = 1 the angle is 90
			// degrees, which gives (2160, 0, 0).
			Vector3 pos = Quaternion.Euler(0f, i * 360f / n, 0f) * new Vector3(0f, 0f, 2160f);
			// Each city's ID equals its loop index, so IDs 0 to n - 1 are used and ID 10 stays
			// free for the extra site when n is 10.
			globe.FindOrCreateGlobeLocationData(i, "City" + i, eLocale.CITY, Globe.Instance().GetLongLatFromLocal(pos), pos);
		}
		for (int i = 0; i < n; ++i)
		{
			// Link i joins city i to city (i + 1) % n, which closes the ring. For n = 10, link 9
			// joins City9 to City0, and every city ends up with exactly two links.
			links[i] = globe.FindOrCreateGlobeLocationLinkData(i, "Link" + i, i, (i + 1) % n);
		}
		if (beforeStart != null)
		{
			// The callback receives the links in ID order, after every city and link exists and
			// before the front end starts. BootWithTower uses this to put each link under its
			// tower.
			beforeStart(links);
		}
		FlowController.Instance().LoadFrontEnd();
		Engine.Step();
		TimeData.Instance().SkipToTimeAcceleration(30f);
		return links;
	}

	private static List<GlobeLocationData> Cities()
	{
		// Only CITY locations are kept, so a tower, side-mission or meteor site at ID 10 never
		// counts among the ten cities.
		return GlobeDataController.Instance().GetLocations().FindAll(l => l.GetLocationType() == GlobeLocationData.eLocationType.CITY);
	}

	[Fact]
	public void InfectionSpreadsAlongALinkAndInfectsTheNextCity()
	{
		GlobeLocationLinkData[] links = Boot(10);
		// After 100 frames at least one city must be infected, while no link is full yet.
		Engine.Step(100);
		List<GlobeLocationData> first = Cities().FindAll(l => l.IsInfected());
		Assert.NotEmpty(first);
		Assert.DoesNotContain(links, l => l.IsFullyInfected());

		// The newly infected city is any city outside the first set. The test allows up to 150
		// more frames for one to appear.
		StepUntil(() => Cities().Exists(l => l.IsInfected() && !first.Contains(l)), 150);
		GlobeLocationData next = Cities().Find(l => l.IsInfected() && !first.Contains(l));
		// The full link must join the new city to a city from the first set. Either end may be the
		// new one, because link direction only follows ID order.
		Assert.Contains(links, l => l.IsFullyInfected() && (l.GetLocationA() == next && first.Contains(l.GetLocationB()) || l.GetLocationB() == next && first.Contains(l.GetLocationA())));
	}

	[Fact]
	public void PeopleFleeInfectedCitiesAndTheRestDie()
	{
		Boot(10);
		// The global start population is read before any frame runs, so the comparison below
		// measures only what those 150 frames changed.
		float start = GlobeDataController.Instance().GetGlobalStartPopulation();
		Engine.Step(150);

		// Three things are expected: the world total has fallen by more than 0.01, some city has
		// grown by more than 0.02 from people arriving, and some infected city has shrunk by more
		// than 0.02.
		Assert.True(GlobeDataController.Instance().GetGlobalPopulation() < start - 0.01f);
		Assert.Contains(Cities(), l => l.GetCurrentPopulation() > l.GetStartPopulation() + 0.02f);
		Assert.Contains(Cities(), l => l.IsInfected() && l.GetCurrentPopulation() < l.GetStartPopulation() - 0.02f);
	}

	[Fact]
	public void AFullNodePoolLeavesTheLinkWithoutANewNode()
	{
		GlobeLocationLinkData[] links = Boot(10);
		// Failed creations inside this loop are ignored. If earlier infection already took nodes
		// from the pool, the loop still leaves it full after GetMaxNumNodes attempts.
		for (int i = 0; i < InfectionNodeDataPool.Instance().GetMaxNumNodes(); ++i)
		{
			links[0].CreateInfectionNode(0, 1, 1f, 0.01f, false);
		}

		Assert.False(links[0].CreateInfectionNode(0, 1, 1f, 0.01f, false));
	}

	/// <summary>Location 10, at the pole, of the given type.</summary>
	private static GlobeLocationData Site(GlobeLocationData.eLocationType type)
	{
		// The pole point (0, 2160, 0) is the same distance from every ring city: 2160 times the
		// square root of 2, about 3054.7.
		Vector3 pos = new Vector3(0f, 2160f, 0f);
		GlobeLocationData site = GlobeDataController.Instance().FindOrCreateGlobeLocationData(10, type.ToString(), eLocale.CITY, Globe.Instance().GetLongLatFromLocal(pos), pos);
		// The type is set after creation because FindOrCreateGlobeLocationData is passed
		// eLocale.CITY.
		site.SetLocationType(type);
		return site;
	}

	/// <summary>Ten cities and a tower site covering every link, with a tower built there from a prefab holding the given parts.</summary>
	private static GlobeTowerData BootWithTower(params Type[] parts)
	{
		Boot(10, links =>
		{
			// The tower site is created inside the callback, so it and its target links exist
			// before the campaign starts.
			Site(GlobeLocationData.eLocationType.TOWER);
			GlobeTowerLocationData site = TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(10);
			foreach (GlobeLocationLinkData link in links)
			{
				// Every link is added to the site, so infection on any part of the ring falls
				// under the tower.
				site.AddTowerTargetLink(link);
			}
		});
		// The prefab always gets GlobeTowerData, plus one component for each type passed in. Tests
		// read those parts back through GetComponent on the returned instance.
		GameObject prefab = Engine.NewPrefab("TowerData");
		prefab.AddComponent<GlobeTowerData>();
		foreach (Type part in parts)
		{
			prefab.AddComponent(part);
		}
		Equipment equipment = Make<Equipment>("Tower");
		// TowerEquipment points the equipment at the prefab. InstantBuildTower builds from that
		// equipment at site 10 with no build time.
		equipment.gameObject.AddComponent<TowerEquipment>().m_towerDataPrefab = prefab;
		return TowerLocationDataController.Instance().InstantBuildTower(10, equipment);
	}

	[Fact]
	public void InfectionFillingAProtectedLinkDamagesTheTower()
	{
		// The health part is read from the built tower rather than the prefab.
		GlobeTowerHealthData health = BootWithTower(typeof(GlobeTowerHealthData)).GetComponent<GlobeTowerHealthData>();
		Engine.Step(100);
		// Undamaged at 100 frames but damaged by 200: the infection must first fill a protected
		// link.
		Assert.False(health.IsDamaged());

		Engine.Step(100);
		Assert.True(health.IsDamaged());
	}

	[Fact]
	public void GunTurretShootsInfectionNodesUntilItsAmmoRunsOut()
	{
		GlobeTowerData tower = BootWithTower(typeof(GlobeGunTurretTowerData));
		GlobeGunTurretTowerData turret = tower.GetComponent<GlobeGunTurretTowerData>();
		// A 180-degree range and 100 damage widen the turret's reach. Each node it attacks is then
		// expected to have health below zero in the same frame.
		turret.m_angleRange = 180f;
		turret.m_damage = 100f;
		int shot = 0;
		// The loop ends early once the tower compares equal to null. The assert below expects this
		// to happen before 300 frames pass.
		for (int i = 0; i < 300 && tower != null; ++i)
		{
			Engine.Step();
			if (tower != null && turret.GetAttackNode() != null)
			{
				Assert.True(turret.GetAttackNode().GetHealth() < 0f);
				// Shots are counted per frame with an attack node, so one node held over several
				// frames counts more than once.
				++shot;
			}
		}
		Assert.True(tower == null);
		Assert.InRange(shot, 1, 10);
		// Once the tower is gone, the controller must no longer count it as active and site 10
		// must have no tower.
		Assert.Equal(0, TowerLocationDataController.Instance().GetNumActiveTowers());
		Assert.False(TowerLocationDataController.Instance().GetTowerLocation(10).HasTowerInstalled());
	}

	[Fact]
	public void ProtectionMissionReachesPaydayWhileCleanAndPaysOnce()
	{
		Boot(10);
		GlobeProtectionMissionDataController missions = GlobeProtectionMissionDataController.Instance();
		// The doomsday time is converted to hours and one is added. A mission longer than the time
		// left is refused.
		Assert.False(missions.CreateMission(MathUtils.SecondsToHours(TimeData.Instance().GetTimeToDoomsday()) + 1f, 100, 5));
		// A 0.015-hour mission is accepted and its location becomes active mission 0.
		Assert.True(missions.CreateMission(0.015f, 100, 5));
		GlobeLocationData site = missions.GetActiveMission(0);
		Assert.True(site.IsProtectionMission());
		Assert.True(missions.CreateMission(1f, 100, 5));
		// The second mission must be placed at a different location from the first.
		Assert.NotSame(site, missions.GetActiveMission(1));
		Engine.Step(30);
		// Payday is not ready at 30 frames but is ready at 60, while the site stays free of
		// infection.
		Assert.False(site.IsPaydayReady());

		Engine.Step(30);
		Assert.True(site.IsPaydayReady());

		// The dialog is found by name under the screen manager. It has two labels with number
		// tickers, for the credits and research rewards.
		GameObject dialog = Child(FEScreenManager.Instance().gameObject, "ProtectMissionSuccessDialog");
		dialog.AddComponent<ProtectMissionSuccessDialog>();
		foreach (string label in new[] { "CODE_CreditsLabel", "CODE_ResearchLabel" })
		{
			Child(dialog, label).AddComponent<UILabel>().gameObject.AddComponent<UILabelNumberTicker>();
		}
		PlayerData15 player = PlayerData15.Instance();
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		// InitScreen binds the dialog to the site before the push. The 60 frames let the dialog
		// pay out.
		ProtectMissionSuccessDialog.InitScreen(site, null);
		FEScreenManager.Instance().PushScreen("ProtectMissionSuccessDialog");
		Engine.Step(60);

		// The payout matches the values passed to CreateMission: 100 credits and 5 research
		// points.
		Assert.Equal(credits + 100, player.GetNumCredits());
		Assert.Equal(research + 5, player.GetNumResearchPoints());
		Assert.False(site.IsProtectionMission());
		// Only the second mission stays active after the first one pays.
		Assert.Equal(1, missions.GetNumActiveMissions());
	}

	[Fact]
	public void HelicopterSentFromTheGlobeFliesActsThereAndReturnsToRefuel()
	{
		Boot(10);
		// 170 frames are run so that some city is infected and has not become a zompod.
		Engine.Step(170);
		GlobeLocationData target = Cities().Find(l => l.IsInfected() && !l.IsZompod());
		// The outpost is three cities around the ring from the target. For example, target 8 gives
		// outpost (8 + 3) % 10 = 1.
		GlobeLocationData outpost = Cities()[(target.GetID() + 3) % 10];
		GameObject prefab = Engine.NewPrefab("Littlebird");
		HelicopterData authored = prefab.AddComponent<HelicopterData>();
		authored.m_capacity = 0;
		// A speed of 20000 and a flat curve that maps every infection level to 2 set the
		// helicopter's flight and attack. The test expects each flight to end within 20 frames.
		authored.m_speed = 20000f;
		authored.m_evacuationSpeed = 1f;
		authored.m_maxFirepower = 1f;
		authored.m_infectionToFirepowerScale = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 2f));
		// The helicopter is based at the outpost city and starts at its coordinates.
		HelicopterData heli = HelicopterDataController.Instance().CreateHelicopter("Alpha", outpost.GetID(), outpost.GetCoords(), prefab, Make<Equipment>("Littlebird"));
		AvailableGlobeActions actions = Make<AvailableGlobeActions>();
		FrontEndStateController.Instance().SetSelectedLocation(target.GetID());
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);

		// SendTo acts on the location and helicopter set on FrontEndStateController just above.
		actions.DoAction(AvailableGlobeActions.Action.SendTo);
		Assert.True(heli.IsOnRouteToMission());
		Assert.True(target.IsHelicopterOnRoute());
		StepUntil(() => heli.IsAtLocation(), 20);
		// The flight must have used more than 0.1 of the maximum fuel.
		Assert.True(heli.GetFuel() < heli.m_maxFuel - 0.1f);
		// Capacity is raised to 1 only while SendTo toward the outpost is issued. The target is
		// still expected to report a helicopter on route, and capacity goes back to 0 before the
		// next frame.
		heli.m_capacity = 1;
		FrontEndStateController.Instance().SetSelectedLocation(outpost.GetID());
		actions.DoAction(AvailableGlobeActions.Action.SendTo);
		Assert.True(target.IsHelicopterOnRoute());
		heli.m_capacity = 0;
		Engine.Step();
		// On the next frame the helicopter is expected to evacuate and attack at the same time.
		Assert.True(heli.IsEvacuating());
		Assert.True(heli.IsAttacking());
		float infection = target.GetInfectionLevel();
		StepUntil(() => target.GetHealth() < 0f, 40);
		// Eight frames after the target's health drops below zero, the helicopter must be cleaning
		// up and infection must have fallen by more than 0.2.
		Engine.Step(8);
		Assert.True(heli.IsCleaningUp());
		Assert.True(target.GetInfectionLevel() < infection - 0.2f);

		actions.DoAction(AvailableGlobeActions.Action.ReturnToHQ);
		StepUntil(() => heli.IsAtBase(), 20);
		Engine.Step(5);
		// Five frames at base must refuel the helicopter exactly to m_maxFuel.
		Assert.Equal(heli.m_maxFuel, heli.GetFuel());
	}

	/// <summary>Prices the start's outpost tower and stocks a squadless helicopter, then buys both through the tower and helicopter purchase lists at the pole site.</summary>
	private static HelicopterData BuyOutpostAndHelicopter()
	{
		Boot(10, links =>
		{
			Site(GlobeLocationData.eLocationType.TOWER);
			TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(10);
		});
		// Per-instance extra costs are 50 and then 80. The test expects GetExtraCost to report 80
		// after one helicopter is owned.
		HelicopterDataController.Instance().m_extraCostPerInstance = new[] { 50, 80 };
		GameObject database = EquipmentDatabase.Instance().gameObject;
		Equipment outpost = EquipmentDatabase.Instance().FindEquipment("OutpostTower");
		// The outpost sells for 30 and the helicopter for 100, so selling both returns 130.
		outpost.m_sellingPrice = 30;
		GameObject heliData = Engine.NewPrefab("LittlebirdData");
		heliData.AddComponent<HelicopterData>().m_capacity = 0;
		Equipment heli = Child(database, "Littlebird").AddComponent<Equipment>();
		heli.m_type = Equipment.eType.HELICOPTER;
		heli.m_cost = 200;
		heli.m_sellingPrice = 100;
		heli.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = heliData;

		// The list item prefab holds the named children the item looks up: a name label, four
		// numbered stat nodes, a capacity label, three sliders and a grid.
		GameObject item = Engine.NewPrefab("HelicopterItem");
		Child(item, "NameLabel").AddComponent<UILabel>();
		GameObject stats = Child(item, "Stats");
		foreach (string node in new[] { "0_Speed", "1_Firepower", "2_Fuel", "3_Capacity" })
		{
			Child(stats, node);
		}
		Child(stats, "CapacityLabel").AddComponent<UILabel>();
		foreach (string slider in new[] { "FirepowerSlider", "FuelSlider", "SpeedSlider" })
		{
			Child(stats, slider).AddComponent<UISlider>();
		}
		Child(stats, "Grid").AddComponent<SRUIGrid>();
		stats.AddComponent<HelicopterStatsWidget>();
		GameObject buyState = Child(item, "CODE_PurchaseState");
		// The purchase state machine gets one child per state. The test later expects AVAILABLE
		// for the helicopter.
		foreach (string state in new[] { "LOCKED", "ALL_OWNED", "CANT_AFFORD", "AVAILABLE" })
		{
			Child(buyState, state);
		}
		buyState.AddComponent<SimpleStateMachine>();
		item.AddComponent<HelicopterSelectListItem>();
		GameObject screen = Child(FEScreenManager.Instance().gameObject, "HelicopterSelectScreen");
		screen.AddComponent<HelicopterPurchaseScreen>();
		GameObject list = Child(screen, "List");
		list.AddComponent<SRUIGrid>();
		list.AddComponent<HelicopterSelectList>().m_helicopterListItem = item;
		// The screen stays hidden until the flow reaches HelicopterPurchase.
		screen.SetActive(false);
		OutpostPurchaseListItem outpostItem = Make<OutpostPurchaseListItem>();
		// OnSetEquipment binds the list item to the OutpostTower equipment before the buy click.
		outpostItem.SendMessage("OnSetEquipment", outpost);
		Engine.Step();
		// 1000 credits are set after the frame, so every price below is paid from this known
		// balance.
		PlayerData15.Instance().SetCredits(1000);
		// ON_BUILD and then ON_BUY move the front-end flow into the buy state the purchase clicks
		// expect. Site 10 is then chosen as the place for the tower.
		FEFlowController.Instance().SendFlowEvent("ON_BUILD");
		FEFlowController.Instance().SendFlowEvent("ON_BUY");
		FrontEndStateController.Instance().SetPotentialTowerLocation(10);

		// Buying the outpost must move the flow straight to HelicopterPurchase. The helicopter is
		// bought there, and one frame completes the purchase.
		outpostItem.SendMessage("OnBuyClicked");
		Assert.True(FEFlowController.Instance().IsAtState("HelicopterPurchase"));
		HelicopterSelectListItem heliItem = screen.GetComponentInChildren<HelicopterSelectListItem>();
		Assert.True(heliItem.GetComponentInChildren<SimpleStateMachine>().IsState("AVAILABLE"));
		heliItem.SendMessage("OnBuyClicked");
		Engine.Step();
		return FrontEndStateController.Instance().GetSelectedHelicopter();
	}

	[Fact]
	public void BuyingAnOutpostAndHelicopterBuildsThemAndSpendsTheirPrice()
	{
		HelicopterData heli = BuyOutpostAndHelicopter();

		// Both purchases together leave 750 of the 1000 credits.
		Assert.Equal(750, PlayerData15.Instance().GetNumCredits());
		Assert.True(FEFlowController.Instance().IsAtState("MissionScreen"));
		Assert.Equal(1, TowerLocationDataController.Instance().GetInstancesOfTowerType("OutpostTower"));
		Assert.Equal(1, HelicopterDataController.Instance().GetInstancesOfHelicopterType("Littlebird"));
		// The new helicopter is based at the outpost's location, 10.
		Assert.Equal(10, heli.GetOutpostLocationID());
		Assert.True(heli.IsAtBase());
		Assert.Equal(80, HelicopterDataController.Instance().GetExtraCost());
	}

	[Fact]
	public void SellingAnOutpostRefundsItAndItsHelicopter()
	{
		BuyOutpostAndHelicopter();
		// The confirmation dialog and its MessageLabel are found by name. DialogManager and
		// BuildScreen handle the node selection below.
		GameObject dialog = Child(FEScreenManager.Instance().gameObject, "YesNoDialog");
		dialog.AddComponent<YesNoDialog>();
		Child(dialog, "MessageLabel").AddComponent<UILabel>();
		dialog.SetActive(false);
		Make<DialogManager>();
		BuildScreen build = Make<BuildScreen>("Build");
		Engine.Step();

		// Choosing the outpost node at 10 asks for confirmation, and the sale happens only on
		// OnYesClicked.
		build.SendMessage("OnOutpostNodeSelected", GlobeDataController.Instance().GetLocationData(10));
		Assert.True(FEScreenManager.Instance().IsAtScreen("YesNoDialog"));
		dialog.SendMessage("OnYesClicked");

		// 750 plus the selling prices 30 and 100 gives 880.
		Assert.Equal(880, PlayerData15.Instance().GetNumCredits());
		Assert.False(TowerLocationDataController.Instance().GetTowerLocation(10).HasTowerInstalled());
		Assert.Equal(0, HelicopterDataController.Instance().GetInstancesOfHelicopterType("Littlebird"));
		Assert.Null(FrontEndStateController.Instance().GetSelectedHelicopter());
	}

	[Fact]
	public void SideMissionAppearsOnceAHelicopterIsOwnedAndExpiresUnflown()
	{
		GlobeSideMissionData spec = null;
		Boot(10, links =>
		{
			Site(GlobeLocationData.eLocationType.SIDE_MISSION);
			// The stage-0 control is changed before the campaign starts: missions may begin at
			// hour 0, and each mission is worth 100 credits.
			SideMissionControl control = GameStateDataController.Instance().m_stages[0].GetComponentsInChildren<SideMissionControl>(true)[0];
			control.m_firstMissionHour = 0f;
			control.m_creditsPot.m_allocationOverStage = new NormalisedAnimationCurve(0f, 1f, 0f, 1000000f);
			control.m_creditsForMission = new NormalisedAnimationCurve(0f, 1f, 100f, 100f);
			GameObject specs = GlobeSideMissionDataController.Instance().gameObject;
			spec = Child(specs, "Rescue").AddComponent<GlobeSideMissionData>();
			spec.m_primaryReward = GlobeSideMissionData.ePrimaryRewardType.CREDITS;
			// The mission expires after 0.02 hours if nobody flies to it.
			spec.m_expireHours = 0.02f;
			// The controller is replaced after the Rescue spec is added under it. The new one gets
			// a fixed max mission angle progression.
			UnityEngine.Object.DestroyImmediate(GlobeSideMissionDataController.Instance());
			specs.AddComponent<GlobeSideMissionDataController>().m_progToMaxMissionAngle = new FloatCurveProgression(180f, 180f, 0f, 1f);
		});
		GlobeSideMissionDataController missions = GlobeSideMissionDataController.Instance();
		GlobeLocationData site = GlobeDataController.Instance().GetLocationData(10);
		Engine.Step(120);
		// Without a helicopter, no mission appears even after 120 frames.
		Assert.Equal(0, missions.GetNumActiveMissions());

		GameObject prefab = Engine.NewPrefab("Littlebird");
		prefab.AddComponent<HelicopterData>();
		// Owning one helicopter, based at city 0, is enough for the mission to appear within two
		// frames.
		HelicopterDataController.Instance().CreateHelicopter("Alpha", 0, Cities()[0].GetCoords(), prefab, Make<Equipment>("Littlebird"));
		Engine.Step(2);
		Assert.Equal(1, missions.GetNumActiveMissions());
		Assert.True(site.IsSideMissionActive());
		Assert.Equal(10, spec.GetLocationID());
		Assert.Equal(100, spec.m_rewards.GetCredits());

		StepUntil(() => !site.IsSideMissionActive(), 90);
		// When the mission expires unflown, its remaining time must be about -1 (between -1.01 and
		// -0.99).
		Assert.InRange(spec.GetRemainingTime(), -1.01f, -0.99f);
		Assert.Equal(0, missions.GetNumActiveMissions());
	}

	[Fact]
	public void FastForwardSpeedsTheDoomsdayClockUntilAnOutbreakInterruptsIt()
	{
		Boot(10);
		TimeData time = TimeData.Instance();
		// Acceleration is stopped so the first 30 frames measure normal speed.
		time.StopTimeAcceleration();
		GameObject widget = new GameObject("FastForward");
		SimpleStateMachine[] buttons = new SimpleStateMachine[2];
		for (int i = 0; i < 2; ++i)
		{
			// Button 0 controls medium speed and button 1 controls fast speed. Each has NORMAL and
			// FAST states.
			GameObject button = Child(widget, i == 0 ? "CODE_FastForwardWidget_Medium" : "CODE_FastForwardWidget_Fast");
			Child(button, "NORMAL");
			Child(button, "FAST");
			buttons[i] = button.AddComponent<SimpleStateMachine>();
		}
		widget.AddComponent<FastForwardWidget>();
		float doomsday = time.GetTimeToDoomsday();
		Engine.Step(30);
		// 30 frames at normal speed move doomsday by about 1; 30 frames at medium speed move it by
		// about 10.
		Assert.InRange(doomsday - time.GetTimeToDoomsday(), 0.9f, 1.1f);

		widget.SendMessage("SetMediumSpeed");
		Assert.True(buttons[0].IsState("FAST"));
		doomsday = time.GetTimeToDoomsday();
		Engine.Step(30);
		Assert.InRange(doomsday - time.GetTimeToDoomsday(), 9.5f, 10.5f);

		widget.SendMessage("SetFastSpeed");
		Assert.True(buttons[0].IsState("NORMAL") && buttons[1].IsState("FAST"));
		// Fast speed runs until an outbreak stops it, and the test expects that within 100 frames.
		StepUntil(() => !time.IsAccelerating(), 100);
		Assert.True(OutbreakDataController.Instance().IsOutbreakInProgress());
		Assert.True(buttons[1].IsState("NORMAL"));
		// While the outbreak runs, SetFastSpeed has no effect. After 31 more frames it starts
		// acceleration again.
		widget.SendMessage("SetFastSpeed");
		Assert.False(time.IsAccelerating());
		Engine.Step(31);
		widget.SendMessage("SetFastSpeed");
		Assert.True(time.IsAccelerating());
	}

	private static void StepUntil(Func<bool> done, int maxFrames)
	{
		// done is checked before each frame, so no frame runs if it already holds. With maxFrames
		// 20, at most 20 frames run before the final assert.
		for (int i = 0; i < maxFrames && !done(); ++i)
		{
			Engine.Step();
		}
		Assert.True(done());
	}

	[Fact]
	public void DestroyingTheSelectedMeteorAddsDaysAndTheDirectorSpendsTheNewPressure()
	{
		GlobeMeteorLocationData meteor = null;
		// The meteor takes ID 10 and the pole site's coordinates, so selecting location 10 selects
		// the meteor.
		Boot(10, links => meteor = GlobeDataController.Instance().FindOrCreateMeteor(10, "Meteor", Site(GlobeLocationData.eLocationType.METEOR).GetCoords(), Vector3.zero));
		GameObject status = new GameObject("LocationStatus");
		GameObject health = Child(status, "Health");
		health.AddComponent<ShowHideWidget>();
		health.AddComponent<CityInfectionHealthWidget>();
		status.AddComponent<LocationStatusWidget>();
		AvailableGlobeActions actions = Make<AvailableGlobeActions>();
		Engine.Step(20);
		float doomsday = TimeData.Instance().GetTimeToDoomsday();
		// The potential outbreak sites are copied before the meteor is destroyed. The final branch
		// uses the copy to decide what the hit should have caused.
		List<GlobeLocationData> potentials = new List<GlobeLocationData>(OutbreakDataController.Instance().GetPotentialOutbreakLocations());
		Assert.Equal(0f, OutbreakPressureControl.Instance().GetPressureLevel());

		FrontEndStateController.Instance().SetSelectedLocation(10);
		// With the meteor selected, DestroyMeteor must be the only action offered.
		Assert.Equal(new[] { AvailableGlobeActions.Action.DestroyMeteor }, actions.GetActions(true));
		actions.DoAction(AvailableGlobeActions.Action.DestroyMeteor);

		Assert.True(meteor.IsDestroyed());
		// Destroying the meteor clears the selection to -1.
		Assert.Equal(-1, FrontEndStateController.Instance().GetSelectedLocation());
		// The doomsday clock must gain between 2879 and 2881, and outbreak pressure must rise
		// above zero with no hit chosen yet.
		Assert.InRange(TimeData.Instance().GetTimeToDoomsday() - doomsday, 2879f, 2881f);
		Assert.True(OutbreakPressureControl.Instance().GetPressureLevel() > 0f);
		Assert.Null(OutbreakPressureControl.Instance().GetHitLocation());
		Engine.Step(7);
		// A hit location is chosen within 7 frames and cleared 12 frames later.
		GlobeLocationData hit = OutbreakPressureControl.Instance().GetHitLocation();
		Assert.NotNull(hit);
		Engine.Step(12);
		Assert.Null(OutbreakPressureControl.Instance().GetHitLocation());
		// A hit on a site that was already a potential outbreak starts the outbreak. Any other hit
		// leaves an outbreak waiting at level 0.25 or higher.
		if (potentials.Contains(hit))
		{
			Assert.True(hit.IsOutbreakInProgress());
		}
		else
		{
			Assert.True(hit.IsOutbreakWaiting());
			Assert.True(hit.GetOutbreakLevel() >= 0.25f);
		}
	}

	/// <summary>The selected location's panel with its parts and their named children, as the mission screen holds it; returns the city part's infection state.</summary>
	private static SimpleStateMachine StatusPanel()
	{
		GameObject status = new GameObject("LocationStatus");
		// The panel stays inactive while its parts are added and is activated once, at the end.
		status.SetActive(false);
		status.AddComponent<UIDataDictionary>();
		GameObject title = Child(status, "Title");
		Child(title, "CODE_LocationLabel").AddComponent<UILabel>();
		GameObject types = Child(title, "HELICOPTER_TYPES");
		// One child is created for each helicopter type, from 0 up to but not including NUM_TYPES.
		for (LocationMissionUtils.eHelicopterTypes type = 0; type < LocationMissionUtils.eHelicopterTypes.NUM_TYPES; ++type)
		{
			Child(types, type.ToString());
		}
		title.AddComponent<LocationStatusTitleWidget>();
		GameObject city = Child(status, "CityStatus");
		city.AddComponent<UIDataDictionary>();
		GameObject state = Child(city, "CODE_InfectionState");
		SimpleStateMachine infection = state.AddComponent<SimpleStateMachine>();
		// THREAT_LEVEL sits under the INFECTED state and holds its own state machine, with three
		// numbered levels and DYING.
		GameObject threat = Child(Child(state, "INFECTED"), "THREAT_LEVEL");
		threat.AddComponent<SimpleStateMachine>();
		foreach (string level in new[] { "1", "2", "3", "DYING" })
		{
			Child(threat, level);
		}
		Child(state, "UNINFECTED");
		state.AddComponent<CityStatusInfectedWidget>();
		GameObject population = Child(city, "POPULATION");
		Child(population, "CODE_PopulationStatus").AddComponent<UILabel>();
		GameObject capacity = Child(population, "Capacity");
		capacity.AddComponent<SimpleStateMachine>();
		foreach (string size in new[] { "Capacity_Large", "Capacity_Mid", "Capacity_Small" })
		{
			GameObject sizeState = Child(capacity, size);
			Child(sizeState, "CODE_PopulationPercentage").AddComponent<UILabel>();
			Child(sizeState, "CODE_PopulationSlider").AddComponent<UISprite>();
		}
		population.AddComponent<CityStatusPopulationWidget>();
		city.AddComponent<CityStatusWidget>();
		Child(status, "SideMission").AddComponent<SideMissionStatusWidget>();
		Child(status, "Protection").AddComponent<ProtectionCityStatusWidget>();
		Child(status, "Meteor").AddComponent<MeteorStatusWidget>();
		Child(status, "Health").AddComponent<CityInfectionHealthWidget>();
		// Every direct child of the panel gets a ShowHideWidget: Title, CityStatus and the four
		// status parts.
		foreach (Transform part in status.transform)
		{
			part.gameObject.AddComponent<ShowHideWidget>();
		}
		status.AddComponent<LocationStatusWidget>();
		status.SetActive(true);
		return infection;
	}

	[Fact]
	public void TheCityPanelSwitchesToInfectedWhenTheShownCityIsInfected()
	{
		Boot(10);
		SimpleStateMachine infection = StatusPanel();
		// The city chosen is neither infected nor waiting for or having an outbreak, so the panel
		// starts in UNINFECTED.
		GlobeLocationData city = Cities().Find(l => !l.IsInfected() && !l.IsOutbreakWaitingOrInProgress());
		Engine.Step();

		// Init binds the panel to this city. Infecting the city must switch the state to INFECTED
		// within 20 frames.
		LocationStatusWidget.Instance().Init(city);
		Engine.Step(20);
		Assert.True(infection.IsState("UNINFECTED"));

		city.Infect();
		Engine.Step(20);
		Assert.True(infection.IsState("INFECTED"));
	}

	/// <summary>The mission screen that watches for the end, and a hidden results screen with its twelve stat rows.</summary>
	private static GameObject ResultsScreen(string name)
	{
		GameObject screens = FEScreenManager.Instance().gameObject;
		// CheckForGameEnd sits on a screen named MissionScreen, next to the results screen, under
		// the screen manager.
		Child(screens, "MissionScreen").AddComponent<CheckForGameEnd>();
		GameObject results = Child(screens, name);
		results.AddComponent<PlayMakerFSM>();
		results.AddComponent<UIDataDictionary>();
		results.AddComponent<StageResultsScreen>();
		for (int i = 0; i < 12; ++i)
		{
			// The rows are named 00_Stat to 11_Stat, and each holds a CODE_Stat label. Row 00 is
			// the results screen's first child.
			Child(Child(results, i.ToString("00") + "_Stat"), "CODE_Stat").AddComponent<UILabel>();
		}
		results.SetActive(false);
		return results;
	}

	[Fact]
	public void ClearingTheLastZompodWinsTheStageAndPostsTheScore()
	{
		Boot(10);
		GameObject results = ResultsScreen("StageResultsSuccess");
		PlayMakerFSM fsm = results.GetComponent<PlayMakerFSM>();
		results.GetComponent<StageResultsScreen>().m_successFsm = fsm;
		// An XP award of 1000000 sets the scale of the expected score, which must lie between
		// 500000 and 1000000.
		StatsData.Instance().OnXPEarnt(1000000);
		// All potential outbreak sites are resolved before the zompods are cleared, and the stage
		// must still be in progress at that point.
		StepUntil(() => OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() == 0, 150);
		Engine.Step(5);
		Assert.Equal(GameStateDataController.eMetaGameState.IN_PROGRESS, GameStateDataController.Instance().GetMetaGameState());
		List<GlobeLocationData> zompods = new List<GlobeLocationData>(OutbreakDataController.Instance().GetZompodLocations());
		Assert.NotEmpty(zompods);

		// Setting every zompod's infection to 0 must win the stage within five frames.
		zompods.ForEach(z => z.SetInfectionLevelFromMission(0f));
		Engine.Step(5);

		Assert.True(FEFlowController.Instance().IsAtState("StageSuccess"));
		Assert.True(fsm.FsmVariables.GetFsmBool("isSuccess").Value);
		int score = fsm.FsmVariables.GetFsmInt("totalScore").Value;
		Assert.InRange(score, 500000, 1000000);
		Assert.Equal(GameStateDataController.eMetaGameState.FINISHED, GameStateDataController.Instance().GetMetaGameState());
		SteamLeaderboard_t board = new SteamLeaderboard_t(0);
		int posted = 0;
		// Each CallResult handler runs during SteamAPI.RunCallbacks, so the board handle is filled
		// before the download request uses it.
		new CallResult<LeaderboardFindResult_t>((found, io) => board = found.m_hSteamLeaderboard).Set(SteamUserStats.FindLeaderboard("Top Scores"));
		SteamAPI.RunCallbacks();
		new CallResult<LeaderboardScoresDownloaded_t>((got, io) =>
		{
			LeaderboardEntry_t entry;
			SteamUserStats.GetDownloadedLeaderboardEntry(got.m_hSteamLeaderboardEntries, 0, out entry, null, 0);
			posted = entry.m_nScore;
		}).Set(SteamUserStats.DownloadLeaderboardEntries(board, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 1));
		SteamAPI.RunCallbacks();
		Assert.Equal(score, posted);
	}

	[Fact]
	public void NukedZompodsNoLongerCountAsInfectionWhenPotentialOutbreakSitesAreScored()
	{
		Boot(10);
		StepUntil(() => OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() == 0, 150);
		LocationScoreTools.ScoreLocationsByInfectionDistance score = OutbreakPressureControl.Instance().GetComponent<PotentialOutbreakControl>().m_params.m_infectionDistanceScore;
		List<GlobeLocationData> sites = Cities();
		// While zompods exist, scoring by infection distance must drop some of the ten cities.
		score.ReduceToBestLocations(ref sites);
		Assert.True(sites.Count < 10);

		// The zompods are copied into a new list and nuked from it. Afterwards none of the ten
		// cities is dropped.
		new List<GlobeLocationData>(OutbreakDataController.Instance().GetZompodLocations()).ForEach(z => z.Nuke());
		sites = Cities();
		score.ReduceToBestLocations(ref sites);
		Assert.Equal(10, sites.Count);
	}

	[Fact]
	public void ReachingDoomsdayLosesTheStageAndShowsTheFailedResults()
	{
		// Stage 0 starts with 0.01 days to doomsday, so the stage is lost between frame 20 and
		// frame 35.
		Boot(10, links => GameStateDataController.Instance().m_stages[0].GetComponentsInChildren<GlobalOutbreakState>(true)[0].m_startDoomsdayDays = 0.01f);
		GameObject results = ResultsScreen("StageResultsFailed");
		Engine.Step(20);
		Assert.Equal(GameStateDataController.eMetaGameState.IN_PROGRESS, GameStateDataController.Instance().GetMetaGameState());

		Engine.Step(15);

		PlayMakerFSM fsm = results.GetComponent<PlayMakerFSM>();
		Assert.True(FEFlowController.Instance().IsAtState("StageFailed"));
		Assert.Equal("EndMovie_EarthExplosion", fsm.FsmVariables.GetFsmString("MovieID").Value);
		Assert.False(fsm.FsmVariables.GetFsmBool("isSuccess").Value);
		Assert.Equal(GameStateDataController.eMetaGameState.FINISHED, GameStateDataController.Instance().GetMetaGameState());
		// The first stat row must read 00:00.
		Assert.Equal("00:00", GameObjectUtils.GetChildComponent<UILabel>(results.transform.GetChild(0), "CODE_Stat").text);
	}

	/// <summary>A research node under the parent that unlocks a new piece of equipment in the database.</summary>
	private static Researchable ResearchNode(GameObject parent, string item)
	{
		Researchable node = Child(parent, item + "Research").AddComponent<Researchable>();
		node.m_itemToResearch = Child(EquipmentDatabase.Instance().gameObject, item);
		node.m_itemToResearch.AddComponent<Equipment>();
		// An empty array rather than null is set for the auxiliary unlocks.
		node.m_auxiliaryUnlocks = new Researchable[0];
		return node;
	}

	/// <summary>The research button of a tree node with its lock states, as the research screens hold it.</summary>
	private static GameObject ResearchButton(Researchable node)
	{
		GameObject widget = new GameObject("ResearchableWidget");
		GameObject button = Child(widget, "ResearchableState");
		foreach (string state in new[] { "Unavailable", "UpgradeButton" })
		{
			Child(Child(button, state), "RPLabel").AddComponent<UILabel>();
		}
		button.AddComponent<SimpleStateMachine>();
		Child(widget, "ResearchingState");
		// Init binds the button to the node. The test reads the lock state from the only
		// SimpleStateMachine under it.
		widget.AddComponent<ResearchableWidget>().Init(node);
		return widget;
	}

	[Fact]
	public void ResearchClickSpendsPointsUnlocksTheItemAndOpensItsChildren()
	{
		Boot(3);
		GameObject tree = Child(EquipmentDatabase.Instance().gameObject, "ResearchTree");
		Researchable rifle = ResearchNode(tree, "Rifle");
		Researchable shotgun = ResearchNode(rifle.gameObject, "Shotgun");
		// Reset on the new tree runs before the widget reads the rifle node's state.
		tree.AddComponent<ResearchTree15>().Reset();
		GameObject widget = ResearchButton(rifle);
		SimpleStateMachine lockState = widget.GetComponentInChildren<SimpleStateMachine>();
		Engine.Step();
		PlayerData15 player = PlayerData15.Instance();
		int points = player.GetNumResearchPoints();
		// The price is set to one more than the player holds, so the first click must fail: the
		// player keeps the points and the node stays RESEARCHABLE.
		rifle.m_researchPoints = points + 1;
		Equipment gun = rifle.m_itemToResearch.GetComponent<Equipment>();
		Assert.False(gun.IsUnlocked());

		widget.SendMessage("OnResearchClicked");
		Engine.Step();
		Assert.True(lockState.IsState("Unavailable"));
		Assert.Equal(Researchable.eState.RESEARCHABLE, rifle.GetState());
		Assert.Equal(points, player.GetNumResearchPoints());

		// One more point makes the node affordable. The click then spends everything, leaving 0.
		player.AwardResearchPoints(1);
		Engine.Step();
		Assert.True(lockState.IsState("UpgradeButton"));
		widget.SendMessage("OnResearchClicked");
		Assert.Equal(0, player.GetNumResearchPoints());
		Assert.True(gun.IsUnlocked());
		Assert.True(EquipmentDatabase.Instance().IsOwned(gun));
		// Researching the rifle opens its child node, but the shotgun item stays locked.
		Assert.Equal(Researchable.eState.RESEARCHABLE, shotgun.GetState());
		Assert.False(shotgun.m_itemToResearch.GetComponent<Equipment>().IsUnlocked());
	}

	[Fact]
	public void UpgradingAnEquipmentStatSpendsPointsAndRaisesItsLevel()
	{
		Boot(3);
		Equipment rifle = Child(EquipmentDatabase.Instance().gameObject, "Rifle").AddComponent<Equipment>();
		EquipmentStat damage = Child(rifle.gameObject, "Damage").AddComponent<EquipmentStat>();
		// The display values by level are 1, 2 and 3, so level 1 shows 2 and level 2 is the last
		// level.
		damage.m_displayStatPerLevel = new[] { 1f, 2f, 3f };
		GameObject tree = Child(rifle.gameObject, "ResearchTree");
		Researchable first = Child(tree, "Damage1").AddComponent<Researchable>();
		Researchable second = Child(first.gameObject, "Damage2").AddComponent<Researchable>();
		foreach (Researchable node in new[] { first, second })
		{
			// Both nodes upgrade the same stat, so each step raises the rifle's level by one.
			node.m_itemToResearch = damage.gameObject;
			node.m_auxiliaryUnlocks = new Researchable[0];
		}
		tree.AddComponent<ResearchTree15>();
		Engine.Step();
		PlayerData15 player = PlayerData15.Instance();
		// Whatever the starting balance, this award sets it to exactly 20.
		player.AwardResearchPoints(20 - player.GetNumResearchPoints());
		first.m_researchPoints = 5;
		second.m_researchPoints = 10;
		Assert.Equal(Researchable.eState.RESEARCHABLE, first.GetState());
		Assert.Equal(Researchable.eState.LOCKED, second.GetState());

		ResearchButton(first).SendMessage("OnResearchClicked");
		// 20 minus 5 leaves 15, and then 15 minus 10 leaves 5.
		Assert.Equal(15, player.GetNumResearchPoints());
		Assert.Equal(1, damage.GetLevel());
		Assert.Equal(1, rifle.GetLevel());
		Assert.Equal(2f, damage.GetDisplayValue());
		Assert.Equal(Researchable.eState.RESEARCHABLE, second.GetState());

		ResearchButton(second).SendMessage("OnResearchClicked");
		Assert.Equal(5, player.GetNumResearchPoints());
		Assert.True(damage.IsMaxedOut());
		Assert.Equal(2, rifle.GetLevel());
		Assert.True(tree.GetComponent<ResearchTree15>().IsFullyUnlocked());
	}

	[Fact]
	public void QuickLinksCountPotentialsZompodsAndNewlyInfectedCities()
	{
		Boot(10);
		GameObject log = new GameObject("BattleLog");
		UILabel ticker = Child(log, "BattleLogLabel").AddComponent<UILabel>();
		ticker.gameObject.AddComponent<UILabelTicker>();
		Child(log, "CharacterDialog").AddComponent<CharacterDialog>();
		ShowHideWidget shown = log.AddComponent<ShowHideWidget>();
		log.AddComponent<BattleLogWidget>();
		UILabel counter = QuickLink<BadNewsQuickLinkWidget>();
		UILabel potentials = QuickLink<PotentialOutbreakQuickLinkWidget>();
		UILabel zompods = QuickLink<ZompodQuickLinkWidget>();
		// Right after boot, the counters are expected to read 3 potential sites and 0 zompods.
		Assert.Equal("3", potentials.text);
		Assert.Equal("0", zompods.text);
		List<GlobeLocationData> before = Cities().FindAll(l => l.IsInfected());
		Engine.Step(250);
		// Cities infected at boot and zompods are excluded. The bad-news counter must equal the
		// number of cities newly infected during the 250 frames.
		List<GlobeLocationData> infected = Cities().FindAll(l => l.IsInfected() && !l.IsZompod() && !before.Contains(l));
		Assert.NotEmpty(infected);
		Assert.Equal(infected.Count.ToString(), counter.text);
		Assert.Equal("0", potentials.text);
		Assert.Equal("3", zompods.text);

		// The click goes to the widget that holds the label. It takes one item off the counter and
		// leaves the battle log shown.
		counter.transform.parent.SendMessage("OnClick");
		Assert.Equal((infected.Count - 1).ToString(), counter.text);
		Assert.False(shown.IsHidden());
		Engine.Step(90);
		Assert.NotEmpty(ticker.text);
		// Clearing one of the three zompods lowers the counter to 2 after one frame.
		OutbreakDataController.Instance().GetZompodLocations()[0].SetInfectionLevelFromMission(0f);
		Engine.Step();
		Assert.Equal("2", zompods.text);
	}

	/// <summary>A quick-link widget with its counter label; returns the label.</summary>
	private static UILabel QuickLink<T>() where T : Component
	{
		GameObject widget = new GameObject(typeof(T).Name);
		// The counter label is named MessageCounterLabel and added before the widget component.
		// The caller reads counts from its text.
		UILabel counter = Child(widget, "MessageCounterLabel").AddComponent<UILabel>();
		widget.AddComponent<T>();
		return counter;
	}
}
