using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using VALVAVIO.PlayMaker;

/// <summary>
/// The front-end flow: a PlayMakerFSM whose states show a screen after running their actions, and
/// whose events come from the screens. Created in a mission, it runs the HUD's flow instead. A
/// state's screen is gone back to if it is on the stack, or pushed over the current one.
/// </summary>
public class FEFlowController : MonoBehaviour
{
	private static FEFlowController g_instance;

	/// <summary>
	/// From, event, to. ON_MISSION_SCREEN also leads from every front-end state to MissionScreen;
	/// a state takes its first transition for an event, and those come after these, so the start's
	/// ON_MISSION_SCREEN leads from Initiated to the briefing.
	/// </summary>
	private static readonly string[] g_frontEndTransitions =
	{
		"Initiated", "ON_MISSION_SCREEN", "StageIntro",
		"StageIntro", "FINISHED", "MissionScreen",
		"MissionScreen", "ON_BUILD", "Build",
		"MissionScreen", "ON_ROSTER", "Roster",
		"MissionScreen", "ON_RESEARCH", "Research",
		"MissionScreen", "ON_EMPTY_OUTPOST", "OutpostControl",
		"MissionScreen", "ON_SQUAD_INVENTRY", "SquadInventory",
		"MissionScreen", "ON_START_MISSION", "PreMission",
		"MissionScreen", "ON_STAGE_SUCCESS", "StageSuccess",
		"MissionScreen", "ON_STAGE_FAILED", "StageFailed",
		"Build", "ON_BUY", "TowerPurchase",
		"Build", "ON_CANCEL", "MissionScreen",
		"TowerPurchase", "ON_BUY", "MissionScreen",
		"TowerPurchase", "ON_BUY_HELICOPTER", "HelicopterPurchase",
		"TowerPurchase", "ON_CANCEL", "Build",
		"HelicopterPurchase", "ON_SELECT_SQUAD", "NewSquad",
		"HelicopterPurchase", "ON_DONE", "MissionScreen",
		"HelicopterPurchase", "ON_CANCEL", "TowerPurchase",
		"NewSquad", "ON_DONE", "MissionScreen",
		"NewSquad", "ON_CANCEL", "MissionScreen",
		"Roster", "ON_DONE", "MissionScreen",
		"Roster", "ON_CANCEL", "MissionScreen",
		"Research", "ON_GUN_UPGRADE", "GunUpgrade",
		"Research", "ON_DONE", "MissionScreen",
		"Research", "ON_CANCEL", "MissionScreen",
		"GunUpgrade", "ON_DONE", "Research",
		"GunUpgrade", "ON_CANCEL", "Research",
		"OutpostControl", "ON_SQUAD_INVENTRY", "SquadInventory",
		"OutpostControl", "ON_START_MISSION", "PreMission",
		"OutpostControl", "ON_EXIT", "MissionScreen",
		"OutpostControl", "ON_CANCEL", "MissionScreen",
		"SquadInventory", "ON_SELECT_SQUAD", "SquadRoster",
		"SquadInventory", "ON_SELECT_WEAPON", "SquadWeapon",
		"SquadInventory", "ON_DONE", "MissionScreen",
		"SquadInventory", "ON_CANCEL", "MissionScreen",
		"SquadRoster", "ON_DONE", "SquadInventory",
		"SquadRoster", "ON_CANCEL", "SquadInventory",
		"SquadWeapon", "ON_DONE", "SquadInventory",
		"SquadWeapon", "ON_CANCEL", "SquadInventory",
		"PreMission", "ON_SELECT_SQUAD", "PreMissionRoster",
		"PreMission", "ON_SELECT_WEAPON", "PreMissionWeapon",
		"PreMission", "ON_DONE", "StartMission",
		"PreMission", "ON_CANCEL", "MissionScreen",
		"PreMissionRoster", "ON_DONE", "PreMission",
		"PreMissionRoster", "ON_CANCEL", "PreMission",
		"PreMissionWeapon", "ON_DONE", "PreMission",
		"PreMissionWeapon", "ON_CANCEL", "PreMission",
		"StageSuccess", "ON_DONE", "ExitToMainMenu",
		"StageSuccess", "ON_EXIT", "ExitToMainMenu",
		"StageFailed", "ON_DONE", "ExitToMainMenu",
		"StageFailed", "ON_EXIT", "ExitToMainMenu",
	};

	private static readonly string[] g_missionTransitions =
	{
		"Playing", "ON_PAUSED", "Paused",
		"Playing", "ON_MAP_ENTER", "Map",
		"Playing", "ON_RESULTS", "Results",
		"Paused", "ON_RESUMED", "Playing",
		"Map", "ON_RESUMED", "Playing",
		"Results", "ON_SOLDIER_TRAINING", "Training",
		"Results", "ON_DONE", "ContinueToFrontend",
		"Training", "ON_DONE", "Results",
		"Training", "ON_CANCEL", "Results",
	};

	private PlayMakerFSM m_fsm;
	private List<string> m_states = new List<string>();

	public static FEFlowController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_fsm = GetComponent<PlayMakerFSM>();
		if (m_fsm != null)
		{
			return;
		}
		m_fsm = gameObject.AddComponent<PlayMakerFSM>();
		if (FlowController.Instance() != null && FlowController.Instance().GetState() == FlowController.eState.MISSION)
		{
			BuildMissionFlow();
		}
		else
		{
			BuildFrontEndFlow();
		}
	}

	public void SendFlowEvent(string eventName)
	{
		m_fsm.SendEvent(eventName);
	}

	public bool IsAtState(string stateName)
	{
		return m_fsm.ActiveStateName == stateName;
	}

	private void BuildFrontEndFlow()
	{
		AddState("Initiated", null);
		AddState("StageIntro", "StageIntroScreen", new WaitForStageIntro());
		AddState("MissionScreen", "MissionScreen");
		AddState("Build", "BuildScreen");
		AddState("TowerPurchase", "TowerPurchaseScreen");
		AddState("HelicopterPurchase", "HelicopterSelectScreen");
		AddState("NewSquad", "SoldierRosterScreen");
		AddState("Roster", "SoldierRosterScreen");
		AddState("Research", "ResearchScreen");
		AddState("GunUpgrade", "GunUpgradeScreen");
		AddState("OutpostControl", "OutPostControlScreen");
		AddState("SquadInventory", "SquadInventryScreen", new InitSquadInventoryScreen { m_isPreMission = false });
		AddState("SquadRoster", "SoldierRosterScreen");
		AddState("SquadWeapon", "SoldierWeaponSelectScreen");
		AddState("PreMission", "SquadInventryScreen", new InitSquadInventoryScreen { m_isPreMission = true });
		AddState("PreMissionRoster", "SoldierRosterScreen");
		AddState("PreMissionWeapon", "SoldierWeaponSelectScreen");
		AddState("StartMission", null, new StartMission());
		AddState("StageSuccess", "StageResultsSuccess", new PlayMusic { m_action = PlayMusic.eAction.MISSION_SUCCESS });
		AddState("StageFailed", "StageResultsFailed", new PlayMusic { m_action = PlayMusic.eAction.MISSION_FAILED });
		AddState("ExitToMainMenu", null, new ExitToMainMenuAction());
		AddTransitions(g_frontEndTransitions);
		foreach (string state in m_states)
		{
			m_fsm.AddTransition(state, "ON_MISSION_SCREEN", "MissionScreen");
		}
	}

	/// <summary>
	/// The HUD stays under the pause, map and results screens; the pause request is keyed by this
	/// object.
	/// </summary>
	private void BuildMissionFlow()
	{
		AddState("Playing", "HudScreen", new PauseEventAction { m_action = PauseEventAction.ePauseAction.REMOVE_REQUEST });
		AddState("Paused", "PauseScreen", new PauseEventAction { m_action = PauseEventAction.ePauseAction.ADD_REQUEST });
		AddState("Map", "MapScreen");
		AddState("Results", "ResultsScreen");
		AddState("Training", "SoldierTrainingScreen");
		AddState("ContinueToFrontend", null, new ResultsAction_ContinueToFrontend());
		AddTransitions(g_missionTransitions);
	}

	private void AddState(string stateName, string screenName, params FsmStateAction[] actions)
	{
		List<FsmStateAction> all = new List<FsmStateAction>(actions);
		if (screenName != null)
		{
			all.Add(new ShowScreen { m_screenName = screenName });
		}
		m_fsm.AddState(stateName, all.ToArray());
		m_states.Add(stateName);
	}

	private void AddTransitions(string[] transitions)
	{
		for (int i = 0; i < transitions.Length; i += 3)
		{
			m_fsm.AddTransition(transitions[i], transitions[i + 1], transitions[i + 2]);
		}
	}

	/// <summary>
	/// Ends once StageIntroScreen has pushed MissionScreen after its briefing; a scene without the
	/// screen goes on to MissionScreen at once.
	/// </summary>
	private class WaitForStageIntro : FsmStateAction
	{
		public override void OnEnter()
		{
			if (FEScreenManager.Instance().GetComponentOnScreen<StageIntroScreen>("StageIntroScreen") == null)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			if (FEScreenManager.Instance().IsAtScreen("MissionScreen"))
			{
				Finish();
			}
		}
	}

	/// <summary>
	/// Runs after the state's other actions, so that their InitScreen calls come before the screen
	/// transitions in.
	/// </summary>
	private class ShowScreen : FsmStateAction
	{
		public string m_screenName;

		public override void OnEnter()
		{
			if (FEScreenManager.Instance() != null)
			{
				FEScreenManager.Instance().GoToScreen(m_screenName);
			}
			else
			{
				Debug.LogError("FEFlowController: no FEScreenManager to show " + m_screenName);
			}
			Finish();
		}
	}
}
