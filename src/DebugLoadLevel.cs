/*
 * Debug scene that sets up and launches a mission without the normal front end. Awake loads the
 * ExtractionData scene additively if it isn't there yet. Start waits for it, turns off profile and
 * save-game saving, and can start the level at once. Otherwise an immediate-mode menu picks
 * locale, mode, time of day and the sliders until Start Level is pressed. StartLevel builds a
 * fresh roster of armed soldiers, configures the mission singletons and hands off to the flow
 * controller.
 */
using System.Collections;
using UnityEngine;

public class DebugLoadLevel : MonoBehaviour 
{
	public Texture m_backgroundTexture;
	
	public int m_numSoldiers = 1;
	public int m_soldierLevel;
	
	public eLocale m_locale = eLocale.FAVELA;
	public eMode m_mode = eMode.EXTERMINATE;
	public eTimeOfDay m_time = eTimeOfDay.DAY;
	
	public bool m_autoStartLevel = false;
	public bool m_quitLevelOnceLoaded = false;
	
	public float m_difficultyLevel = 1.0f;
	
	/// <summary>
	/// Parallel tables indexed by m_selectedGunConfiguration: entry i of each array names the
	/// primary and secondary gun of one loadout.
	/// </summary>
	public string[] m_characterLevelToPrimary = new string[5];
	public string[] m_characterLevelToSecondary = new string[5];
	
	public int m_selectedGunConfiguration = 0;
	
	public float m_progression = 1.0f;
	
	public float m_infectionLevel = 0.0f;
	
	public int m_stageIndex = 0;
	
	public bool m_useNewResults = true;
	
	/// <summary>
	/// Set by StartLevel so that OnGUI stops drawing the menu, and so Start Level can't be pressed
	/// again, once launching has begun.
	/// </summary>
	bool m_levelStarted = false;

	private string[] m_missionNames;
	
	void Awake()
	{
		if( ExtractionData.Instance() == null )
		{
			// Additive loading keeps this scene alive while the data scene is merged in.
			Application.LoadLevelAdditive( "ExtractionData15" );
		}
		m_levelStarted = false;
	}
	
	IEnumerator Start()
	{
		// Waits five frames first, then keeps polling until the data singleton from the additive
		// load exists.
		yield return 0; yield return 0; yield return 0; yield return 0; yield return 0;
		while (ExtractionData.Instance() == null)
		{
			yield return 0;
		}
		
		// Saving is turned off before any soldier is created, so the throwaway debug roster is not
		// persisted.
		ProfileManager.Instance().DisableSaving();
        SaveGameManager.Instance().DisableSaving();
        
		if (m_autoStartLevel)
		{	
			// Only one quit helper is created even across reloads of this scene. DontDestroyOnLoad
			// keeps it alive into the mission so it can send the game back here.
			if (m_quitLevelOnceLoaded && FindObjectOfType(typeof(QuitLevelWhenReady)) == null)
			{
				GameObject quitGO = new GameObject("Quit");
				quitGO.AddComponent<QuitLevelWhenReady>();
				DontDestroyOnLoad(quitGO);
			}
			StartCoroutine( StartLevel());
		}
	}

	IEnumerator StartLevel()
	{
		// Set before the first yield. StartCoroutine runs up to that point at once, so the menu is
		// already hidden on the next OnGUI call.
		m_levelStarted = true;
		
		while (ExtractionData.Instance() == null)
		{
			yield return 0;
		}
		// The roster is cleared so that repeated launches don't pile up soldiers.
		SoldierRoster.Instance().ClearRoster();

		for (int i =0 ; i < m_numSoldiers; ++i)
		{
			SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier(m_soldierLevel, false);
			
			// A gun is bought only when not already owned, so a soldier created with one of these
			// guns isn't charged for a duplicate.
			if (!soldier.IsGunOwned(m_characterLevelToPrimary [m_selectedGunConfiguration]))
			{
				soldier.BuyGun(m_characterLevelToPrimary[m_selectedGunConfiguration]);
			}
			if (!soldier.IsGunOwned(m_characterLevelToSecondary[m_selectedGunConfiguration]))
			{
				soldier.BuyGun(m_characterLevelToSecondary[m_selectedGunConfiguration]);
			}
			
			// The bool picks the slot: true equips the primary, false the secondary.
			soldier.SetWeapon(m_characterLevelToPrimary[m_selectedGunConfiguration], true);
			soldier.SetWeapon(m_characterLevelToSecondary[m_selectedGunConfiguration], false);
			
			SoldierData.OwnedGun primaryGunUnlocked = soldier.GetOwnedGun(m_characterLevelToPrimary[m_selectedGunConfiguration]);
			// Each gun starts with ten clips: a clip size of 30 gives 300 rounds.
			primaryGunUnlocked.SetAmmo(primaryGunUnlocked.GetClipSize() * 10);
			SoldierData.OwnedGun secondaryGunUnlocked = soldier.GetOwnedGun(m_characterLevelToSecondary[m_selectedGunConfiguration]);
			secondaryGunUnlocked.SetAmmo(secondaryGunUnlocked.GetClipSize() * 10);
			
			CurrentMissionSetup.Instance().AddSoldier(soldier);
		}
		
		// The stage must exist before progression and mission setup are applied to it.
		GameStateDataController.Instance().SendMessage("CreateStage");
		InGameProgressionData.Instance().DebugSetProgression(m_progression, m_difficultyLevel, false);

		MissionSpec spec = null;
		// Tutorial has no spec of its own here, so it borrows the Exterminate spec while keeping
		// m_mode as Tutorial in Init.
		if (m_mode == eMode.TUTORIAL)
		{
			spec = MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE);
		}
		else
		{
			spec = MissionSpecController.Instance().GetSpecForMode(m_mode);
		}
		
		CurrentMissionSetup.Instance().Init(0, 0, m_locale, "Your mum's house", m_mode, m_time, spec, m_infectionLevel, null, null, m_progression);
		FlowController.Instance().LoadMission();
	}
	
	
	void OnGUI()
	{
		// Nothing is drawn once a launch has begun or while a level is loading.
		if (m_levelStarted || Application.isLoadingLevel)
		{
			return;
		}
		
		GUILayout.BeginArea(new Rect(Screen.width*0.1f, Screen.height*0.1f, Screen.width*0.8f, Screen.height * 0.95f));
		
		GameObject[] stages = GameStateDataController.Instance().m_stages;
		string[] stageNames = new string[stages.Length];
		for( int i=0; i<stages.Length; ++i )
		{
			stageNames[i] = stages[i].name;
		}
		m_stageIndex = GUILayout.SelectionGrid( m_stageIndex, stageNames, stageNames.Length );
		GUILayout.Space(5.0f);

        // The grids list enum values 0 to 4 for locale, 0 to 5 for mode and 0 to 3 for time. The
        // selected index is cast straight back to the enum, so these counts must match the enums'
        // ordering.
        string[] localeNames = new string[5];
		for (int i = 0; i < localeNames.Length; ++i)
		{
            localeNames[i] = ((eLocale)i).ToString();
		}
		m_locale = (eLocale) GUILayout.SelectionGrid( (int)m_locale, localeNames, localeNames.Length);
		GUILayout.Space(5.0f);
		
		string[] modeNames = new string[6];
		for (int i = 0; i < modeNames.Length; ++i)
		{
			modeNames[i] = ((eMode)i).ToString();
		}
		m_mode = (eMode) GUILayout.SelectionGrid( (int)m_mode, modeNames, modeNames.Length);
		GUILayout.Space(5.0f);
		
		string[] timeNames = new string[4];
		for (int i = 0; i < timeNames.Length; ++i)
		{
			timeNames[i] = ((eTimeOfDay)i).ToString();
		}
		m_time = (eTimeOfDay) GUILayout.SelectionGrid( (int)m_time, timeNames, timeNames.Length);
		GUILayout.Space(5.0f);
		
		
		GUILayout.Label("Progression Level " + m_progression);
		m_progression = GUILayout.HorizontalSlider(m_progression, 0.0f, 1.0f);
		
		GUILayout.Label("Infection Level " + m_infectionLevel);
		m_infectionLevel = GUILayout.HorizontalSlider(m_infectionLevel, 0.0f, 1.0f);
		GUILayout.Space(5.0f);
		
		GUILayout.Label("Difficulty " + m_difficultyLevel);
		m_difficultyLevel = GUILayout.HorizontalSlider(m_difficultyLevel, 0.0f, 2.0f);
		GUILayout.Space(5.0f);
		
		GUILayout.Label("Num Soldiers " + m_numSoldiers);
		// Sliders return floats, so counts are rounded back to whole numbers: 2.4 soldiers becomes
		// 2.
		m_numSoldiers = Mathf.RoundToInt(GUILayout.HorizontalSlider(m_numSoldiers, 1, 3));
		GUILayout.Space(5.0f);
		
		GUILayout.Label("Soldier Level " + m_soldierLevel);
		m_soldierLevel = Mathf.RoundToInt(GUILayout.HorizontalSlider(m_soldierLevel, 0, 20));
		GUILayout.Space(5.0f);
		
		GUILayout.Label("Gun Configuration:" + m_selectedGunConfiguration + "    " + m_characterLevelToPrimary[m_selectedGunConfiguration] + "    " + m_characterLevelToSecondary[m_selectedGunConfiguration]);
		// The range comes from the primary array's length, and the same index is used on the
		// secondary array, so both arrays need equal length.
		m_selectedGunConfiguration = Mathf.RoundToInt(GUILayout.HorizontalSlider(m_selectedGunConfiguration, 0, m_characterLevelToPrimary.Length - 1));
		GUILayout.Space(5.0f);
		
		GUILayout.Space(5.0f);
		
		if (GUILayout.Button("Start Level"))
		{
			StartCoroutine(StartLevel());
		}
		GUILayout.Space(25.0f);
		GUILayout.Space(10.0f);
		GUILayout.EndArea();
	}
}
