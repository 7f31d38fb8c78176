using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// Issue 8: the globe's strategy layer, driven by the front-end clock and the UI's handlers.
/// </summary>
public class GlobeTests : GameTest
{
	readonly ITestOutputHelper m_out;
	public GlobeTests(ITestOutputHelper o) { m_out = o; }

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

		GlobeLocationData next = null;
		for (int i = 0; i < 150 && next == null; ++i)
		{
			Engine.Step();
			next = Cities().Find(l => l.IsInfected() && !first.Contains(l));
		}
		Assert.NotNull(next);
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

	[Fact]
	public void Probe()
	{
		Boot(10);
		var sw = System.Diagnostics.Stopwatch.StartNew();
		for (int k = 0; k < 10; ++k)
		{
			Engine.Step(30);
			OutbreakDataController o = OutbreakDataController.Instance();
			string s = "t=" + TimeData.Instance().GetTimePassed().ToString("F0") + " ms=" + sw.ElapsedMilliseconds + " state=" + GameStateDataController.Instance().GetMetaGameState() + " pot=" + o.GetNumPotentialOutbreakLocations() + " pop=" + GlobeDataController.Instance().GetGlobalPopulation().ToString("F2") + " |";
			foreach (GlobeLocationData l in GlobeDataController.Instance().GetLocations())
			{
				s += " " + l.GetID() + ":" + l.GetInfectionLevel().ToString("F2") + "/" + l.GetCurrentPopulation().ToString("F2") + "/" + l.GetStartPopulation().ToString("F2")+ "/" + l.GetMaxPopulation().ToString("F2") + (l.IsOutbreakWaiting() ? "P" + l.GetOutbreakLevel().ToString("F2") : "");
			}
			m_out.WriteLine(s);
		}
	}
}
