/*
 * Front-end singleton that holds the player's current selections (soldier, helicopter, equipment,
 * tower, location) and relays globe node picks to the active screen through FEScreenManager. Start
 * waits for FEFlowController to reach "Initiated", restores the selections from
 * CurrentMissionSetup, then fires the ON_MISSION_SCREEN flow event. StartMission turns the
 * selected helicopter and its assigned soldiers into a CurrentMissionSetup, logs an analytics
 * event and hands over to FlowController to load the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrontEndStateController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Instance returns null until a controller has woken.
	/// </summary>
	private static FrontEndStateController g_instance;

	private SoldierData m_selectedSoldier;

	private HelicopterData m_selectedHelicopter;

	private Equipment m_selectedEquipment;

	private GlobeTowerData m_selectedTower;

	/// <summary>
	/// -1 means no location is selected, and GetSelectedLocation returns the value unchanged.
	/// </summary>
	private int m_selectedLocationID = -1;

	/// <summary>
	/// Also -1 until SetPotentialTowerLocation is called; stored and returned unchanged.
	/// </summary>
	private int m_potentialTowerLocationId = -1;

	/// <summary>
	/// False until Start has finished waiting on the flow controller; IsInitialised exposes it.
	/// </summary>
	private bool m_initialised;

	public static FrontEndStateController Instance()
	{
		return FrontEndStateController.g_instance;
	}

	private void Awake()
	{
		FrontEndStateController.g_instance = this;
	}

	/// <summary>
	/// Runs as a coroutine so it can poll once per frame, first for FEFlowController to exist and
	/// then for it to reach "Initiated", before reading any mission data.
	/// </summary>
	private IEnumerator Start()
	{
		this.m_initialised = false;
		while (FEFlowController.Instance() == null)
		{
			yield return 0;
		}
		while (!FEFlowController.Instance().IsAtState("Initiated"))
		{
			yield return 0;
		}
		this.m_initialised = true;
		int currentHelitcopterId = CurrentMissionSetup.Instance().GetHeloicopterID();
		// -1 means the mission setup holds no helicopter, so the selection stays null.
		if (currentHelitcopterId != -1)
		{
			this.m_selectedHelicopter = HelicopterDataController.Instance().GetHelicopter(currentHelitcopterId, false);
		}
		GlobeLocationData location = CurrentMissionSetup.Instance().GetLocation();
		if (location != null)
		{
			// A city always restores the selected location; a side-mission location restores it
			// only when it carries a side mission ID, and any other type leaves it at -1.
			switch (location.GetLocationType())
			{
			case GlobeLocationData.eLocationType.CITY:
				this.m_selectedLocationID = location.GetID();
				break;
			case GlobeLocationData.eLocationType.SIDE_MISSION:
				if (location.GetSideMissionID() != -1)
				{
					this.m_selectedLocationID = location.GetID();
				}
				break;
			}
		}
		// Sent after the selections are restored, so anything reacting to the event can read them.
		FEFlowController.Instance().SendFlowEvent("ON_MISSION_SCREEN");
		yield break;
	}

	/// <summary>
	/// Autosaves every five seconds while the mission screen is showing, and keeps looping until
	/// the coroutine is stopped.
	/// </summary>
	private IEnumerator DebugTestLoadSave()
	{
		for (;;)
		{
			yield return new WaitForSeconds(5f);
			if (this.IsAtScreen("MissionScreen"))
			{
				SaveGameManager.Instance().AutoSave();
			}
		}
	}

	public bool IsInitialised()
	{
		return this.m_initialised;
	}

	public FrontEndScreen FindScreen(string screenName)
	{
		// Logs an error and returns null for every name.
		Debug.LogError("Couldn't find screen " + screenName);
		return null;
	}

	public bool IsAtScreen(string screenName)
	{
		return FEScreenManager.Instance().IsAtScreen(screenName);
	}

	public SoldierData GetSelectedSoldier()
	{
		return this.m_selectedSoldier;
	}

	public void SetSelectedSoldier(SoldierData soldier)
	{
		this.m_selectedSoldier = soldier;
	}

	public HelicopterData GetSelectedHelicopter()
	{
		return this.m_selectedHelicopter;
	}

	public void SetSelectedHelicopter(HelicopterData helicopter)
	{
		this.m_selectedHelicopter = helicopter;
	}

	public void SetSelectedLocation(int locationID)
	{
		this.m_selectedLocationID = locationID;
	}

	public GlobeTowerData GetSelectedTower()
	{
		return this.m_selectedTower;
	}

	public void SetSelectedTower(GlobeTowerData tower)
	{
		this.m_selectedTower = tower;
	}

	public void SetSelectedEquipment(Equipment equip)
	{
		this.m_selectedEquipment = equip;
	}

	public Equipment GetSelectedEquipment()
	{
		return this.m_selectedEquipment;
	}

	/// <summary>
	/// Passes the message and optional parameter to whichever screen FEScreenManager treats as
	/// current; each node handler below routes through here with its data as the parameter.
	/// </summary>
	public void SendCurrentScreenMessage(string message, UnityEngine.Object param = null)
	{
		FEScreenManager.Instance().SendMessageToScreen(message, param);
	}

	public void OnOutpostNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnOutpostNodeSelected", locationData);
	}

	public void OnTurretNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnTurretNodeSelected", locationData);
	}

	public void OnInfectedNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnInfectedNodeSelected", locationData);
	}

	public void OnProtectedNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnProtectedNodeSelected", locationData);
	}

	public void OnSideMissionNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnSideMissionNodeSelected", locationData);
	}

	public void OnHelicopterSelected(HelicopterData helicopterData)
	{
		this.SendCurrentScreenMessage("OnHelicopterSelected", helicopterData);
	}

	public void OnDamagedTowerSelected(GlobeTowerData towerData)
	{
		this.SendCurrentScreenMessage("OnDamagedTowerSelected", towerData);
	}

	public void OnBuyTowerNodeSelected(GlobeLocationData locationData)
	{
		this.SendCurrentScreenMessage("OnBuyTowerNodeSelected", locationData);
	}

	public void OnMeteorSelected(GlobeMeteorLocationData meteorData)
	{
		this.SendCurrentScreenMessage("OnMeteorSelected", meteorData);
	}

	/// <summary>
	/// PushScreen and TransitionToNewScreen go to FEScreenManager's stack; the other screen stack
	/// methods below only log errors and do nothing.
	/// </summary>
	public void ClearScreenStack()
	{
		Debug.LogError("ClearScreenStack");
	}

	public int GetStackSize()
	{
		Debug.LogError("GetStackSize");
		return 0;
	}

	public void PushScreen(string screenName)
	{
		FEScreenManager.Instance().PushScreen(screenName);
	}

	private void PushScreenAsOverlay(FrontEndScreen newScreen)
	{
		Debug.LogError("PushScreenAsOverlay");
	}

	public void PopScreen()
	{
		Debug.LogError("PopScreen");
	}

	private void PopScreenAsOverlay(FrontEndScreen previousScreen)
	{
		Debug.LogError("PopScreenAsOverlay");
	}

	public void TransitionToNewScreen(string screenName)
	{
		FEScreenManager.Instance().GoToScreen(screenName);
	}

	private IEnumerator InterpolateCamera(FrontEndScreen newScreen)
	{
		Debug.LogError("InterpolateCamera");
		yield return 0;
	}

	/// <summary>
	/// Builds a mission from the current front-end selection and starts loading it. A helicopter
	/// must be selected, because its ID picks the soldiers and its location ID picks the globe
	/// location.
	/// </summary>
	public void StartMission()
	{
		// Returns early if the flow is already in a mission, so a repeated call cannot rebuild the
		// setup.
		if (FlowController.Instance().GetState() == FlowController.eState.MISSION)
		{
			return;
		}
		// The setup is cleared before soldiers are added, so it starts empty on each call.
		CurrentMissionSetup.Instance().Clear();
		HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("Helicopter", selectedHelicopter.GetEquipmentID());
		// Counts only the soldiers actually added, so the analytics keys run Soldier 1, Soldier 2
		// and so on without gaps even when roster entries are skipped.
		int num = 1;
		SoldierRoster roster = SoldierRoster.Instance();
		foreach (SoldierData soldier in roster.m_soldiers)
		{
			// A soldier joins only if assigned both to this helicopter and to the mission.
			if (soldier.IsAssignedToHelicopter(selectedHelicopter.GetID()))
			{
				if (soldier.IsAssignedToMission())
				{
					CurrentMissionSetup.Instance().AddSoldier(soldier);
					paramsDictionary.Add("Soldier " + num + " Level", soldier.GetLevel().ToString());
					paramsDictionary.Add("Soldier " + num + " Health", soldier.GetHealth().ToString());
					paramsDictionary.Add("Soldier " + num + " Primary Weapon", soldier.GetPrimaryWeaponID());
					paramsDictionary.Add("Soldier " + num + " Secondary Weapon", soldier.GetSecondaryWeaponID());
					paramsDictionary.Add("Soldier " + num + " Grenades", soldier.GetNumGrenades().ToString());
					num++;
				}
			}
		}
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(selectedHelicopter.GetLocationID());
		eTimeOfDay timeOfDay = locationData.GetTimeOfDay();
		// Without an active side mission, the location's own locale and infection level set up an
		// EXTERMINATE mission.
		if (!locationData.IsSideMissionActive())
		{
			float infectionLevel = locationData.GetInfectionLevel();
			CurrentMissionSetup.Instance().Init(selectedHelicopter.GetLocationID(), selectedHelicopter.GetID(), locationData.GetLocale(), locationData.GetLocationName(), eMode.EXTERMINATE, timeOfDay, MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE), infectionLevel, null, null, -1f);
			paramsDictionary.Add("Location", selectedHelicopter.GetLocationID().ToString());
			paramsDictionary.Add("Locale", locationData.GetLocale().ToString());
			paramsDictionary.Add("Mode", "EXTERMINATE");
			paramsDictionary.Add("TimeOfDay", timeOfDay.ToString());
			paramsDictionary.Add("Infection Level", locationData.GetInfectionLevel().ToString());
		}
		else
		{
			// A side mission takes its locale, mode and rewards from the mission spec, and its
			// infection level from the difficulty curve at the current progression difficulty; the
			// location's own infection level is not used here.
			GlobeSideMissionData missionSpec = GlobeSideMissionDataController.Instance().GetMissionSpec(locationData.GetSideMissionID());
			float difficulty = InGameProgressionData.Instance().GetDifficulty();
			float infectionLevel2 = DifficultySettings.Instance().m_sideMissionInfectionLevel.Evaluate(difficulty);
			CurrentMissionSetup.Instance().Init(selectedHelicopter.GetLocationID(), selectedHelicopter.GetID(), missionSpec.m_locale, locationData.GetLocationName(), missionSpec.m_mode, timeOfDay, MissionSpecController.Instance().GetSpecForMode(missionSpec.m_mode), infectionLevel2, missionSpec.gameObject, missionSpec.m_rewards, -1f);
			paramsDictionary.Add("Location", selectedHelicopter.GetLocationID().ToString());
			paramsDictionary.Add("Locale", missionSpec.m_locale.ToString());
			paramsDictionary.Add("Mode", missionSpec.m_mode.ToString());
			paramsDictionary.Add("TimeOfDay", timeOfDay.ToString());
			paramsDictionary.Add("Infection Level", infectionLevel2.ToString());
		}
		// After logging, time acceleration is stopped and OnMissionStarted is signalled, both
		// before LoadMission is called.
		AnalyticsTracker.Instance().LogEvent("Start Mission", paramsDictionary);
		TimeData.Instance().StopTimeAcceleration();
		SigslotController.SendSignal("OnMissionStarted", new object[0]);
		FlowController.Instance().LoadMission();
	}

	public int GetSelectedLocation()
	{
		return this.m_selectedLocationID;
	}

	public void SetPotentialTowerLocation(int locationID)
	{
		this.m_potentialTowerLocationId = locationID;
	}

	public int GetPotentialTowerLocation()
	{
		return this.m_potentialTowerLocationId;
	}
}
