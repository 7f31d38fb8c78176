using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the game's scenes: the boot builds the data root, the globe and the services that the
/// boot and data scenes held, then moves between the story, front-end and mission scenes. Scene
/// loads clear what is not DontDestroyOnLoad; each scene's own script is created once it loads.
/// </summary>
public class FlowController : MonoBehaviour
{
	public enum eState
	{
		BOOT,
		PRE_MISSION_STORY,
		FRONTEND,
		MISSION,
		POST_MISSION_STORY
	}

	private const string FRONTEND_SCENE = "FrontEnd15";
	private const string MISSION_BOOT_SCENE = "MissionBoot15";
	private const string PRE_MISSION_STORY_SCENE = "PreMissionStory15";
	private const string POST_MISSION_STORY_SCENE = "PostMissionStory15";

	private static FlowController g_instance = null;

	private eState m_state = eState.BOOT;
	private string m_scene = null;
	private bool m_loading = false;

	/// <summary>
	/// Creates the flow controller on first use; it survives scene loads.
	/// </summary>
	public static FlowController Instance()
	{
		if (g_instance == null)
		{
			GameObject go = new GameObject("FlowController");
			DontDestroyOnLoad(go);
			g_instance = go.AddComponent<FlowController>();
		}
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public eState GetState()
	{
		return m_state;
	}

	/// <summary>
	/// Signals are registered before any Start runs. The first scene loads once the boot screen
	/// has gone, so that it can finish and turn input back on.
	/// </summary>
	public void BootGame()
	{
		SigslotSignals.RegisterAll();
		if (ExtractionData.Instance() == null)
		{
			CreateData();
		}
		if (Globe.Instance() == null)
		{
			CreateGlobe();
		}
		CreateServices();
		StartCoroutine(UpdateBoot());
	}

	/// <summary>
	/// The newest save is loaded after the data classes have started; without one the profile
	/// starts fresh. The tutorial comes first until it has been played.
	/// </summary>
	private IEnumerator UpdateBoot()
	{
		yield return 0;
		SaveGameManager saves = SaveGameManager.Instance();
		saves.Refresh();
		if (saves.GetNumSlots() == 0 || !saves.Load(saves.GetSlotDescriptorByIndex(0).m_uid))
		{
			ExtractionData.Instance().BroadcastMessage("Reset", SendMessageOptions.DontRequireReceiver);
		}
		while (FindObjectOfType(typeof(BootFrontend)) != null)
		{
			yield return 0;
		}
		if (PettyData.Instance().m_playedThroughTutorial)
		{
			LoadFrontEnd();
		}
		else
		{
			Load(eState.PRE_MISSION_STORY, PRE_MISSION_STORY_SCENE);
		}
	}

	/// <summary>
	/// False while another load is under way.
	/// </summary>
	public bool LoadMission()
	{
		return Load(eState.MISSION, MISSION_BOOT_SCENE);
	}

	/// <summary>
	/// A campaign starts when none has been started or the last one was quit.
	/// </summary>
	public void LoadFrontEnd()
	{
		if (GameStateDataController.Instance().GetMetaGameState() == GameStateDataController.eMetaGameState.NONE)
		{
			ExtractionData.Instance().StartCampaign();
		}
		Load(eState.FRONTEND, FRONTEND_SCENE);
	}

	/// <summary>
	/// As LoadFrontEnd, and a finished campaign is replaced by a new one.
	/// </summary>
	public void LoadMainMenu()
	{
		if (GameStateDataController.Instance().GetMetaGameState() == GameStateDataController.eMetaGameState.FINISHED)
		{
			ExtractionData.Instance().StartCampaign();
		}
		LoadFrontEnd();
	}

	public void LoadPostMissionStory()
	{
		Load(eState.POST_MISSION_STORY, POST_MISSION_STORY_SCENE);
	}

	private bool Load(eState state, string scene)
	{
		if (m_loading)
		{
			return false;
		}
		m_loading = true;
		m_scene = scene;
		m_state = state;
		// The globe's collider sits at the origin, so it is shown in the front end only.
		if (Globe.Instance() != null)
		{
			Globe.Instance().gameObject.SetActive(state == eState.FRONTEND);
		}
		Debug.Log("FlowController: " + state + ", loading " + scene);
		Application.LoadLevel(scene);
		return true;
	}

	/// <summary>
	/// Creates the loaded scene's script, as the scene held it, also when the scene is loaded again
	/// (a mission reloads its level after a squad wipe). An additive load (a mission's locale)
	/// leaves the loaded level as it was.
	/// </summary>
	void OnLevelWasLoaded(int levelIndex)
	{
		if (levelIndex != Application.loadedLevel || Application.loadedLevelName != m_scene)
		{
			return;
		}
		m_loading = false;
		if (m_state == eState.FRONTEND || m_state == eState.MISSION)
		{
			new GameObject("FEScreenManager", typeof(FEScreenManager));
			new GameObject("FEFlowController", typeof(FEFlowController));
		}
		switch (m_state)
		{
		case eState.MISSION:
			new GameObject("LevelBootup15").AddComponent<LevelBootup15>();
			break;
		case eState.FRONTEND:
			new GameObject("DialogManager").AddComponent<DialogManager>();
			new GameObject("FrontEndStateController").AddComponent<FrontEndStateController>();
			new GameObject("FEMusicManager").AddComponent<FEMusicManager>();
			break;
		case eState.PRE_MISSION_STORY:
			new GameObject("PreMissionStoryScreen").AddComponent<PreMissionStoryScreen>();
			break;
		case eState.POST_MISSION_STORY:
			new GameObject("PostMissionStoryScreen").AddComponent<PostMissionStoryScreen>();
			break;
		}
	}

	/// <summary>
	/// Each data class is its own child of the root, named after it, as the saves store each child
	/// in a table of its name; child order is load order. The globe data controllers share one
	/// child, as they look each other up, with the locations loaded before the towers.
	/// </summary>
	private static void CreateData()
	{
		GameObject root = new GameObject("ExtractionData");
		DontDestroyOnLoad(root);
		root.AddComponent<ExtractionData>();
		Transform parent = root.transform;
		AddChild<DifficultySettings>(parent);
		AddChild<MetaGameParams>(parent);
		AddChild<ResearchParams>(parent);
		AddChild<WarPointParams>(parent);
		AddChild<InventoryParams>(parent);
		AddChild<ZomberryParams>(parent);
		CreateCatalogue(AddChild<EquipmentDatabase>(parent));
		// Before any campaign (the tutorial) there is no stage to hand out credit and research
		// pickups.
		MissionSpecController missionSpecs = AddChild<MissionSpecController>(parent);
		CreateMissionSpecs(missionSpecs.transform);
		foreach (MissionSpec spec in missionSpecs.GetComponentsInChildren<MissionSpec>())
		{
			spec.m_allowCreditPickups = false;
			spec.m_allowResearchPickups = false;
		}
		GameObject globeData = AddChild<GlobeDataController>(parent).gameObject;
		globeData.AddComponent<OutbreakDataController>();
		globeData.AddComponent<TowerLocationDataController>();
		AddChild<PopulationNodeDataController>(parent);
		AddChild<InfectionNodeDataPool>(parent);
		AddChild<HelicopterDataController>(parent);
		AddChild<GlobeSideMissionDataController>(parent);
		CreateProtectionMissions(parent);
		CreateSoldierRoster(parent);
		AddChild<PlayerData15>(parent);
		AddChild<TimeData>(parent);
		CreateStage(AddChild<GameStateDataController>(parent));
		AddChild<InGameProgressionData>(parent);
		AddChild<CurrentMissionSetup>(parent).gameObject.AddComponent<LevelSpec>();
		AddChild<CurrentMissionResults>(parent);
		AddChild<PlayerLocationData>(parent);
		AddChild<PettyData>(parent);
		AddChild<MessageData>(parent);
		AddChild<StatsData>(parent);
		AddChild<ZomberryPot>(parent);
		AddChild<SpecialOfferData>(parent);
	}

	/// <summary>
	/// The protection mission controller reads its mission slots from its children as it wakes.
	/// A slot holds no authored data (each mission sets its rewards and hours), so there is one
	/// per mission that the stage allows at once (ProtectionMissionControl.m_maxNumActiveMissions).
	/// </summary>
	private static void CreateProtectionMissions(Transform parent)
	{
		GameObject go = new GameObject("GlobeProtectionMissionDataController");
		go.transform.parent = parent;
		for (int i = 0; i < 4; ++i)
		{
			AddChild<GlobeProtectionMissionData>(go.transform).gameObject.name = "ProtectionMission" + i;
		}
		go.AddComponent<GlobeProtectionMissionDataController>();
	}

	/// <summary>
	/// The stage prefab that GameStateDataController copies for each campaign: an inactive object
	/// under it, so its controllers never wake, holding each stage controller as a named child
	/// (the pressure director with the potential outbreak control it looks up on itself) and one
	/// mission spec per mode. The director needs one set of meteor params: the last set serves
	/// every later meteor.
	/// </summary>
	private static void CreateStage(GameStateDataController gameState)
	{
		GameObject stage = new GameObject("Stage");
		stage.SetActive(false);
		stage.transform.parent = gameState.transform;
		Transform parent = stage.transform;
		AddChild<GlobalOutbreakState>(parent);
		AddChild<SideMissionControl>(parent);
		AddChild<ProtectionMissionControl>(parent);
		AddChild<MissionPickupControl>(parent);
		OutbreakPressureControl pressure = AddChild<OutbreakPressureControl>(parent);
		pressure.m_meteorParams = new OutbreakPressureControl.MeteorParams[] { new OutbreakPressureControl.MeteorParams() };
		pressure.gameObject.AddComponent<PotentialOutbreakControl>();
		AddChild<LocationOutbreakLevelControl>(parent);
		AddChild<StageStartPotentialOutbreak>(parent);
		CreateMissionSpecs(parent);
		gameState.m_stages = new GameObject[] { stage };
	}

	/// <summary>
	/// One mission spec per mode, named after it, as the data scene and the stage prefab hold them.
	/// </summary>
	private static void CreateMissionSpecs(Transform parent)
	{
		foreach (eMode mode in System.Enum.GetValues(typeof(eMode)))
		{
			MissionSpec spec = AddChild<MissionSpec>(parent);
			spec.gameObject.name = "MissionSpec" + mode;
			spec.m_mode = mode;
			if (mode == eMode.REINFORCEMENT)
			{
				spec.gameObject.AddComponent<ReinforcementModeSpec>();
			}
		}
	}

	/// <summary>
	/// The catalogue that the data scene held, with each item that the code looks up by name: the
	/// guns (each an Equipment with its GunStats, its accuracy stats and one EquipmentStat child per
	/// gun stat, named after it; the Ammo stat's value is the clip size), the grenade that every
	/// soldier carries, the outpost tower and the helicopter. They join the database in their Start.
	/// The tower's and the helicopter's data prefabs sit under an inactive holder, so they never wake.
	/// </summary>
	private static void CreateCatalogue(EquipmentDatabase database)
	{
		string[] names = { "MP5", "G18", "Fallback", "M60", "SPAS12", "M4A1", "MiniUzi" };
		Equipment.eType[] types = { Equipment.eType.PRIMARY, Equipment.eType.SECONDARY, Equipment.eType.FALLBACK_GUN,
			Equipment.eType.PRIMARY, Equipment.eType.SECONDARY, Equipment.eType.PRIMARY, Equipment.eType.SECONDARY };
		for (int i = 0; i < names.Length; ++i)
		{
			Equipment gun = AddEquipment(database, names[i], types[i]);
			for (int stat = 0; stat < (int)GunStats.eStat.NUM_STATS; ++stat)
			{
				AddChild<EquipmentStat>(gun.transform).gameObject.name = ((GunStats.eStat)stat).ToString();
			}
			GunStats gunStats = gun.gameObject.AddComponent<GunStats>();
			gunStats.m_primaryWeapon = (types[i] == Equipment.eType.PRIMARY);
			gunStats.GetStat(GunStats.eStat.Ammo).m_displayStatPerLevel = new float[] { gunStats.m_clipSizeUpgrades[0] };
			gun.gameObject.AddComponent<AutomaticGunAccuracyStats>();
		}
		AddEquipment(database, "StandardGrenade", Equipment.eType.OTHER);

		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		holder.transform.parent = database.transform;
		TowerEquipment outpost = AddEquipment(database, "OutpostTower", Equipment.eType.TOWER).gameObject.AddComponent<TowerEquipment>();
		outpost.m_towerType = TowerEquipment.eTowerType.OUTPOST;
		outpost.m_towerDataPrefab = AddChild<GlobeTowerData>(holder.transform).gameObject;
		outpost.m_towerDataPrefab.AddComponent<GlobeOutPostTowerData>();
		HelicopterEquipment helicopter = AddEquipment(database, "JetRanger", Equipment.eType.HELICOPTER).gameObject.AddComponent<HelicopterEquipment>();
		helicopter.m_helicopterDataPrefab = AddChild<HelicopterData>(holder.transform).gameObject;
	}

	private static Equipment AddEquipment(EquipmentDatabase database, string name, Equipment.eType type)
	{
		Equipment equipment = AddChild<Equipment>(database.transform);
		equipment.gameObject.name = name;
		equipment.m_type = type;
		equipment.m_unlockFromStart = true;
		return equipment;
	}

	/// <summary>
	/// The roster wakes once its soldier prefab is set: an object with SoldierData and one
	/// SoldierStat child per stat, named after it, kept under an inactive holder so that it never
	/// wakes while its copies do. Every stat needs an XP cost curve: one plain curve serves them all.
	/// </summary>
	private static void CreateSoldierRoster(Transform parent)
	{
		GameObject go = new GameObject("SoldierRoster");
		go.SetActive(false);
		go.transform.parent = parent;
		SoldierRoster roster = go.AddComponent<SoldierRoster>();
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		holder.transform.parent = go.transform;
		SoldierData soldier = AddChild<SoldierData>(holder.transform);
		for (int i = 0; i < (int)eSoldierStat.MAX; ++i)
		{
			SoldierStat stat = AddChild<SoldierStat>(soldier.transform);
			stat.m_type = (eSoldierStat)i;
			stat.gameObject.name = stat.m_type.ToString();
		}
		roster.m_soldierPrefab = soldier.gameObject;
		roster.m_xpCostCurves = new NormalisedAnimationCurve[] { new NormalisedAnimationCurve() };
		go.SetActive(true);
	}

	/// <summary>
	/// The globe survives scene loads with its camera and lens flare as children.
	/// </summary>
	private static void CreateGlobe()
	{
		GameObject globe = new GameObject("Globe");
		DontDestroyOnLoad(globe);
		globe.AddComponent<SphereCollider>();
		globe.AddComponent<Globe>();
		new GameObject("ProFlareSetup").transform.parent = globe.transform;
		GameObject camera = new GameObject("GlobeCamera");
		camera.transform.parent = globe.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		globe.AddComponent<GlobeController>();
	}

	private static void CreateServices()
	{
		GameObject services = new GameObject("Services");
		DontDestroyOnLoad(services);
		Transform parent = services.transform;
		AddChild<QualitySettingsManager>(parent);
		AddChild<TimeScaleController>(parent);
		AddChild<AnalyticsTracker>(parent);
		AddChild<ProfileManager>(parent);
		AddChild<SaveGameManager>(parent);
		AddChild<PlayerPreferences>(parent);
		CreateMusic(parent);
		AddChild<GeneralAudioManager>(parent);
		AddChild<FETimeManager>(parent);
		AddChild<StatsAndAchievements>(parent);
		AddChild<SteamLeaderboards>(parent);
		AddChild<LeaderboardWorker>(parent);
		AddChild<NotificationManager>(parent);
	}

	/// <summary>
	/// The music manager plays its clips from its first frame; each clip field, art that the scene
	/// set, gets a blank placeholder before it wakes.
	/// </summary>
	private static void CreateMusic(Transform parent)
	{
		GameObject go = new GameObject("MusicManager");
		go.SetActive(false);
		go.transform.parent = parent;
		MusicManager music = go.AddComponent<MusicManager>();
		foreach (FieldInfo field in typeof(MusicManager).GetFields())
		{
			if (field.FieldType == typeof(AudioClip))
			{
				AudioClip clip = new AudioClip();
				clip.name = field.Name;
				field.SetValue(music, clip);
			}
		}
		go.SetActive(true);
	}

	private static T AddChild<T>(Transform parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}
}
