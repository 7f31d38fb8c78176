using System;
using UnityEngine;

/// <summary>
/// Shows the status and traits of all the soldiers in the squad.
/// </summary>
public class SquadInventryScreen : MonoBehaviour
{
	[Serializable]
	public class SoldierWidgets
	{
		public GameObject				m_uiRoot;
		public GameObject				m_model;
		
		[HideInInspector]
		public SoldierData				m_data;
		[HideInInspector]
		public SoldierInfoTitleWidget	m_title;
		[HideInInspector]
		public SoldierInventryWidget	m_inventory;
		[HideInInspector]
		public SoldierUnassignButton	m_unassign;
		[HideInInspector]
		public SimpleStateMachine		m_state;
	}
	
	public SoldierWidgets[]		m_soldiers;

	/// <summary>
	/// Lays out the selected helicopter's squad, one widget slot per assigned soldier, then recruit
	/// slots, then empty slots.
	/// </summary>
	GameObject					m_confirmButton;			// Shown only if we're pre-mission
	HelicopterData				m_helicopterData;

	/// <summary>
	/// Static so the caller can set it before the screen becomes active; it stays set until
	/// InitScreen runs again.
	/// </summary>
	static bool		g_isPreMission = false;
	
	public static void	InitScreen(bool isPreMission)
	{
		g_isPreMission = isPreMission;
	}
	
	public static bool IsPreMission()
	{
		return g_isPreMission;
	}
	
	/// <summary>
	/// Get widget references.
	/// </summary>
	private void	Awake()
	{
		foreach (SoldierWidgets soldier in m_soldiers)
		{
			// Cleared so OnWeaponEquiped and OnStartMission ignore slots that have not been filled
			// yet.
			soldier.m_data			= null;
			
			soldier.m_title			= soldier.m_uiRoot.GetComponentInChildren<SoldierInfoTitleWidget>();
			soldier.m_inventory		= soldier.m_uiRoot.GetComponentInChildren<SoldierInventryWidget>();
			soldier.m_state			= soldier.m_uiRoot.GetComponent<SimpleStateMachine>();
			soldier.m_unassign		= soldier.m_uiRoot.GetComponentInChildren<SoldierUnassignButton>();
		}

		m_confirmButton	= GameObjectUtils.FindChildGameObject(transform, "ConfirmButton");
	}

	// Construct the assigned and unassigned squad
	// Enable / disable options based on whether we are pre-mission.
	private void	OnTransitionInStarted()
	{
		m_confirmButton.SetActive(g_isPreMission);

		m_helicopterData = FrontEndStateController.Instance().GetSelectedHelicopter();

		// Show the soldiers associated with the selected helicopter (the squad)
		int widgetIndex = 0;
		SoldierRoster roster = SoldierRoster.Instance();
		// Walks the roster in order, so soldiers fill the slots in roster order.
		foreach (SoldierData soldier in roster.m_soldiers)
		{
			// If the soldier is assigned to this squad, display him.
			if (soldier.GetHelicopterID() == m_helicopterData.GetID())
			{
				SoldierWidgets	widget	= m_soldiers[widgetIndex];
				widget.m_uiRoot.SetActive(true);
				// Also the resource name and the name of the spawned object, which is how an
				// existing model is recognised and reused.
				string modelName = "Soldier" + soldier.GetModelID() + "_Level" + soldier.GetModelLevel();

				// Create the model.
				bool replaceModel = true;
				// If we already have a soldier, check if its the same model
				if (widget.m_model.transform.childCount > 0)
				{
					Transform currentModel = widget.m_model.transform.GetChild(0);
					if (currentModel.name == modelName)
					{
						replaceModel = false;
					}
					else
					{
						// Unparented before Destroy because Destroy takes effect later; otherwise
						// the old model would still be child 0 this frame.
						currentModel.parent				= null;
						UnityEngine.Object.Destroy(currentModel.gameObject);
					}
				}
				// Add him to an animation slot. The animation system will play a random idle
				if (replaceModel)
				{
					GameObject		model	= Resources.Load("FrontEnd15/SoldierModels/" + modelName, typeof(GameObject)) as GameObject;
					GameObject		soldierModel	= UnityEngine.Object.Instantiate(model) as GameObject;
					soldierModel.name = modelName;
					soldierModel.transform.parent = widget.m_model.transform;
					soldierModel.transform.localPosition = Vector3.zero;
					soldierModel.transform.localRotation = Quaternion.identity;
					soldierModel.transform.localScale = Vector3.one;
				}

				// enable the model in-case we deactivated it (because we didnt have a soldier in this slot)
				widget.m_model.SetActive(true);

				Animator anim = widget.m_model.GetComponentInChildren<Animator>();
				// The slot index picks the idle, so neighbouring soldiers play different idles.
				anim.SetInteger("RandomIdleAnimation", widgetIndex);
				// Show this soldier in the squad array
				widget.m_state.SetState("ASSIGNED", false);

				// display the unassign button
				GameObject		unassignButton = GameObjectUtils.FindChildGameObject(widget.m_uiRoot.transform, "UnassignButton");
				// Soldiers can only be unassigned while the helicopter is at base.
				unassignButton.SetActive(m_helicopterData.IsAtBase());

				// Assign him.
				widget.m_data = soldier;
				widget.m_title.Init(soldier);
				widget.m_inventory.Init(soldier);
				widget.m_unassign.Init(soldier);
				widget.m_model.GetComponent<PlayMakerFSM>().SendEvent("ON_SHOW");

				// move on.
				widgetIndex ++;
			}

			// Stops once every widget slot is filled; further assigned soldiers are not shown.
			if (widgetIndex == m_soldiers.Length)
			{
				break;
			}
		}


		// If this helicopter is back at the base, we should see unallocated recruits as a resource.
		if (m_helicopterData.IsAtBase())
		{
			// Slots up to the helicopter's capacity show as recruit slots. This assumes m_capacity
			// is no more than m_soldiers.Length.
			while (widgetIndex < m_helicopterData.m_capacity)
			{
				SoldierWidgets	widget	= m_soldiers[widgetIndex];
				widgetIndex ++;

				widget.m_data = null;
				widget.m_model.SetActive(false);
				widget.m_state.SetState("RECRUIT", false);
			}
		}

		// The remaining slots show no soldier at all.
		while (widgetIndex < m_soldiers.Length)
		{
			SoldierWidgets	widget	= m_soldiers[widgetIndex];
			widgetIndex ++;
			
			widget.m_data = null;
			widget.m_model.SetActive(false);
			widget.m_state.SetState("NONE", false);
		}
		
		NGUIUtils.SetChildLabel(transform, "CODE_SquadName", m_helicopterData.GetSquadName());
	}

	// A soldier info widget was clicked - go to the roster screen.
	public void		OnSelectSquad()
	{
		RosterScreen.InitScreen(m_helicopterData.GetID());
		FEFlowController.Instance().SendFlowEvent("ON_SELECT_SQUAD");
	}

	// A soldier was unassigned - reconstruct the display.
	private void	OnSoldierUnassigned(SoldierData soldier)
	{
		// Rebuilds every slot; models whose name is unchanged are kept, not reloaded.
		OnTransitionInStarted();
	}

	// A weapon was equiped
	private void	OnWeaponEquiped(Equipment equipment)
	{
		SoldierData soldier = FrontEndStateController.Instance().GetSelectedSoldier();
		foreach (SoldierWidgets widget in m_soldiers)
		{
			// Reference comparison, so only the slot holding that exact SoldierData object is
			// refreshed.
			if (widget.m_data == soldier)
			{
				widget.m_inventory.Init(soldier);
			}
		}
	}

	// Pressing the OK button will head out on the mission.
	public void		OnStartMission()
	{
		// At a mission location at least one shown soldier must be assigned to the mission, or a
		// dialog is pushed and the flow does not advance.
		if (m_helicopterData.IsAtLocation())
		{
			// assert: we only got here if we were PreMission
			foreach (SoldierWidgets widget in m_soldiers)
			{
				if (widget.m_data != null && widget.m_data.IsAssignedToMission())
				{
					FEFlowController.Instance().SendFlowEvent("ON_DONE");
					return;
				}
			}

			// assert: we found no soldiers
			ContinueDialog.InitScreen(Localization.Get("TEXT_NoSoldiersAssigned"), null);
			FEScreenManager.Instance().PushScreen("ContinueDialog");
		}
		else
		{
			// Check if we've just finished a mission and should update the squad status.
			// We only want to incur a cooldown on the mission if we returned without any soldiers.
			// If we've brought any soldiers back at all, we can continue to avoid the cooldown.
			if (m_helicopterData.IsOnMission())
			{
				int		numSoldiersBackWithHelicopter	= 0;

				foreach (SquadInventryScreen.SoldierWidgets widget in m_soldiers)
				{
					if (widget.m_data != null)
					{
						if (widget.m_data.IsAssignedToHelicopter(m_helicopterData.GetID()))
						{
							++ numSoldiersBackWithHelicopter;
						}
					}
				}

				// The helicopter is sent back to base only when no shown soldier is still assigned
				// to it.
				if (numSoldiersBackWithHelicopter == 0)
				{
					m_helicopterData.ReturnToBase();
				}
			}

			FEFlowController.Instance().SendFlowEvent("ON_DONE");
		}
	}
}
