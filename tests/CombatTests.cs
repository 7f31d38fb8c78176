/*
 * Builds a mission by hand and steps the engine frame by frame to check squad and enemy behaviour
 * from input to outcome. The mission is made of singletons, prefabs registered as resources, a
 * spawned squad, a camera and controls, HUD pieces, enemies and pickups. Each test first calls
 * Mission, MissionScene or MissionFlow, then Squad, which reads SoldierRoster.Instance() and the
 * registered prefabs. Controls, Hud, Popup, Target, Monster and Pickup are added afterwards as a
 * test needs them. Input goes in through Engine.SetKey, PressKey, SetAxis and SetMousePosition,
 * and results are read after Engine.Step. The pieces share state through the scene's singleton
 * instances and the engine's resource table.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using LANDANIX.GlobalOutbreak;
using SimpleAI.Navigation;
using Xunit;

/// <summary>
/// The squad, enemies and combat, driven frame by frame on objects built as the
/// mission scene and the prefabs hold them.
/// </summary>
public class CombatTests : GameTest
{
	/// <summary>
	/// MissionScene registers a "Weapons/&lt;name&gt;" prefab for each of these names, and Mission
	/// adds an equipment entry of the same name, so the two stay matched by this one list. The
	/// tests expect the first name, MP5, as each soldier's gun 0.
	/// </summary>
	static readonly string[] g_guns = { "MP5", "G18", "Fallback" };

	/// <summary>The mission scene's singletons and the equipment the soldiers' guns come from.</summary>
	static GameObject Mission()
	{
		SigslotSignals.RegisterAll();
		Make<GameStateDataController>();
		GameObject mission = MissionScene();
		mission.AddComponent<StatsData>();
		mission.AddComponent<DifficultySettings>();
		mission.AddComponent<LevelSpec>();
		mission.AddComponent<CurrentMissionSetup>();

		GameObject soldierPrefab = Engine.NewPrefab("Soldier");
		soldierPrefab.AddComponent<SoldierData>();
		// One stat child per eSoldierStat value 0 to 4, named by the enum's name. The count of
		// five matches the new float[5] that Squad passes to CreateSoldier.
		for (int i = 0; i < 5; ++i)
		{
			Child(soldierPrefab, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
		}
		GameObject rosterGO = new GameObject("Roster");
		// The roster is kept inactive while its fields are set and is activated only afterwards.
		// Its components therefore start with m_soldierPrefab and m_xpCostCurves already in place.
		rosterGO.SetActive(false);
		SoldierRoster roster = rosterGO.AddComponent<SoldierRoster>();
		roster.m_soldierPrefab = soldierPrefab;
		roster.m_xpCostCurves = new NormalisedAnimationCurve[] { new NormalisedAnimationCurve(0, 10, 0, 1000) };
		rosterGO.SetActive(true);

		EquipmentDatabase database = Make<EquipmentDatabase>();
		foreach (string gun in g_guns)
		{
			GameObject equipment = Child(database.gameObject, gun);
			equipment.AddComponent<Equipment>();
			equipment.AddComponent<AutomaticGunAccuracyStats>();
			foreach (string stat in new[] { "Accuracy", "Ammo", "Damage", "Firerate", "Range" })
			{
				Child(equipment, stat).AddComponent<EquipmentStat>().m_displayStatPerLevel = new float[] { 30.0f };
			}
			equipment.AddComponent<GunStats>();
		}
		// One frame, so the components added above start before the caller builds on them.
		Engine.Step();
		return mission;
	}

	/// <summary>The mission scene's own objects and the prefabs of the squad and its guns.</summary>
	static GameObject MissionScene()
	{
		GameObject mission = new GameObject("Mission");
		mission.AddComponent<LayerManager>();
		mission.AddComponent<WorldGrid>();
		mission.AddComponent<AudioManager>();
		mission.AddComponent<GlobalGunStats>();
		foreach (string gun in g_guns)
		{
			// Each gun prefab gets its own resource path. For example, "MP5" becomes
			// "Weapons/MP5".
			Engine.SetResource("Weapons/" + gun, GunPrefab(gun));
		}
		GameObject player = Engine.NewPrefab("LocalPlayer");
		player.AddComponent<Rigidbody>();
		player.AddComponent<SphereCollider>();
		// Soldiers sit on the Player layer, and the targets and monsters made below sit on the
		// Enemy layer.
		player.layer = LayerMask.NameToLayer("Player");
		foreach (System.Type type in new[] { typeof(Player), typeof(PlayerState), typeof(LocalPlayer), typeof(PlayerGunManager), typeof(LocalPlayerMovement),
			typeof(WaypointMarker), typeof(SimplePathRequester), typeof(Health), typeof(CanBeAttackedByEnemy), typeof(CanBeDamagedByExplosion), typeof(LocalPlayerMelee) })
		{
			player.AddComponent(type);
		}
		Engine.SetResource("Gameplay/LocalPlayer", player);
		GameObject launcher = Engine.NewPrefab("GrenadeLauncher");
		launcher.AddComponent<LocalGrenadeLauncher>();
		Engine.SetResource("Weapons/GrenadeLauncher", launcher);
		return mission;
	}

	/// <summary>
	/// The gun's PlayMaker FSM moves from Down to Up when the "aim" bool is true and from Up back
	/// to Down when it turns false. It moves from Up to Fire when "shoot" is true, and returns to
	/// Up when Fire finishes. UpdateFsmGunVariables is pointed at this FSM, and the BoolTest
	/// actions read the FSM's "aim" and "shoot" bools.
	/// </summary>
	static GameObject GunPrefab(string name)
	{
		GameObject gun = Engine.NewPrefab(name);
		gun.AddComponent<AudioSource>().clip = new AudioClip { length = 0.2f };
		foreach (System.Type type in new[] { typeof(AutomaticGunSpec), typeof(GunAmmo), typeof(SoldierGunState), typeof(AutomaticGunAccuracy), typeof(ShootSingleShot) })
		{
			gun.AddComponent(type);
		}
		Child(gun, "Muzzle").AddComponent<Muzzle>();
		GameObject bullet = Engine.NewPrefab("Bullet");
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		// Each gun has its own BulletManager, which spawns from a Bullet prefab that carries a
		// LineRenderer.
		Child(gun, "Bullets").AddComponent<BulletManager>().m_bulletPrefab = bullet;
		PlayMakerFSM fsm = gun.AddComponent<PlayMakerFSM>();
		fsm.AddState("Down", new SetGunPosition { m_setUp = false }, new BoolTest { m_name = "aim", m_event = "AIM" });
		fsm.AddState("Up", new SetGunPosition(), new BoolTest { m_name = "shoot", m_event = "FIRE" }, new BoolTest { m_name = "aim", m_value = false, m_event = "LOWER" });
		fsm.AddState("Fire", new SetShootSingleShot());
		fsm.AddTransition("Down", "AIM", "Up");
		fsm.AddTransition("Up", "LOWER", "Down");
		fsm.AddTransition("Up", "FIRE", "Fire");
		fsm.AddTransition("Fire", "FINISHED", "Up");
		gun.AddComponent<UpdateFsmGunVariables>().m_fsm = fsm;
		return gun;
	}

	/// <summary>The squad spawned from roster soldiers as LevelBootup15.CreateSoldiers does.</summary>
	static LocalSoldierController Squad(int count)
	{
		// The controller must exist first, because every soldier in the loop below is added
		// through LocalSoldierController.Instance().
		Make<LocalSoldierController>();
		SoldierCreator creator = Make<SoldierCreator>();
		GameObject model = Engine.NewPrefab("Soldier1_Level1");
		model.AddComponent<Animator>();
		model.AddComponent<AnimatorEvents>().Events = new[]
		{
			new AnimEvent { parameter = "WantsGunUp", message = "OnGunUp" },
			new AnimEvent { parameter = "WantsGunUp", value = false, message = "OnGunDown" },
		};
		Child(model, "GunBone");
		// All three character slots share this one model, so every character index yields the same
		// prefab with its GunBone and animator events.
		creator.m_character1Prefabs = creator.m_character2Prefabs = creator.m_character3Prefabs = new[] { model };
		creator.m_speedStatCurve = new NormalisedAnimationCurve(0, 1, 5, 8);
		creator.m_armourStatCurve = new NormalisedAnimationCurve(0, 1, 1, 0.5f);
		creator.m_reloadStatCurve = new NormalisedAnimationCurve(0, 1, 0.5f, 0.25f);
		for (int i = 0; i < count; ++i)
		{
			// Each soldier's data comes from a new instance of the roster's soldier prefab, so
			// Mission must have run before Squad.
			SoldierData data = (Object.Instantiate(SoldierRoster.Instance().m_soldierPrefab) as GameObject).GetComponent<SoldierData>();
			// The soldiers are named "Soldier0", "Soldier1" and so on. The revive and HUD tests
			// compare labels against these names.
			data.Init("Soldier" + i, i, 3, false);
			// Soldiers stand 2 m apart along x, so three of them are placed at x = 0, 2 and 4.
			GameObject soldier = creator.CreateSoldier(data, new Vector3(i * 2, 0, 0), Quaternion.identity, new float[5]);
			soldier.GetComponent<LocalPlayer>().SetData(data);
			LocalSoldierController.Instance().AddSoldier(soldier.GetComponent<LocalPlayer>());
		}
		// Index 0 (Soldier0) leads. Tests that check the leader read GetSoldier(0).
		LocalSoldierController.Instance().SetLeader(0);
		Engine.Step();
		return LocalSoldierController.Instance();
	}

	/// <summary>The mission camera looking down on the squad, and the control scheme (mouse and keys by default).</summary>
	static Camera Controls(System.Type scheme = null)
	{
		InGameCamera camera = Make<InGameCamera>();
		// The camera is 30 m above the origin and pitched 90 degrees, so it looks straight down on
		// the squad. Tests turn world points into mouse positions through it.
		camera.transform.position = new Vector3(0, 30, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.Init();
		GameObject controls = new GameObject("Controls");
		// With no scheme given, MouseAndKeysControlScheme is added. PadStickMovesTheLeader passes
		// CompoundControlScheme instead.
		foreach (System.Type type in new[] { typeof(PlayerControls), typeof(RawKeySoldierInput), typeof(RawMouseSoldierInput), scheme ?? typeof(MouseAndKeysControlScheme) })
		{
			controls.AddComponent(type);
		}
		return camera.GetCamera();
	}

	/// <summary>The in-mission HUD's panels as HUDPanelController looks them up; returns the revive button.</summary>
	static GameObject Hud()
	{
		GameObject hud = new GameObject("HUD");
		// The HUD stays inactive while its panels are built and is activated at the end.
		// HUDPanelController and the other components therefore start with every child already in
		// place.
		hud.SetActive(false);
		Child(Child(hud, "GamePanel"), "Squad").AddComponent<UIPanel>();
		foreach (string panel in new[] { "PausePanel", "MapPanel", "TutorialPanel" })
		{
			Child(hud, panel).AddComponent<UIPanel>();
		}
		GameObject revive = Child(hud, "RevivePanel");
		revive.AddComponent<RevivePanel>();
		GameObject button = Child(revive, "ReviveButton");
		button.AddComponent<UILabel>();
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		// Clicking the button sends OnReviveClicked to the RevivePanel object.
		message.target = revive;
		message.functionName = "OnReviveClicked";
		Child(revive, "LevelLabel").AddComponent<UILabel>();
		Child(revive, "SoldierNameLabel").AddComponent<UILabel>();
		// The label goes on QuitDialog/MessageLabel, and ConfirmQuitDialog goes on QuitDialog
		// itself through the label's parent. Callers reach QuitDialog from the returned button by
		// going up two parents to the HUD.
		Child(Child(hud, "QuitDialog"), "MessageLabel").AddComponent<UILabel>().transform.parent.gameObject.AddComponent<ConfirmQuitDialog>();
		Child(hud, "Tutorials").AddComponent<TutorialWidget>();
		Child(hud, "HelpPopUp").AddComponent<HudHelpPopUp>();
		Child(hud, "SpendGoldDialog").AddComponent<ConfirmSpendGoldDialog>();
		hud.AddComponent<HUDPanelController>();
		hud.AddComponent<TimeScaleController>();
		hud.AddComponent<ZomberryParams>();
		hud.SetActive(true);
		return button;
	}

	/// <summary>A shootable enemy body on the Enemy layer.</summary>
	static Health Target(Vector3 position)
	{
		GameObject enemy = new GameObject("Enemy");
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = position;
		enemy.AddComponent<SphereCollider>();
		enemy.AddComponent<CanBeShotByPlayer>();
		// No Health is added here. The tests rely on one being present alongside CanBeShotByPlayer
		// and read it through this return value.
		return enemy.GetComponent<Health>();
	}

	/// <summary>An inactive enemy body 10 m ahead of the squad, with its sight and the given scripts.</summary>
	static GameObject Monster(params System.Type[] types)
	{
		GameObject monster = new GameObject("Monster");
		// The monster starts inactive so that callers can set fields, the rotation or a model
		// before its scripts start. Each caller activates it afterwards.
		monster.SetActive(false);
		// It stands 10 m ahead along z of a squad leader spawned at the origin.
		monster.transform.position = new Vector3(0, 0, 10);
		monster.AddComponent<Rigidbody>();
		monster.AddComponent<SphereCollider>();
		monster.AddComponent<CanBeShotByPlayer>();
		foreach (System.Type type in types)
		{
			monster.AddComponent(type);
		}
		Child(monster, "Sight").AddComponent<EnemySight>();
		return monster;
	}

	/// <summary>A pickup's trigger the given distance ahead of the squad.</summary>
	static GameObject Pickup(System.Type type, float distance)
	{
		GameObject pickup = new GameObject(type.Name);
		pickup.transform.position = new Vector3(0, 0, distance);
		// The collider is a trigger. Tests collect a pickup by moving the collector onto the
		// pickup's position and stepping.
		pickup.AddComponent<SphereCollider>().isTrigger = true;
		pickup.AddComponent(type);
		return pickup;
	}

	/// <summary>The HUD's popup messages; returns the secondary message's label of the kind.</summary>
	static UILabel Popup(string kind)
	{
		GameObject popup = new GameObject("Popup");
		// The popup stays inactive until all three message displays exist. Only then is
		// HudWidget_PopupMessage added and the popup activated.
		popup.SetActive(false);
		foreach (string display in new[] { "CODE_PrimaryMessage", "CODE_SecondaryMessage", "CODE_TertiaryMessage" })
		{
			GameObject root = Child(popup, display);
			PlayMakerFSM fsm = root.AddComponent<PlayMakerFSM>();
			fsm.AddState("Waiting");
			fsm.AddState("Showing");
			// Each display's FSM goes from Waiting to Showing on ON_MESSAGE and returns to Waiting
			// when it finishes.
			fsm.AddTransition("Waiting", "ON_MESSAGE", "Showing");
			fsm.AddTransition("Showing", "FINISHED", "Waiting");
			GameObject states = Child(root, "States");
			states.AddComponent<SimpleStateMachine>();
			Child(states, "POSITIVE").AddComponent<UILabel>();
			Child(states, "NEGATIVE").AddComponent<UILabel>();
		}
		popup.AddComponent<HudWidget_PopupMessage>();
		popup.SetActive(true);
		// For example, kind "POSITIVE" gives CODE_SecondaryMessage/States/POSITIVE. Tests reach
		// the NEGATIVE label through this label's parent.
		return popup.transform.Find("CODE_SecondaryMessage/States/" + kind).GetComponent<UILabel>();
	}

	/// <summary>A loaded mission's screen flow over the squad and the key controls; returns the named inactive screen.</summary>
	static GameObject MissionFlow(string screen)
	{
		FlowController.Instance().LoadMission();
		Engine.Step();
		// The LevelBootup15 found after loading is destroyed, so the level is built only by the
		// Mission and Squad(1) calls that follow.
		Object.DestroyImmediate(Object.FindObjectOfType(typeof(LevelBootup15)));
		Mission().AddComponent<TimeScaleController>();
		Make<PickupController>();
		Squad(1);
		Controls();
		Child(FEScreenManager.Instance().gameObject, "HudScreen");
		// HudScreen and the named screen are added under the FEScreenManager. The named screen
		// starts inactive, and the tests check that flow events show and hide it.
		GameObject found = Child(FEScreenManager.Instance().gameObject, screen);
		found.SetActive(false);
		return found;
	}

	/// <summary>PlayMaker's bool test, as the gun FSM uses it to follow its variables.</summary>
	class BoolTest : FsmStateAction
	{
		public string m_name;
		public bool m_value = true;
		public string m_event;

		public override void OnUpdate()
		{
			// On each update, m_event is sent when the named FSM bool equals m_value. m_value is
			// true by default; with false, the event fires once the bool clears, as the "LOWER"
			// test does.
			if (Fsm.GetFsmBool(m_name).Value == m_value)
			{
				Fsm.Event(m_event);
			}
		}
	}

	[Fact]
	public void SquadSpawnsFromRosterSoldiersWithTheirGuns()
	{
		Mission();
		LocalSoldierController squad = Squad(2);

		Assert.Equal(2, squad.GetNumSoldiers());
		PlayerGunManager guns = squad.GetManagedSoldier(0).gunManager;
		// Gun slot 0 holds the first entry of g_guns, with a full magazine of 30.
		Assert.Equal("MP5", guns.GetEquipmentID(0));
		Assert.Equal(30, guns.GetAmmo(0));
		Assert.Equal(4, squad.GetNumGrenades());
	}

	[Fact]
	public void KeysMoveTheLeaderAndTheSquadFollows()
	{
		Mission();
		LocalSoldierController squad = Squad(2);
		Controls();

		Engine.SetKey(KeyCode.W, true);
		// W is held for 60 frames. From the origin, the leader must pass z = 5, and the second
		// soldier must trail within 1 to 8 m of him.
		Engine.Step(60);

		Vector3 leader = squad.GetSoldier(0).transform.position;
		Assert.True(leader.z > 5.0f);
		Assert.InRange((squad.GetSoldier(1).transform.position - leader).magnitude, 1.0f, 8.0f);
	}

	[Fact]
	public void DeadLeaderIsReplacedAndOfferedForReviveWhichBringsHimBack()
	{
		Mission();
		LocalSoldierController squad = Squad(2);
		GameObject reviveButton = Hud();
		LocalPlayer first = squad.GetSoldier(0);

		// 5.0 damage kills the leader outright, and the next check expects slot 0 to hold a
		// different soldier.
		first.GetComponent<CanBeAttackedByEnemy>().Damage(first.transform.position, Vector3.forward, null, 5.0f);
		Engine.Step();

		Assert.NotSame(first, squad.GetSoldier(0));
		Assert.True(first.GetSoldierData().IsDead());
		Assert.True(HUDPanelController.Instance().IsRevivalPanelShowing());
		// Time stays at 0 while the revive panel shows, and the panel's name label holds the dead
		// soldier's name.
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal("Soldier0", reviveButton.transform.parent.Find("SoldierNameLabel").GetComponent<UILabel>().text);

		UICamera.HostClick(reviveButton);
		Engine.Step();

		Assert.False(HUDPanelController.Instance().IsRevivalPanelShowing());
		Assert.False(first.GetSoldierData().IsDead());
		// Once revived, the soldier is back at full health (1.0) and both soldiers count as alive.
		Assert.Equal(1.0f, first.GetComponent<Health>().GetHealth());
		Assert.Equal(2, squad.GetNumAliveSoldiers());
	}

	[Fact]
	public void ZombieSpotsChasesAndAttacksTheSquad()
	{
		GameObject mission = Mission();
		mission.AddComponent<EnemyUpdateController>();
		mission.AddComponent<ZombieEnemyController>();
		LocalSoldierController squad = Squad(1);
		GameObject zombie = Monster(typeof(CharacterSteering), typeof(Enemy), typeof(ZombieEnemy));
		zombie.SetActive(true);

		// The zombie starts at z = 10. Within 150 frames it must come closer than z = 3 and hurt
		// the soldier at the origin.
		Engine.Step(150);

		Assert.True(zombie.transform.position.z < 3.0f);
		Assert.True(squad.GetSoldierHealth(0).GetHealth() < 1.0f);
	}

	[Fact]
	public void AmmoPickupRefillsTheSquadAndShowsAMessage()
	{
		Mission();
		PlayerGunManager guns = Squad(2).GetManagedSoldier(0).gunManager;
		guns.gameObject.AddComponent<CanPickup>();
		UILabel message = Popup("POSITIVE");
		GameObject pickup = Pickup(typeof(AmmoPickup), 3);
		// This step comes before the move, so the pickup's trigger is in place before the soldier
		// reaches it.
		Engine.Step();

		guns.transform.position = pickup.transform.position;
		Engine.Step(2);

		Assert.False(pickup.activeSelf);
		// Other tests read 180 as the starting spare ammo. Adding three magazines of 30 gives 180
		// + 90 = 270.
		Assert.Equal(180 + 3 * 30, guns.GetSpareAmmo(0));
		Assert.Equal("TEXT_Hud_Msg_Pickup_AmmoCollected", message.text);
	}

	[Fact]
	public void LeaderShootsAnEnemyWithTheMouseAndReloadsAndSwitchesGun()
	{
		// This test boots the game flow instead of calling Mission, and then builds only the
		// mission scene's objects and prefabs.
		FlowController.Instance().BootGame();
		Engine.Step(3);
		MissionScene();
		PlayerGunManager guns = Squad(1).GetManagedSoldier(0).gunManager;
		Camera camera = Controls();
		Health enemy = Target(new Vector3(0, 0, 12));

		// The mouse is put over the target 12 m ahead, and the button is held for 30 frames.
		Engine.SetMousePosition(camera.WorldToScreenPoint(enemy.transform.position));
		Engine.SetKey(KeyCode.Mouse0, true);
		Engine.Step(30);
		Engine.SetKey(KeyCode.Mouse0, false);
		Engine.Step(5);

		Assert.True(enemy.GetHealth() < 1.0f);
		int ammo = guns.GetAmmo(0);
		// Some rounds are spent but not the whole magazine. Spare ammo stays at 180 until a
		// reload.
		Assert.InRange(ammo, 1, 29);
		Assert.Equal(180, guns.GetSpareAmmo(0));

		Engine.PressKey(KeyCode.R);
		Engine.Step(3);
		// Three frames after R, the magazine is still unchanged, because the reload takes longer.
		Assert.Equal(ammo, guns.GetAmmo(0));
		Engine.Step(15);
		Assert.Equal(30, guns.GetAmmo(0));
		// After the reload, the spare ammo has paid for the spent rounds. For example, with 20
		// left, the reload takes 10 and leaves 170 spare.
		Assert.Equal(180 - (30 - ammo), guns.GetSpareAmmo(0));

		Engine.PressKey(KeyCode.Alpha2);
		Engine.Step();
		// Alpha2 selects gun index 1.
		Assert.Equal(1, guns.GetArmedIndex());
	}

	[Fact]
	public void CameraCutsToAnObjectWithTimePausedAndBackToTheSquad()
	{
		GameObject mission = Mission();
		mission.AddComponent<EnemyUpdateController>();
		mission.AddComponent<TimeScaleController>();
		Make<PlayerCamera>().m_localeOverrides = new PlayerCamera.LocaleOverrides[0];
		ViewObjectCamera view = Make<ViewObjectCamera>();
		Transform camera = Controls().transform;
		Squad(1);
		Engine.Step(40);
		// After 40 frames, the mission camera sits exactly where PlayerCamera is.
		Assert.Equal(PlayerCamera.Instance().transform.position, camera.position);

		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(30, 0, 30);
		// The crate is at (30, 0, 30). Within 45 frames, the camera must move to the view camera
		// and come within 30 m of the crate, with time paused.
		view.ViewObject(crate);
		Engine.Step(45);

		Assert.True(view.IsViewingObject());
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal(view.transform.position, camera.position);
		Assert.True((camera.position - crate.transform.position).magnitude < 30.0f);

		// After 90 more frames, the cut ends: time runs at 1 again and the camera is back on
		// PlayerCamera.
		Engine.Step(90);
		Assert.False(view.IsViewingObject());
		Assert.Equal(1.0f, Time.timeScale);
		Assert.Equal(PlayerCamera.Instance().transform.position, camera.position);
	}

	[Fact]
	public void GrenadeIsAimedWithTheKeyAndThrownAndItsBlastHurtsAnEnemy()
	{
		Mission();
		LocalSoldierController squad = Squad(1);
		Camera camera = Controls();
		GameObject enemy = new GameObject("Enemy");
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = new Vector3(1, 0, 10);
		enemy.AddComponent<SphereCollider>();
		// This enemy can only be hurt by an explosion; it cannot be shot.
		Health health = enemy.AddComponent<CanBeDamagedByExplosion>().GetComponent<Health>();

		// The aim point is 1.5 m up at z = 10, about 1 m from the enemy at (1, 0, 10).
		Engine.SetMousePosition(camera.WorldToScreenPoint(new Vector3(0, 1.5f, 10)));
		Engine.PressKey(KeyCode.Alpha4);
		Engine.Step(2);
		Assert.True(squad.GetSoldier(0).GetState().IsLaunchingGrenade());
		Assert.Equal(2, squad.GetNumGrenades());

		Engine.SetKey(KeyCode.Mouse0, true);
		Engine.Step(2);
		Engine.SetKey(KeyCode.Mouse0, false);
		Assert.False(squad.GetSoldier(0).GetState().IsLaunchingGrenade());
		Assert.Equal(1, squad.GetNumGrenades());
		// Right after the throw the enemy is unhurt. Its health drops only within the next 40
		// frames, when the grenade has landed and gone off.
		Assert.Equal(1.0f, health.GetHealth());

		Engine.Step(40);
		Assert.True(health.GetHealth() < 1.0f);
	}

	[Fact]
	public void TabHandsTheLeadToEachSoldierInTurn()
	{
		Mission();
		LocalSoldierController squad = Squad(3);
		Controls();
		LocalPlayer[] soldiers = { squad.GetSoldier(0), squad.GetSoldier(1), squad.GetSoldier(2) };

		// With three soldiers, each Tab passes the lead on in turn: to 1, then 2, then back to 0.
		// Both GetSoldier(0) and LocalPlayer.Instance() must report the new leader.
		foreach (int next in new[] { 1, 2, 0 })
		{
			Engine.PressKey(KeyCode.Tab);
			Engine.Step();
			Assert.Same(soldiers[next], squad.GetSoldier(0));
			Assert.Same(soldiers[next], LocalPlayer.Instance());
		}
	}

	[Fact]
	public void KillStreakRaisesTheXpMultiplierAndBanksBonusXpUntilTheLeaderIsHurt()
	{
		Mission();
		LocalSoldierController squad = Squad(2);
		UILabel message = Popup("POSITIVE");
		Make<StatsAndAchievements>();
		PlayerScore score = Make<PlayerScore>();
		LocalPlayer leader = squad.GetSoldier(0);
		leader.gameObject.AddComponent<CancelXpBonusOnHurtOrKilled>();

		// Eleven targets at the origin are each killed by 5.0 damage credited to the leader. Each
		// kill carries a RewardWhenKilled.
		for (int i = 0; i < 11; ++i)
		{
			Health enemy = Target(Vector3.zero);
			enemy.gameObject.AddComponent<RewardWhenKilled>();
			enemy.Damage(Vector3.zero, Vector3.up, leader.gameObject, 5.0f, true);
		}
		// 11 kills give 1100 XP, that is 100 per kill. The streak sets the multiplier to 0.1 and
		// banks 20 bonus XP.
		Assert.Equal(1100, leader.GetXpEarnt());
		Assert.Equal(0.1f, score.GetMultiplierValue());
		Assert.Equal(20, score.GetBonusXpTotal());
		Engine.Step();
		Assert.StartsWith("TEXT_Hud_Msg_X_Combo_Up_To_X", message.text);

		Engine.Step(100);
		// After 100 frames, the bank is paid to every soldier: the leader has 1100 + 20 = 1120,
		// the other soldier has 20, and the bank is empty.
		Assert.Equal(1120, leader.GetXpEarnt());
		Assert.Equal(20, squad.GetSoldier(1).GetXpEarnt());
		Assert.Equal(0, score.GetBonusXpTotal());

		// Even a small hit of 0.1 on the leader clears the multiplier through
		// CancelXpBonusOnHurtOrKilled. The NEGATIVE label then shows the combo as lost.
		leader.GetComponent<Health>().Damage(leader.transform.position, Vector3.up, null, 0.1f, false);
		Engine.Step();
		Assert.Equal(0.0f, score.GetMultiplierValue());
		Assert.Equal("TEXT_Hud_Msg_X_Combo_Lost", message.transform.parent.Find("NEGATIVE").GetComponent<UILabel>().text);
	}

	[Fact]
	public void BombSpotsChasesAndBlowsUpNextToTheSquad()
	{
		GameObject mission = Mission();
		mission.AddComponent<EnemyUpdateController>();
		mission.AddComponent<ExplosionPoolController>();
		LocalSoldierController squad = Squad(1);
		GameObject bomb = Monster(typeof(Enemy), typeof(BombEnemy));
		bomb.GetComponent<BombEnemy>().m_explosion = Engine.NewPrefab("Explosion");
		bomb.SetActive(true);

		// Within 200 frames, the bomb must be dead, within 3 m of the soldier, and the soldier
		// must be hurt.
		Engine.Step(200);

		Assert.True(bomb.GetComponent<Health>().IsDead());
		Assert.True((bomb.transform.position - squad.GetSoldier(0).transform.position).magnitude < 3.0f);
		Assert.True(squad.GetSoldierHealth(0).GetHealth() < 1.0f);
	}

	[Fact]
	public void CivilianWhoSeesASoldierFollowsHim()
	{
		Mission();
		Make<PlayerData15>();
		GameObject bar = Engine.NewPrefab("CivilianHealthBar");
		bar.AddComponent<HudWidget_FloatingHealthBar>();
		Engine.SetResource("Extraction15/UI/CivilianHealthBar", bar);
		GameObject body = new GameObject("Civilian");
		// The civilian stands 6 m ahead of the leader. Within 5 frames it must be following the
		// leader's transform.
		body.transform.position = new Vector3(0, 0, 6);
		foreach (System.Type type in new[] { typeof(Rigidbody), typeof(SphereCollider), typeof(CanBeAttackedByEnemy), typeof(CanOpenDoors), typeof(CharacterFollowObject), typeof(AutoUpdateCharacterSteering), typeof(Civilian) })
		{
			body.AddComponent(type);
		}
		body.GetComponent<CharacterFollowObject>().m_followObjectDistance = 2.5f;
		Civilian civilian = body.GetComponent<Civilian>();
		Make<CivilianController>();
		LocalPlayer leader = Squad(1).GetSoldier(0);
		Engine.Step(5);
		Assert.True(civilian.IsFollowing());
		Assert.Same(leader.transform, civilian.GetFollowObject());

		// The leader is moved to (15, 0, 0). With a follow distance of 2.5, the civilian must end
		// up between 1 and 5 m from him.
		leader.transform.position = new Vector3(15, 0, 0);
		Engine.Step(150);
		Assert.InRange((body.transform.position - leader.transform.position).magnitude, 1.0f, 5.0f);
	}

	[Fact]
	public void CreditsAndResearchPickupsCountForTheMissionAndResearchGivesTheSquadXp()
	{
		Mission();
		Make<PickupController>();
		Make<PlayerScore>();
		Make<CurrentMissionResults>();
		Make<MetaGameParams>();
		Make<PlayerData15>();
		UILabel message = Popup("POSITIVE");
		LocalSoldierController squad = Squad(2);
		LocalPlayer leader = squad.GetSoldier(0);
		leader.gameObject.AddComponent<CanPickup>();
		// The credits pickup is 5 m ahead and the research pickup is 10 m ahead, so each one is
		// reached by a separate move.
		GameObject credits = Pickup(typeof(CreditsPickup), 5);
		GameObject research = Pickup(typeof(IntelPickup), 10);
		Engine.Step();

		leader.transform.position = credits.transform.position;
		Engine.Step(2);
		Assert.False(credits.activeSelf);
		Assert.Equal(10, CurrentMissionResults.Instance().GetCreditsFromPickups());
		Assert.StartsWith("TEXT_Hud_Msg_Pickup_Credits", message.text);

		leader.transform.position = research.transform.position;
		Engine.Step(2);
		Assert.False(research.activeSelf);
		Assert.Equal(5, CurrentMissionResults.Instance().GetResearchPointsFromPickups());
		// Research pays XP to every soldier: 50 to the leader and 50 to the other soldier.
		Assert.Equal(50, leader.GetXpEarnt());
		Assert.Equal(50, squad.GetSoldier(1).GetXpEarnt());
		Assert.Equal("TEXT_Hud_Msg_Pickup_X_Research_Points", message.text);
		// Both pickups are taken, so none remain.
		Assert.Equal(0, PickupController.Instance().GetTotalPickupsRemaining());
	}

	[Fact]
	public void SquadMateShootsTheNearestEnemyItCanSeeOnItsOwn()
	{
		Mission();
		LocalSoldierController squad = Squad(2);
		Controls();
		// Soldier 1 stands at (2, 0, 0). The near target is 8 m ahead of him and the far one is 13
		// m behind, so only the near one must be picked and hurt.
		Health near = Target(new Vector3(2, 0, 8));
		Health far = Target(new Vector3(2, 0, -13));

		Engine.Step(60);

		Assert.Equal(near.transform.position, squad.GetSoldier(1).GetState().GetTargetPosition());
		Assert.True(near.GetHealth() < 1.0f);
		Assert.Equal(1.0f, far.GetHealth());
		// The leader has no input in this test, so he must not be trying to shoot.
		Assert.False(squad.GetSoldier(0).GetState().IsWantingToShoot());
	}

	[Fact]
	public void HudShowsTheSquadAndTheLeadersGunsAndFollowsALeaderChange()
	{
		Mission();
		LocalSoldierController squad = Squad(2);
		Controls();
		GameObject squadHud = new GameObject("SquadHud");
		squadHud.SetActive(false);
		// There are three HUD slots for two soldiers. The unused third slot must end up hidden.
		for (int i = 0; i < 3; ++i)
		{
			GameObject slot = Child(squadHud, "Soldier_" + i);
			Child(slot, "Name").AddComponent<UILabel>().gameObject.AddComponent<HudWidget_SoldierName>();
			Child(slot, "Health").AddComponent<UIProgressBar>().gameObject.AddComponent<HudWidget_SoldierHealthBar>();
		}
		squadHud.AddComponent<HudWidget_SoldierDataController>();
		squadHud.SetActive(true);
		GameObject gunHud = new GameObject("GunHud");
		gunHud.SetActive(false);
		PlayMakerFSM fsm = gunHud.AddComponent<PlayMakerFSM>();
		Child(gunHud, "Ammo").AddComponent<UILabel>().gameObject.AddComponent<HudWidget_GunAmmo>();
		gunHud.AddComponent<HudWidget_GunController>();
		gunHud.SetActive(true);
		// Soldier 1 loses half his health, so his bar must read 0.5 to two decimals.
		squad.GetSoldierHealth(1).Damage(Vector3.zero, Vector3.up, null, 0.5f, false);
		Engine.Step(30);

		Assert.Equal("Soldier0", squadHud.transform.Find("Soldier_0/Name").GetComponent<UILabel>().text);
		Assert.Equal("Soldier1", squadHud.transform.Find("Soldier_1/Name").GetComponent<UILabel>().text);
		Assert.Equal(0.5f, squadHud.transform.Find("Soldier_1/Health").GetComponent<UIProgressBar>().value, 2);
		Assert.False(squadHud.transform.Find("Soldier_2").gameObject.activeSelf);
		// The ammo label shows the magazine over the spare ammo, 30/180.
		Assert.Equal("30/180", gunHud.transform.Find("Ammo").GetComponent<UILabel>().text);

		Engine.PressKey(KeyCode.Tab);
		Engine.Step();
		Engine.PressKey(KeyCode.Alpha2);
		Engine.Step(2);
		// After Tab, Soldier1 leads and fills slot 0 of the squad HUD.
		Assert.Equal("Soldier1", squadHud.transform.Find("Soldier_0/Name").GetComponent<UILabel>().text);
		Assert.Equal(1, fsm.FsmVariables.FindFsmInt("weaponSelected").Value);
		Assert.Equal(0, squad.GetSoldier(1).GetGunManager().GetArmedIndex());
	}

	[Fact]
	public void DroneDropsItsSpecialWeaponsOnlyInARoomAndGoesBackToTheSquad()
	{
		Mission();
		WorldGridBlockSpec spec = Make<WorldGridBlockSpec>();
		// The room covers x from -5 to 4 and z from -5 to 9, which is 10 × 15 = 150 cells. (2, 0,
		// 6) and (-2, 0, 6) lie inside it, and (50, 0, 50) lies outside.
		for (int x = -5; x < 5; ++x)
		{
			for (int z = -5; z < 10; ++z)
			{
				spec.m_gridSpaceBlocks.Add(new Coords(x, z));
			}
		}
		WorldGridBlock room = spec.gameObject.AddComponent<WorldGridBlock>();
		room.m_spec = spec;
		WorldGrid.Instance().m_blocks.Add(room);
		WorldGrid.Instance().CreateSimplePath();
		Squad(1);
		Drone drone = Make<Drone>();
		drone.m_specialWeapons = new GameObject[2];
		foreach (DroneSpecialWeapon.eDeployType deploy in new[] { DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND, DroneSpecialWeapon.eDeployType.HOVER_OVER_POINT })
		{
			GameObject weapon = drone.m_specialWeapons[(int)deploy] = Engine.NewPrefab("Weapon" + deploy);
			weapon.AddComponent<DroneSpecialWeapon>().m_deployType = deploy;
		}
		Engine.Step(30);

		// A drop outside the room is refused. The drop inside is accepted, and the drone stays
		// busy until it has returned.
		Assert.False(drone.DropSpecialWeapon(1, new Vector3(50, 0, 50)));
		Assert.True(drone.DropSpecialWeapon(1, new Vector3(2, 0, 6)));
		Assert.Equal(1, drone.GetSpecialWeaponAmmo(1));
		Assert.False(drone.IsIdle());
		Engine.Step(60);
		Assert.True(drone.IsIdle());
		Assert.Equal(3, drone.GetTotalAmmo());

		Assert.True(drone.DropSpecialWeapon(2, new Vector3(-2, 0, 6)));
		Assert.True(drone.IsHoveringOverCustonPoint());
		DroneSpecialWeapon[] placed = Object.FindObjectsOfType(typeof(DroneSpecialWeapon)) as DroneSpecialWeapon[];
		Assert.Equal(2, placed.Length);
		foreach (DroneSpecialWeapon weapon in placed)
		{
			// Only the ground-placed weapon is kept active. The hovering one is deactivated, after
			// which the drone must be idle again within a frame.
			weapon.gameObject.SetActive(weapon.m_deployType == DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND);
		}
		Engine.Step();
		Assert.True(drone.IsIdle());
	}

	[Fact]
	public void BullTurnsWindsUpAndChargesIntoTheSquad()
	{
		GameObject mission = Mission();
		mission.AddComponent<EnemyUpdateController>();
		LocalSoldierController squad = Squad(1);
		GameObject bull = Monster(typeof(Enemy), typeof(BullEnemy));
		// The bull stands at (4, 0, 10), turned 180 degrees to face -z, so it is not facing the
		// soldier at the origin.
		bull.transform.position = new Vector3(4, 0, 10);
		bull.transform.rotation = Quaternion.Euler(0, 180, 0);
		Animator animator = Child(bull, "Model").AddComponent<Animator>();
		animator.gameObject.AddComponent<BullAnimator>();
		bull.SetActive(true);
		mission.AddComponent<BullEnemyController>();
		// The controller is added after the bull is active and must reparent it under the mission.
		Assert.Same(mission.transform, bull.transform.parent);

		Engine.Step(30);
		// A dot product above 0.99 means the bull faces the soldier within about 8 degrees. It
		// must still be standing still, and the soldier must be unhurt.
		Assert.True(Vector3.Dot(bull.transform.forward, (squad.GetSoldier(0).transform.position - bull.transform.position).normalized) > 0.99f);
		Assert.Equal(Vector3.zero, bull.rigidbody.velocity);
		Assert.Equal(1.0f, squad.GetSoldierHealth(0).GetHealth());

		Engine.Step(150);
		Assert.True(squad.GetSoldierHealth(0).GetHealth() < 1.0f);
		Assert.True((bull.transform.position - squad.GetSoldier(0).transform.position).magnitude < 4.0f);
	}

	[Fact]
	public void BlenderSpotsChasesAndDiesHittingTheSquad()
	{
		GameObject mission = Mission();
		mission.AddComponent<EnemyUpdateController>();
		mission.AddComponent<ExplosionPoolController>();
		LocalSoldierController squad = Squad(1);
		GameObject blender = Monster(typeof(Enemy), typeof(BlenderEnemy));
		blender.transform.rotation = Quaternion.Euler(0, 180, 0);
		blender.GetComponent<BlenderEnemy>().m_explosion = Engine.NewPrefab("Explosion");
		blender.SetActive(true);
		mission.AddComponent<BlenderEnemyController>();
		Assert.Same(mission.transform, blender.transform.parent);

		Engine.Step(30);
		// Within 30 frames, the blender has moved more than 1 m toward the squad from z = 10.
		// Within 150 more it must be gone and the soldier hurt.
		Assert.True(blender.transform.position.z < 9.0f);
		Engine.Step(150);
		Assert.False(blender.activeSelf);
		Assert.True(squad.GetSoldierHealth(0).GetHealth() < 1.0f);
	}

	[Fact]
	public void EscorteeFollowsTheSquadThenLeadsOffAndTakesLessDamageOnceHurt()
	{
		Mission();
		GameObject bar = Engine.NewPrefab("CivilianHealthBar");
		bar.AddComponent<HudWidget_FloatingHealthBar>();
		Engine.SetResource("Extraction15/UI/CivilianHealthBar", bar);
		GameObject body = new GameObject("Escortee");
		body.transform.position = new Vector3(0, 0, -3);
		foreach (System.Type type in new[] { typeof(Rigidbody), typeof(SphereCollider), typeof(CanBeAttackedByEnemy), typeof(CharacterFollowObject), typeof(AutoUpdateCharacterSteering), typeof(Escortee) })
		{
			body.AddComponent(type);
		}
		Escortee escortee = body.GetComponent<Escortee>();
		LocalPlayer leader = Squad(1).GetSoldier(0);
		escortee.Follow(leader.transform);

		leader.transform.position = new Vector3(15, 0, 0);
		Engine.Step(150);
		// The leader is moved to (15, 0, 0), and the escortee must follow to within 1.5 to 4 m of
		// him.
		Assert.InRange((body.transform.position - leader.transform.position).magnitude, 1.5f, 4.0f);

		escortee.Lead(new Vector3(15, 0, 20));
		Engine.Step(150);
		Assert.False(body.GetComponent<CharacterFollowObject>().IsFollowing());
		// While leading, it stops following and must reach within 2 m of (15, 0, 20).
		Assert.True((body.transform.position - new Vector3(15, 0, 20)).magnitude < 2.0f);

		CanBeAttackedByEnemy attackable = body.GetComponent<CanBeAttackedByEnemy>();
		attackable.Damage(body.transform.position, Vector3.up, null, 0.5f);
		attackable.Damage(body.transform.position, Vector3.up, null, 0.2f);
		// The first hit of 0.5 leaves 0.75. The second hit of 0.2 is scaled by Lerp(0.35, 0.5,
		// 0.75) = 0.4625, costing 0.0925 and leaving 0.6575, checked to three decimals.
		Assert.Equal(0.75f - 0.2f * Mathf.Lerp(0.35f, 0.5f, 0.75f), body.GetComponent<Health>().GetHealth(), 3);
	}

	[Fact]
	public void ShotBarrelExplodesAndKillsWhatIsNearIt()
	{
		GameObject mission = Mission();
		mission.AddComponent<ExplosionPoolController>();
		Make<StatsAndAchievements>();
		UILabel message = Popup("POSITIVE");
		LocalSoldierController squad = Squad(1);
		Camera camera = Controls();
		GameObject barrel = new GameObject("Barrel");
		barrel.SetActive(false);
		barrel.layer = LayerMask.NameToLayer("ShootableWorld");
		barrel.transform.position = new Vector3(0, 0, 12);
		barrel.AddComponent<SphereCollider>();
		// The barrel's damage scale of 10 lets the shots destroy it within 30 frames.
		barrel.AddComponent<CanBeShotByPlayer>().m_damageScale = 10.0f;
		ExplodingObject exploding = barrel.AddComponent<ExplodingObject>();
		exploding.m_activeModel = Child(barrel, "Active");
		exploding.m_destroyedModel = Child(barrel, "Destroyed");
		exploding.m_explosion = Engine.NewPrefab("Explosion");
		exploding.m_explosion.AddComponent<DeadlyExplosion>().m_damage = 2.0f;
		barrel.SetActive(true);
		// This target is about 2.8 m from the barrel, while the soldier is 12 m away. The
		// explosion must kill the target and leave the soldier at full health.
		Health near = Target(new Vector3(2, 0, 14));
		near.gameObject.AddComponent<CanBeDamagedByExplosion>();

		Engine.SetMousePosition(camera.WorldToScreenPoint(barrel.transform.position));
		Engine.SetKey(KeyCode.Mouse0, true);
		Engine.Step(30);

		Assert.True(barrel.GetComponent<Health>().IsDead());
		Assert.False(exploding.m_activeModel.activeSelf);
		Assert.True(exploding.m_destroyedModel.activeSelf);
		Assert.True(near.IsDead());
		Assert.Equal(1.0f, squad.GetSoldierHealth(0).GetHealth());
		Assert.StartsWith("TEXT_Hud_Msg_Explosive_Kill", message.text);
	}

	[Fact]
	public void KilledIntelCarrierDropsAResearchPickupTheLeaderCollects()
	{
		Mission();
		Make<PickupController>();
		Make<PlayerScore>();
		Make<CurrentMissionResults>();
		Make<MetaGameParams>();
		Make<PlayerData15>();
		Popup("POSITIVE");
		LocalPlayer leader = Squad(1).GetSoldier(0);
		GameObject intel = Engine.NewPrefab("ResearchPickup");
		intel.AddComponent<SphereCollider>().isTrigger = true;
		intel.AddComponent<IntelPickup>();
		Engine.SetResource("Extraction15/PickUps/ResearchPickup", intel);
		Health carrier = Target(new Vector3(0, 0, 8));
		Child(carrier.gameObject, "Mesh").AddComponent<MeshRenderer>();
		carrier.gameObject.AddComponent<DropIntelWhenKilled>();
		Engine.Step();
		// No drop exists before the kill.
		Assert.Null(GameObject.Find("IntelDrop Enemy"));

		carrier.Damage(carrier.transform.position, Vector3.up, leader.gameObject, 5.0f, true);
		Engine.Step();
		GameObject drop = GameObject.Find("IntelDrop Enemy");
		// After the kill, a drop named after the dead enemy appears at the carrier's position.
		// Collecting it gives 5 research points.
		Assert.Equal(carrier.transform.position, drop.transform.position);

		leader.transform.position = drop.transform.position;
		Engine.Step(2);
		Assert.False(drop.activeSelf);
		Assert.Equal(5, CurrentMissionResults.Instance().GetResearchPointsFromPickups());
		Assert.Equal(0, PickupController.Instance().GetTotalPickupsRemaining());
	}

	[Fact]
	public void PadStickMovesTheLeader()
	{
		Mission();
		LocalSoldierController squad = Squad(1);
		Make<InGameMap>();
		Controls(typeof(CompoundControlScheme));

		// Stick axis 1 at full deflection must move the leader more than 5 m along +x while z
		// stays within 1 m of 0.
		Engine.SetAxis("Joystick1Axis1", 1.0f);
		Engine.Step(60);

		Vector3 leader = squad.GetSoldier(0).transform.position;
		Assert.True(leader.x > 5.0f);
		Assert.InRange(leader.z, -1.0f, 1.0f);
	}

	[Fact]
	public void MapKeyOpensTheMapWithTimePausedAndClosesIt()
	{
		GameObject mapScreen = MissionFlow("MapScreen");
		mapScreen.AddComponent<HudWidget_InGameMap>();
		Make<InGameMap>().gameObject.AddComponent<InGameMapIcons>();
		Engine.Step();
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));

		// M moves the flow to the Map state, shows the map and pauses time. A second M returns to
		// Playing, hides the map screen and restores time.
		Engine.PressKey(KeyCode.M);
		Engine.Step();
		Assert.True(FEFlowController.Instance().IsAtState("Map"));
		Assert.True(InGameMap.Instance().IsShowing());
		Assert.Equal(0.0f, Time.timeScale);

		Engine.PressKey(KeyCode.M);
		Engine.Step();
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		Assert.False(mapScreen.activeSelf);
		Assert.False(InGameMap.Instance().IsShowing());
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void PauseButtonPausesTheMissionUntilBack()
	{
		GameObject pauseScreen = MissionFlow("PauseScreen");
		pauseScreen.AddComponent<SendFlowEventOnBackButton>().m_event = "ON_RESUMED";
		// Hud returns the revive button. Its parent is RevivePanel and that panel's parent is the
		// HUD root, where QuitDialog lives.
		GameObject quit = Hud().transform.parent.parent.Find("QuitDialog").gameObject;
		GameObject button = Make<OverlayPauseButton>().gameObject;
		Engine.Step();

		UICamera.HostClick(button);
		Engine.Step();
		Assert.True(FEFlowController.Instance().IsAtState("Paused"));
		Assert.True(pauseScreen.activeSelf);
		Assert.Equal(0.0f, Time.timeScale);

		// Escape on the pause screen sends ON_RESUMED and goes back to Playing. It must not open
		// the quit dialog.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(FEFlowController.Instance().IsAtState("Playing"));
		Assert.False(pauseScreen.activeSelf);
		Assert.False(quit.activeSelf);
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void BackKeyInAMissionAsksToQuitWithTimePausedAndYesSavesAndQuits()
	{
		Mission();
		Make<ExtractionData>();
		SaveGameManager saves = Make<SaveGameManager>();
		GameObject quit = Hud().transform.parent.parent.Find("QuitDialog").gameObject;
		Engine.Step();

		// During play, Escape opens the quit dialog with time paused. "No" closes it and restores
		// time.
		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.True(quit.activeSelf);
		Assert.Equal("TEXT_Confirm_Quit", quit.transform.Find("MessageLabel").GetComponent<UILabel>().text);
		Assert.Equal(0.0f, Time.timeScale);
		quit.SendMessage("OnNoClicked");
		Assert.False(quit.activeSelf);
		Assert.Equal(1.0f, Time.timeScale);

		Engine.PressKey(KeyCode.Escape);
		Engine.Step();
		quit.SendMessage("OnYesClicked");
		// Four frames after "Yes", a quit has been requested and one save slot exists.
		Engine.Step(4);
		Assert.True(Engine.QuitRequested);
		Assert.Equal(1, saves.GetNumSlots());
	}
}
