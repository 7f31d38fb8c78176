/*
 * Boots a mission level from a coroutine Start. It creates object pools and the audio manager,
 * loads the mission's locale scene additively and waits over frames for a LevelCreator and a ready
 * WorldGrid. It then spawns the squad at the first player spawn point and sets up time of day, the
 * camera rig, pickups, the mode component and the HUD. Other code polls IsReady through the static
 * instance, which turns true only after the last step. The squad spawn depends on the WorldGrid's
 * spawn blocks, so it has to come after the wait.
 */
using UnityEngine;
using System.Xml.Schema;
using System.Collections;

public class LevelBootup15 : MonoBehaviour
{
    private bool m_isReady;

    /// <summary>
    /// Set in Awake so Instance works before Start begins, and a later LevelBootup15 to wake
    /// overwrites it.
    /// </summary>
    private static LevelBootup15 g_instance = null;
    public static LevelBootup15 Instance()
    {
        return g_instance;
    }

    public bool IsReady()
    {
        return m_isReady;
    }

    void Awake()
    {
        g_instance = this;
    }

    private IEnumerator Start()
    {
        // Cleared first so pollers see false through every yield that follows.
        m_isReady = false;

        // set up object pools
        GameObject poolGO = new GameObject("GameObjectPools");
        GameObjectPoolController poolController = poolGO.AddComponent<GameObjectPoolController>();
        poolGO.AddComponent<ExplosionPoolController>();
        poolGO.AddComponent<SharedObjectPoolController>();


        // load the audio manager first
        GameObject audioManagerPrefab = Resources.Load("Gameplay/AudioManager", typeof(GameObject)) as GameObject;
        Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity);

        // audio listener
        if (FindObjectOfType(typeof(AudioListener)) == null)
        {
            // A listener is added only when the scene has none yet, so no second listener is
            // created.
            GameObject audioListener = new GameObject("AudioListener");
            audioListener.AddComponent(typeof(AudioListener));
        }

        CurrentMissionSetup setup = CurrentMissionSetup.Instance();
        LevelSpec levelSpec = setup.GetLevelSpec();

        // load level
        float starttime = Time.realtimeSinceStartup;
        Debug.Log("Loading locale " + levelSpec.m_localeName);
        // An additive load keeps this object and the ones created above alive, and yielding the
        // AsyncOperation resumes the coroutine once the scene has loaded.
        yield return Application.LoadLevelAdditiveAsync(levelSpec.m_localeName);

        // wait until environment is ready.
        Debug.Log("Finished Loading locale in " + (Time.realtimeSinceStartup - starttime));
        starttime = Time.realtimeSinceStartup;


        // The LevelCreator may not be found right after the load, so the loop below polls once a
        // frame until it appears.
        LevelCreator levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;

        // required to get level variables
        while (levelSetup == null)
        {
            yield return 0;
            levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
        }

        // Waits one frame per check until the WorldGrid singleton exists and reports ready. There
        // is no timeout, so if the grid never becomes ready, IsReady stays false.
        while (WorldGrid.Instance() == null || WorldGrid.Instance().IsReady() == false)
            yield return 0;

        Debug.Log("Finished creating level in " + (Time.realtimeSinceStartup - starttime));
        starttime = Time.realtimeSinceStartup;

        // level setup is only required to set up variables. can be destroyed now.
        Destroy(levelSetup.gameObject);


        // get spawn location
        WorldGrid worldGrid = WorldGrid.Instance();
        // Uses the first spawn block and its first PlayerSpawnPoint, and y is forced to 0 so the
        // squad starts at height 0 whatever the marker's height.
        PlayerSpawnPoint[] spawnPoints = worldGrid.m_playerSpawnBlocks[0].GetComponentsInChildren<PlayerSpawnPoint>();
        Vector3 spawnPosition = spawnPoints[0].transform.position;
        spawnPosition.y = 0;
        Quaternion spawnRotation = spawnPoints[0].transform.rotation;

        CreateSoldiers(setup, spawnPosition, spawnRotation);

        // Time of day is optional and is skipped when no TimeOfDaySetup instance exists.
        if (TimeOfDaySetup.Instance() != null)
            TimeOfDaySetup.Instance().Init(setup.GetTimeOfDay());

        // load cameraman and camera
        if (InGameCamera.Instance() == null)
        {
            string inGameCameraFilename = "Gameplay/InGameCamera";

            GameObject inGameCameraPrefab = Resources.Load(inGameCameraFilename, typeof(GameObject)) as GameObject;
            Instantiate(inGameCameraPrefab, Vector3.zero, Quaternion.identity);
        }
        else
        {
            // An existing camera is reset to the origin with identity local rotation instead of
            // being created again.
            Transform camTransform = InGameCamera.Instance().transform;
            camTransform.position = Vector3.zero;
            camTransform.localRotation = Quaternion.identity;
        }

        string camManFilename = "Gameplay/CameraManager_iphone";
        GameObject cameraManagerPrefab = Resources.Load(camManFilename, typeof(GameObject)) as GameObject;
        GameObject cameraManager = Instantiate(cameraManagerPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        // The camera from either branch is parented under the new camera manager and only then
        // initialised.
        InGameCamera.Instance().transform.parent = cameraManager.transform;

        InGameCamera.Instance().Init();

        GameObject cameraPrefab = Resources.Load("Gameplay/PlayerCamera", typeof(GameObject)) as GameObject;
        Instantiate(cameraPrefab, Vector3.zero, Quaternion.identity);

        GameObject pickupControllerPrefab = Resources.Load("Gameplay/PickupController", typeof(GameObject)) as GameObject;
        Instantiate(pickupControllerPrefab, Vector3.zero, Quaternion.identity);

        // Waits one frame so the objects instantiated above have run Start before the mode
        // component is added.
        yield return 0;

        // add game mode script
        eMode mode = setup.GetMode();

        // Adds one mode component for each of the six listed eMode values, and any other value
        // adds none.
        if (mode == eMode.RESCUE)
            gameObject.AddComponent<SearchAndRescueMode>();
        else if (mode == eMode.ESCORT)
            gameObject.AddComponent<EscortMode>();
        else if (mode == eMode.REPAIR)
            gameObject.AddComponent<SearchAndRepairMode>();
        else if (mode == eMode.EXTERMINATE)
            gameObject.AddComponent<ExterminateMode>();
        else if (mode == eMode.REINFORCEMENT)
            gameObject.AddComponent<ReinforcementMode>();
        else if (mode == eMode.TUTORIAL)
            gameObject.AddComponent<TutorialMode>();

        string hudName;
        // UseNewHUD picks between the HUD_PC_3D and HUD15 prefabs under Extraction15/UI/.
        hudName = setup.UseNewHUD ? "HUD_PC_3D" : "HUD15";
        GameObject hudPrefab = Resources.Load("Extraction15/UI/" + hudName, typeof(GameObject)) as GameObject;
        Instantiate(hudPrefab, Vector3.zero, Quaternion.identity);


        // Frees assets no longer referenced after loading, then marks the boot complete for
        // IsReady pollers.
        Resources.UnloadUnusedAssets();
        m_isReady = true;
    }


    /// <summary>
    /// Builds the squad under one LocalPlayerController instance. Every soldier starts at the same
    /// spawn position and rotation, is parented to the controller object, gets its SoldierData and
    /// is added in list order, and SetLeader(0) is called once all are added.
    /// </summary>
    private void CreateSoldiers(CurrentMissionSetup setup, Vector3 spawnPosition, Quaternion spawnRotation)
    { 
        // create soldiers
        GameObject soldierCreatorPrefab = Resources.Load("Gameplay/SoldierCreator", typeof(GameObject)) as GameObject;

        // The prefab is never instantiated, and only its SoldierCreator component is read and used
        // to create the soldiers.
        SoldierCreator creator = soldierCreatorPrefab.GetComponent<SoldierCreator>();

        GameObject controllerPrefab = Resources.Load("Extraction15/Management/LocalPlayerController", typeof(GameObject)) as GameObject;
        GameObject controllerGO = Instantiate(controllerPrefab) as GameObject;
        LocalSoldierController controller = controllerGO.GetComponent<LocalSoldierController>();

        float[] maxStats = new float[5]; // We take the max stat out of the 4 soldiers to normalise the stats so we can use them in the AI + drone.
        // For each of the five stat slots, cast to eSoldierStat, the loop keeps the highest
        // normalised value across all soldiers, so values of 0.4, 0.7 and 0.5 give 0.7. With no
        // soldiers, every slot stays 0.
        for (int s = 0; s < maxStats.Length; ++s)
        {
            maxStats[s] = 0;
            for (int si = 0; si < setup.GetNumSoldiers(); ++si)
            {
                SoldierData data = setup.GetSoldier(si);
                maxStats[s] = Mathf.Max(maxStats[s], data.GetNormalisedStat((eSoldierStat)s));
            }
        }

        for (int i = 0; i < setup.GetNumSoldiers(); ++i)
        {
            SoldierData data = setup.GetSoldier(i);
            GameObject newSoldier = creator.CreateSoldier(data, spawnPosition, spawnRotation, maxStats);
            newSoldier.transform.parent = controllerGO.transform;
            LocalPlayer localPlayer = newSoldier.GetComponent<LocalPlayer>();
            localPlayer.SetData(data);

            controller.AddSoldier(newSoldier.GetComponent<LocalPlayer>());
        }
        controller.SetLeader(0);
        
        // The drone is placed 30 units along x and z and 15 units above the squad's spawn point.
        GameObject dronePrefab = Resources.Load("SpecialWeapons/Drone", typeof(GameObject)) as GameObject;
        Instantiate(dronePrefab, spawnPosition + new Vector3(30.0f, 15.0f, 30.0f), Quaternion.identity);
    }
}
