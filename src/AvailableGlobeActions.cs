/*
 * Works out which globe action buttons apply to the currently selected helicopter and location,
 * and carries out the one the player presses. GetActions rebuilds the shared action list through
 * DecideActions only when the frame or the selection has changed. DoAction first checks the
 * pressed action against that list, then runs it. DecideActions also stores the helicopter type
 * the selected location needs. The NextChopper and DisabledGroundAssault paths read that stored
 * type, so DoAction's call to GetActions has to run before them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvailableGlobeActions : MonoBehaviour 
{
	public enum Action
	{
		ReturnToHQ,
		SendTo,
		GroundAssault,
		DestroyMeteor,
		SelectChopper,
		NextChopper,
		DisabledGroundAssault
	}

	/// <summary>
	/// Set in Awake. Any later Awake on another instance replaces it.
	/// </summary>
	private static AvailableGlobeActions g_instance;
	
	/// <summary>
	/// This single list is cleared and refilled in place on every recompute. A caller that keeps
	/// the returned reference sees its contents change.
	/// </summary>
	private List<Action> m_actionsThisFrame = new List<Action>();
	/// <summary>
	/// Starts at -1, which never matches Time.frameCount, so the first GetActions call always
	/// computes.
	/// </summary>
	private int m_frameUpdated = -1;

	private HelicopterData m_currentHelicopter;
	private int m_currentLocation;
	
	/// <summary>
	/// Filled by DecideActions for non-meteor locations. Meteor locations return before it is set,
	/// so it keeps its previous value there.
	/// </summary>
	private HelicopterData.eType m_desiredHelicopterType = HelicopterData.eType.EVACUATION;
	
	/// <summary>
	/// Helicopters already jumped to by NextChopper. It is cleared only once every candidate of the
	/// desired type has been visited, not when the location changes.
	/// </summary>
	private List<HelicopterData> m_previouslySelected = new List<HelicopterData>();
	
	public static AvailableGlobeActions Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	/// <summary>
	/// Recomputes when a new frame has begun, when the selected helicopter or location differs from
	/// the cached pair, or when forceUpdate is set. Otherwise it returns the cached list, so
	/// repeated calls within one frame cost only the comparisons.
	/// </summary>
	public List<Action> GetActions(bool forceUpdate = false)
	{
		if(m_frameUpdated != Time.frameCount 
				|| m_currentHelicopter != FrontEndStateController.Instance().GetSelectedHelicopter()
				|| m_currentLocation != FrontEndStateController.Instance().GetSelectedLocation() 
				|| forceUpdate == true)
		{
			DecideActions();
			m_frameUpdated = Time.frameCount;
			m_currentHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
			m_currentLocation = FrontEndStateController.Instance().GetSelectedLocation();
		}
		
		return m_actionsThisFrame;
	}

	private void DecideActions()
	{
		// Cleared first, so an early return leaves no actions at all.
		m_actionsThisFrame.Clear();
		
		int locationIndex = FrontEndStateController.Instance().GetSelectedLocation();
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(locationIndex);
		HelicopterData helicopterData = FrontEndStateController.Instance().GetSelectedHelicopter();
		
		// With neither a helicopter nor a location selected, no button applies.
		if(helicopterData == null && locationData == null)
		{
			return;
		}
		
		// Return to HQ Option
		if(helicopterData != null && helicopterData.IsAtBase() == false && helicopterData.IsReturningToBase() == false)
		{
			m_actionsThisFrame.Add(Action.ReturnToHQ);
		}
		
		if(locationData != null)
		{
			if(locationData.GetLocationType() == GlobeLocationData.eLocationType.METEOR)
			{
				GlobeMeteorLocationData meteorData = locationData.GetComponent<GlobeMeteorLocationData>();
				// A meteor location offers only DestroyMeteor, and only while the meteor still
				// exists. It never offers the helicopter options below.
				if(meteorData.IsDestroyed() == false)
				{
					m_actionsThisFrame.Add(Action.DestroyMeteor);
				}
				
				// Early out, no more options at a meteor location
				return;
			}
			
			
			// Send To / Ground Assault Option
			m_desiredHelicopterType = LocationMissionUtils.GetRequiredHelicopterType(locationData);
			
			// Ground Assault
			if(helicopterData != null)
			{
				// A location helicopter ID of -1 means no helicopter is assigned there. In that
				// case the selected helicopter is offered SendTo instead of an assault.
				if(locationData.GetHelicopterID() != -1)
				{
					// An assault is offered only to the assigned helicopter, and only once it is
					// ready. Where a ground team cannot go in, the disabled button appears only
					// for zompods or for locations that need an airstrike or cleanup helicopter.
					// Any other blocked case shows no assault button.
					if(locationData.GetHelicopterID() == helicopterData.GetID() && helicopterData.IsReadyForGroundMission())
					{
						if(locationData.CanAGroundTeamGoIn())
						{
							m_actionsThisFrame.Add(Action.GroundAssault);
						}
						else if(locationData.IsZompod())
						{
							m_actionsThisFrame.Add(Action.DisabledGroundAssault);
						}
						else if(m_desiredHelicopterType == HelicopterData.eType.AIRSTRIKE || m_desiredHelicopterType == HelicopterData.eType.CLEANUP)
						{
							m_actionsThisFrame.Add(Action.DisabledGroundAssault);
						}
					}
				}
				else
				{
					m_actionsThisFrame.Add(Action.SendTo);
				}
			}
			

			// Then you don't need to go find one
			if(locationData.GetHelicopterID() != -1)
			{
				// But you haven't already got it selected
				if(helicopterData == null || locationData.GetHelicopterID() != helicopterData.GetID())
				{
					// Shown when a helicopter is assigned but not the selected one, including when
					// no helicopter is selected.
					m_actionsThisFrame.Add(Action.SelectChopper);
				}
			}
			else
			{
				// Then you need to go find one - check if you have at least one - otherwise can't find
				List<HelicopterData> helicopters = HelicopterDataController.Instance().GetHelicoptersOfType(m_desiredHelicopterType);
					
				// But you haven't already got one selected
				if(helicopterData == null || helicopterData.GetHelicopterType() != m_desiredHelicopterType)
				{
					// Example: the location needs EVACUATION and two evacuation helicopters exist.
					// If a different type is selected, NextChopper appears because the count is
					// above 0. If an evacuation helicopter is already selected, it still appears
					// because the count is above 1. With only one evacuation helicopter and it
					// selected, there is nothing to switch to.
					if(helicopters.Count > 0)
					{
						m_actionsThisFrame.Add(Action.NextChopper);
					}
				}
				else if(helicopters.Count > 1) // You've already got one of the right type selected, but since you can switch, only list next option if you have extra choppers
				{
					m_actionsThisFrame.Add(Action.NextChopper);
				}
			}
		}
	}
	
	// Call when pressed buttons
	public void DoAction(Action action)
	{
		//if button hasn't been activated just early out
		if(GetActions().Contains(action) == false)
			return;
			
		switch(action)
		{
		case Action.ReturnToHQ:
			HelicopterData heloData = FrontEndStateController.Instance().GetSelectedHelicopter();
			heloData.ReturnToBase();
			FrontEndStateController.Instance().SendCurrentScreenMessage("OnGlobeActionOrderHelicopter", null);
			break;
		case Action.NextChopper:
			OnNextHelicopterClicked();
			FrontEndStateController.Instance().SendCurrentScreenMessage("OnGlobeActionSelectHelicopter", null);
			break;
		case Action.SelectChopper:
			int locationSelectIndex = FrontEndStateController.Instance().GetSelectedLocation();
			GlobeLocationData locationSelectData = GlobeDataController.Instance().GetLocationData(locationSelectIndex);

			// jump to helicopter that you've chosen
			HelicopterData locationHeloData = HelicopterDataController.Instance().GetHelicopter(locationSelectData.GetHelicopterID(), true);
			FrontEndStateController.Instance().OnHelicopterSelected(locationHeloData);
			GlobeController.Instance().AutoSpinToLocation(locationHeloData.GetCurrentCoords());
			FrontEndStateController.Instance().SendCurrentScreenMessage("OnGlobeActionSelectHelicopter", null);
			break;
		case Action.DestroyMeteor:
			if(OutbreakPressureControl.Instance().CanMeteorBeDestroyed() == false)
			{
				Debug.LogWarning("TODO - SHOW DIALOG");
			}
			else
			{
				// Confirmation is needed only while outbreak pressure or zompods remain and more
				// than 12 × 3600 = 43200 seconds show on the doomsday timer. The break hands the
				// decision to the dialog's callback and skips the immediate destroy below.
				if(OutbreakPressureControl.Instance().GetPressureLevel() > 0 || OutbreakDataController.Instance().GetNumZomPods() > 0)
				{
					if(TimeData.Instance().GetVisualSecondsToDoomsday() > 12 * 3600)
					{
						YesNoDialog.InitScreen(Localization.Get("TEXT_ConfirmDestroyMeteorEarly"), new YesNoCallback(ConfirmDestroyMeteor));
						FEScreenManager.Instance().PushScreen("YesNoDialog");
						break;
					}
				}
				
				ConfirmDestroyMeteor(true);
			}
			break;
		case Action.SendTo:
			int locationSendToIndex = FrontEndStateController.Instance().GetSelectedLocation();
			GlobeLocationData locationSendToData = GlobeDataController.Instance().GetLocationData(locationSendToIndex);
			HelicopterData sendportHeloData = FrontEndStateController.Instance().GetSelectedHelicopter();
			
			LocationMissionUtils.SendHelicopterResult result = LocationMissionUtils.TryToSendHelicopterToLocation(sendportHeloData, locationSendToData);
			// Each listed failure gets its own message in a ContinueDialog. The order-helicopter
			// screen message is sent whether or not the send succeeded.
			if(result != LocationMissionUtils.SendHelicopterResult.Success)
			{
				switch(result)
				{
				case LocationMissionUtils.SendHelicopterResult.NotEnoughFuel:
					ContinueDialog.InitScreen(Localization.Get("TEXT_Not_Enough_Fuel"), null);
					break;
				case LocationMissionUtils.SendHelicopterResult.HelicopterAlreadyEnRoute:
					ContinueDialog.InitScreen(Localization.Get("TEXT_A_Heli_En_Route"), null);
					break;
				case LocationMissionUtils.SendHelicopterResult.NoSoldiers:
					ContinueDialog.InitScreen(Localization.Get("TEXT_No_Soldiers_Assigned"), null);
					break;
				}
				
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}			
			
			FrontEndStateController.Instance().SendCurrentScreenMessage("OnGlobeActionOrderHelicopter", null);
			break;
		case Action.GroundAssault:
			FEFlowController.Instance().SendFlowEvent("ON_START_MISSION");
			break;
		case Action.DisabledGroundAssault:
			// This is just for fun - popup indicating a non-functional button
			int locationDisabledGroundMissionIndex = FrontEndStateController.Instance().GetSelectedLocation();
			GlobeLocationData locationDisabledGroundMissionData = GlobeDataController.Instance().GetLocationData(locationDisabledGroundMissionIndex);
			// The explanation is picked in priority order: a needed airstrike type, a needed
			// cleanup type, an outbreak in progress, a linked feeding location, then a generic
			// message. The tutorial text also depends on whether the player already owns a
			// helicopter of the needed type or must unlock one.
			if(m_desiredHelicopterType == HelicopterData.eType.AIRSTRIKE)
			{
				bool hasAttackHeli = (HelicopterDataController.Instance().GetHelicoptersOfType(HelicopterData.eType.AIRSTRIKE).Count > 0);
				if(hasAttackHeli)
					TutorialObjectiveDialog.InitScreen(Localization.Get("TEXT_AttackHelicopterNeeded"), "Attack_Chopper_Tutorial", false, locationDisabledGroundMissionData.GetCoords(), Localization.Get("TEXT_AttackHelicopterNeeded_Title"));
				else
					TutorialObjectiveDialog.InitScreen(Localization.Get("TEXT_AttackHelicopterUnlockNeeded"), "Attack_Chopper_Tutorial", false, locationDisabledGroundMissionData.GetCoords(), Localization.Get("TEXT_AttackHelicopterNeeded_Title"));

				FEScreenManager.Instance().PushScreen("TutorialObjectiveDialog");
			}
			else if(m_desiredHelicopterType == HelicopterData.eType.CLEANUP)
			{
				bool hasCleanupHeli = (HelicopterDataController.Instance().GetHelicoptersOfType(HelicopterData.eType.CLEANUP).Count > 0);
				if(hasCleanupHeli)
					TutorialObjectiveDialog.InitScreen(Localization.Get("TEXT_CleanupHelicopterNeeded"), "CleanUp_Chopper_Tutorial", false, locationDisabledGroundMissionData.GetCoords(), Localization.Get("TEXT_CleanupHelicopterNeeded_Title"));
				else
					TutorialObjectiveDialog.InitScreen(Localization.Get("TEXT_CleanupHelicopterUnlockNeeded"), "CleanUp_Chopper_Tutorial", false, locationDisabledGroundMissionData.GetCoords(), Localization.Get("TEXT_CleanupHelicopterNeeded_Title"));

				FEScreenManager.Instance().PushScreen("TutorialObjectiveDialog");
			}
			else if( locationDisabledGroundMissionData.IsOutbreakInProgress() == true )
			{
				ContinueDialog.InitScreen(Localization.Get("TEXT_UnableToGroundAssault_Outbreak"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
			else if( locationDisabledGroundMissionData.IsLinkedToFeedingLocation() == true )
			{
				ContinueDialog.InitScreen(Localization.Get("TEXT_UnableToGroundAssault_Feeding"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
			else
			{
				ContinueDialog.InitScreen(Localization.Get("TEXT_UnableToGroundAssault"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
			}
			break;
		}
	}
	
	/// <summary>
	/// Reached directly with true, or as the YesNoDialog callback with the player's answer. A false
	/// answer does nothing.
	/// </summary>
	private void ConfirmDestroyMeteor(bool yes)
	{
		if(yes == true)
		{
			// The checkpoint is saved before the meteor is destroyed.
			SaveGameManager.Instance().CheckpointSave();

			int locationDestroyMeteorIndex = FrontEndStateController.Instance().GetSelectedLocation();
			GlobeLocationData locationDestroyMeteorData = GlobeDataController.Instance().GetLocationData(locationDestroyMeteorIndex);
			GlobeMeteorLocationData meteorData = locationDestroyMeteorData.GetComponent<GlobeMeteorLocationData>();
			OutbreakDataController.Instance().DestroyMeteor(meteorData);
			
			// Clears the location selection and the status widget, since the destroyed meteor
			// location should no longer show as selected.
			FrontEndStateController.Instance().SetSelectedLocation(-1);
			LocationStatusWidget.Instance().Init( (GlobeLocationData)null );
		}
	}
	
	private void OnNextHelicopterClicked()
	{
		// Uses the type stored by the last DecideActions call, so it cycles through helicopters
		// suited to the selected location.
		List<HelicopterData> available = HelicopterDataController.Instance().GetHelicoptersOfType(m_desiredHelicopterType);

		if(available.Count == 0)
		{
			// should never hit this since button is hidden
			return;
		}

		// find closest helicopters which haven't already been selected, unless there are no non-selected
		List<HelicopterData> unselected = available.FindAll( (a) => !m_previouslySelected.Contains(a) );
		// Once every candidate has been visited, the history restarts and all of them become
		// eligible again.
		if(unselected.Count == 0)
		{
			m_previouslySelected.Clear();
			unselected = available;
		}

		int locationIndex = FrontEndStateController.Instance().GetSelectedLocation();
		GlobeLocationData targetLocationData = GlobeDataController.Instance().GetLocationData(locationIndex);
		Quaternion locationCoords = targetLocationData.GetCoords();

		// Picks the unvisited helicopter closest on the globe to the selected location.
		HelicopterData next = unselected.GetMin( (HelicopterData a) => Globe.Instance().GetDistance(locationCoords, a.GetCurrentCoords()) );

		m_previouslySelected.Add(next);

		// If the nearest pick is the helicopter already selected, it is marked visited and the
		// search repeats for the next one. Example with A near and B far, A selected and no
		// history: A is picked and equals the selection, so the recursion picks and selects B. The
		// next click finds both visited, clears the history and selects A.
		if( next == FrontEndStateController.Instance().GetSelectedHelicopter() )
		{
			// loop back around
			if(available.Count > 1)
				OnNextHelicopterClicked();
		}
		else
		{
			FrontEndStateController.Instance().OnHelicopterSelected(next);
			GlobeController.Instance().AutoSpinToLocation(next.GetCurrentCoords());
		}
	}
}
