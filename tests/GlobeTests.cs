using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8: the globe's strategy layer, driven by the front-end clock and the UI's handlers.
/// </summary>
public class GlobeTests : GameTest
{
	/// <summary>Boots the game with n cities in a ring linked in order; extra places are added before the campaign starts.</summary>
	private static GlobeLocationLinkData[] Boot(int n, Action<GlobeLocationLinkData[]> beforeStart = null)
	{
		FlowController.Instance().BootGame();
		Engine.Step(3);
		GlobeDataController globe = GlobeDataController.Instance();
		GlobeLocationLinkData[] links = new GlobeLocationLinkData[n];
		for (int i = 0; i < n; ++i)
		{
			Vector3 pos = Quaternion.Euler(0f, i * 360f / n, 0f) * new Vector3(0f, 0f, 2160f);
			globe.FindOrCreateGlobeLocationData(i, "City" + i, eLocale.CITY, Globe.Instance().GetLongLatFromLocal(pos), pos);
		}
		for (int i = 0; i < n; ++i)
		{
			links[i] = globe.FindOrCreateGlobeLocationLinkData(i, "Link" + i, i, (i + 1) % n);
		}
		if (beforeStart != null)
		{
			beforeStart(links);
		}
		FlowController.Instance().LoadFrontEnd();
		Engine.Step();
		TimeData.Instance().SkipToTimeAcceleration(30f);
		return links;
	}

	private static List<GlobeLocationData> Cities()
	{
		return GlobeDataController.Instance().GetLocations().FindAll(l => l.GetLocationType() == GlobeLocationData.eLocationType.CITY);
	}

	[Fact]
	public void InfectionSpreadsAlongALinkAndInfectsTheNextCity()
	{
		GlobeLocationLinkData[] links = Boot(10);
		Engine.Step(100);
		List<GlobeLocationData> first = Cities().FindAll(l => l.IsInfected());
		Assert.NotEmpty(first);
		Assert.DoesNotContain(links, l => l.IsFullyInfected());

		StepUntil(() => Cities().Exists(l => l.IsInfected() && !first.Contains(l)), 150);
		GlobeLocationData next = Cities().Find(l => l.IsInfected() && !first.Contains(l));
		Assert.Contains(links, l => l.IsFullyInfected() && (l.GetLocationA() == next && first.Contains(l.GetLocationB()) || l.GetLocationB() == next && first.Contains(l.GetLocationA())));
	}

	[Fact]
	public void PeopleFleeInfectedCitiesAndTheRestDie()
	{
		Boot(10);
		float start = GlobeDataController.Instance().GetGlobalStartPopulation();
		Engine.Step(150);

		Assert.True(GlobeDataController.Instance().GetGlobalPopulation() < start - 0.01f);
		Assert.Contains(Cities(), l => l.GetCurrentPopulation() > l.GetStartPopulation() + 0.02f);
		Assert.Contains(Cities(), l => l.IsInfected() && l.GetCurrentPopulation() < l.GetStartPopulation() - 0.02f);
	}

	/// <summary>Location 10, at the pole, of the given type.</summary>
	private static GlobeLocationData Site(GlobeLocationData.eLocationType type)
	{
		Vector3 pos = new Vector3(0f, 2160f, 0f);
		GlobeLocationData site = GlobeDataController.Instance().FindOrCreateGlobeLocationData(10, type.ToString(), eLocale.CITY, Globe.Instance().GetLongLatFromLocal(pos), pos);
		site.SetLocationType(type);
		return site;
	}

	/// <summary>Ten cities and a tower site covering every link, with a tower built there from a prefab holding the given parts.</summary>
	private static GlobeTowerData BootWithTower(params Type[] parts)
	{
		Boot(10, links =>
		{
			Site(GlobeLocationData.eLocationType.TOWER);
			GlobeTowerLocationData site = TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(10);
			foreach (GlobeLocationLinkData link in links)
			{
				site.AddTowerTargetLink(link);
			}
		});
		GameObject prefab = Engine.NewPrefab("TowerData");
		prefab.AddComponent<GlobeTowerData>();
		foreach (Type part in parts)
		{
			prefab.AddComponent(part);
		}
		Equipment equipment = Make<Equipment>("Tower");
		equipment.gameObject.AddComponent<TowerEquipment>().m_towerDataPrefab = prefab;
		return TowerLocationDataController.Instance().InstantBuildTower(10, equipment);
	}

	[Fact]
	public void InfectionFillingAProtectedLinkDamagesTheTower()
	{
		GlobeTowerHealthData health = BootWithTower(typeof(GlobeTowerHealthData)).GetComponent<GlobeTowerHealthData>();
		Engine.Step(100);
		Assert.False(health.IsDamaged());

		Engine.Step(100);
		Assert.True(health.IsDamaged());
	}

	[Fact]
	public void GunTurretShootsInfectionNodesUntilItsAmmoRunsOut()
	{
		GlobeTowerData tower = BootWithTower(typeof(GlobeGunTurretTowerData));
		GlobeGunTurretTowerData turret = tower.GetComponent<GlobeGunTurretTowerData>();
		turret.m_angleRange = 180f;
		turret.m_damage = 100f;
		int shot = 0;
		for (int i = 0; i < 300 && tower != null; ++i)
		{
			Engine.Step();
			if (tower != null && turret.GetAttackNode() != null)
			{
				Assert.True(turret.GetAttackNode().GetHealth() < 0f);
				++shot;
			}
		}
		Assert.True(tower == null);
		Assert.InRange(shot, 1, 10);
		Assert.Equal(0, TowerLocationDataController.Instance().GetNumActiveTowers());
		Assert.False(TowerLocationDataController.Instance().GetTowerLocation(10).HasTowerInstalled());
	}

	[Fact]
	public void ProtectionMissionReachesPaydayWhileCleanAndPaysOnce()
	{
		Boot(10);
		GlobeProtectionMissionDataController missions = GlobeProtectionMissionDataController.Instance();
		Assert.True(missions.CreateMission(0.015f, 100, 5));
		GlobeLocationData site = missions.GetActiveMission(0);
		Assert.True(site.IsProtectionMission());
		Assert.True(missions.CreateMission(1f, 100, 5));
		Assert.NotSame(site, missions.GetActiveMission(1));
		Engine.Step(30);
		Assert.False(site.IsPaydayReady());

		Engine.Step(30);
		Assert.True(site.IsPaydayReady());

		GameObject dialog = Child(FEScreenManager.Instance().gameObject, "ProtectMissionSuccessDialog");
		dialog.AddComponent<ProtectMissionSuccessDialog>();
		foreach (string label in new[] { "CODE_CreditsLabel", "CODE_ResearchLabel" })
		{
			Child(dialog, label).AddComponent<UILabel>().gameObject.AddComponent<UILabelNumberTicker>();
		}
		PlayerData15 player = PlayerData15.Instance();
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		ProtectMissionSuccessDialog.InitScreen(site, null);
		FEScreenManager.Instance().PushScreen("ProtectMissionSuccessDialog");
		Engine.Step(60);

		Assert.Equal(credits + 100, player.GetNumCredits());
		Assert.Equal(research + 5, player.GetNumResearchPoints());
		Assert.False(site.IsProtectionMission());
		Assert.Equal(1, missions.GetNumActiveMissions());
	}

	[Fact]
	public void HelicopterSentFromTheGlobeFliesActsThereAndReturnsToRefuel()
	{
		Boot(10);
		Engine.Step(170);
		GlobeLocationData target = Cities().Find(l => l.IsInfected() && !l.IsZompod());
		GlobeLocationData outpost = Cities()[(target.GetID() + 3) % 10];
		GameObject prefab = Engine.NewPrefab("Littlebird");
		HelicopterData authored = prefab.AddComponent<HelicopterData>();
		authored.m_capacity = 0;
		authored.m_speed = 20000f;
		authored.m_evacuationSpeed = 1f;
		authored.m_maxFirepower = 1f;
		authored.m_infectionToFirepowerScale = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 2f));
		HelicopterData heli = HelicopterDataController.Instance().CreateHelicopter("Alpha", outpost.GetID(), outpost.GetCoords(), prefab, Make<Equipment>("Littlebird"));
		AvailableGlobeActions actions = Make<AvailableGlobeActions>();
		FrontEndStateController.Instance().SetSelectedLocation(target.GetID());
		FrontEndStateController.Instance().SetSelectedHelicopter(heli);

		actions.DoAction(AvailableGlobeActions.Action.SendTo);
		Assert.True(heli.IsOnRouteToMission());
		Assert.True(target.IsHelicopterOnRoute());
		StepUntil(() => heli.IsAtLocation(), 20);
		Assert.True(heli.GetFuel() < heli.m_maxFuel - 0.1f);
		Engine.Step();
		Assert.True(heli.IsEvacuating());
		Assert.True(heli.IsAttacking());
		float infection = target.GetInfectionLevel();
		StepUntil(() => target.GetHealth() < 0f, 40);
		Engine.Step(8);
		Assert.True(heli.IsCleaningUp());
		Assert.True(target.GetInfectionLevel() < infection - 0.2f);

		actions.DoAction(AvailableGlobeActions.Action.ReturnToHQ);
		StepUntil(() => heli.IsAtBase(), 20);
		Engine.Step(5);
		Assert.Equal(heli.m_maxFuel, heli.GetFuel());
	}

	private static void StepUntil(Func<bool> done, int maxFrames)
	{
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
		Boot(10, links => meteor = GlobeDataController.Instance().FindOrCreateMeteor(10, "Meteor", Site(GlobeLocationData.eLocationType.METEOR).GetCoords(), Vector3.zero));
		GameObject status = new GameObject("LocationStatus");
		GameObject health = Child(status, "Health");
		health.AddComponent<ShowHideWidget>();
		health.AddComponent<CityInfectionHealthWidget>();
		status.AddComponent<LocationStatusWidget>();
		AvailableGlobeActions actions = Make<AvailableGlobeActions>();
		Engine.Step(20);
		float doomsday = TimeData.Instance().GetTimeToDoomsday();
		List<GlobeLocationData> potentials = new List<GlobeLocationData>(OutbreakDataController.Instance().GetPotentialOutbreakLocations());
		Assert.Equal(0f, OutbreakPressureControl.Instance().GetPressureLevel());

		FrontEndStateController.Instance().SetSelectedLocation(10);
		Assert.Equal(new[] { AvailableGlobeActions.Action.DestroyMeteor }, actions.GetActions(true));
		actions.DoAction(AvailableGlobeActions.Action.DestroyMeteor);

		Assert.True(meteor.IsDestroyed());
		Assert.Equal(-1, FrontEndStateController.Instance().GetSelectedLocation());
		Assert.InRange(TimeData.Instance().GetTimeToDoomsday() - doomsday, 2879f, 2881f);
		Assert.True(OutbreakPressureControl.Instance().GetPressureLevel() > 0f);
		Assert.Null(OutbreakPressureControl.Instance().GetHitLocation());
		Engine.Step(7);
		GlobeLocationData hit = OutbreakPressureControl.Instance().GetHitLocation();
		Assert.NotNull(hit);
		Engine.Step(12);
		Assert.Null(OutbreakPressureControl.Instance().GetHitLocation());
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

	[Fact]
	public void ReachingDoomsdayLosesTheStageAndShowsTheFailedResults()
	{
		Boot(10, links => GameStateDataController.Instance().m_stages[0].GetComponentsInChildren<GlobalOutbreakState>(true)[0].m_startDoomsdayDays = 0.01f);
		GameObject screens = FEScreenManager.Instance().gameObject;
		Child(screens, "MissionScreen").AddComponent<CheckForGameEnd>();
		GameObject results = Child(screens, "StageResultsFailed");
		results.AddComponent<PlayMakerFSM>();
		results.AddComponent<UIDataDictionary>();
		results.AddComponent<StageResultsScreen>();
		for (int i = 0; i < 12; ++i)
		{
			Child(Child(results, i.ToString("00") + "_Stat"), "CODE_Stat").AddComponent<UILabel>();
		}
		results.SetActive(false);
		Engine.Step(20);
		Assert.Equal(GameStateDataController.eMetaGameState.IN_PROGRESS, GameStateDataController.Instance().GetMetaGameState());

		Engine.Step(15);

		PlayMakerFSM fsm = results.GetComponent<PlayMakerFSM>();
		Assert.True(FEFlowController.Instance().IsAtState("StageFailed"));
		Assert.Equal("EndMovie_EarthExplosion", fsm.FsmVariables.GetFsmString("MovieID").Value);
		Assert.False(fsm.FsmVariables.GetFsmBool("isSuccess").Value);
		Assert.Equal(GameStateDataController.eMetaGameState.FINISHED, GameStateDataController.Instance().GetMetaGameState());
		Assert.Equal("00:00", GameObjectUtils.GetChildComponent<UILabel>(results.transform.GetChild(0), "CODE_Stat").text);
	}

	/// <summary>A research node under the parent that unlocks a new piece of equipment in the database.</summary>
	private static Researchable ResearchNode(GameObject parent, string item)
	{
		Researchable node = Child(parent, item + "Research").AddComponent<Researchable>();
		node.m_itemToResearch = Child(EquipmentDatabase.Instance().gameObject, item);
		node.m_itemToResearch.AddComponent<Equipment>();
		node.m_auxiliaryUnlocks = new Researchable[0];
		return node;
	}

	[Fact]
	public void ResearchClickSpendsPointsUnlocksTheItemAndOpensItsChildren()
	{
		Boot(3);
		GameObject tree = Child(EquipmentDatabase.Instance().gameObject, "ResearchTree");
		Researchable rifle = ResearchNode(tree, "Rifle");
		Researchable shotgun = ResearchNode(rifle.gameObject, "Shotgun");
		tree.AddComponent<ResearchTree15>().Reset();
		GameObject widget = new GameObject("ResearchableWidget");
		GameObject button = Child(widget, "ResearchableState");
		foreach (string state in new[] { "Unavailable", "UpgradeButton" })
		{
			Child(Child(button, state), "RPLabel").AddComponent<UILabel>();
		}
		SimpleStateMachine lockState = button.AddComponent<SimpleStateMachine>();
		Child(widget, "ResearchingState");
		widget.AddComponent<ResearchableWidget>().Init(rifle);
		Engine.Step();
		PlayerData15 player = PlayerData15.Instance();
		int points = player.GetNumResearchPoints();
		rifle.m_researchPoints = points + 1;
		Equipment gun = rifle.m_itemToResearch.GetComponent<Equipment>();
		Assert.False(gun.IsUnlocked());

		widget.SendMessage("OnResearchClicked");
		Engine.Step();
		Assert.True(lockState.IsState("Unavailable"));
		Assert.Equal(Researchable.eState.RESEARCHABLE, rifle.GetState());
		Assert.Equal(points, player.GetNumResearchPoints());

		player.AwardResearchPoints(1);
		Engine.Step();
		Assert.True(lockState.IsState("UpgradeButton"));
		widget.SendMessage("OnResearchClicked");
		Assert.Equal(0, player.GetNumResearchPoints());
		Assert.True(gun.IsUnlocked());
		Assert.True(EquipmentDatabase.Instance().IsOwned(gun));
		Assert.Equal(Researchable.eState.RESEARCHABLE, shotgun.GetState());
		Assert.False(shotgun.m_itemToResearch.GetComponent<Equipment>().IsUnlocked());
	}
}
