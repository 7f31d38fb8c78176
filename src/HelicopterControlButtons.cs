/*
 * Shows and sets up three child buttons for one helicopter against a chosen globe destination:
 * send to location, ground assault and return to base. Init and SetDestination store the
 * helicopter or the destination, and both lead into HelicopterOrDestinationChanged, which decides
 * which buttons are visible and which state the send button shows, then runs Update. Update polls
 * the helicopter status every frame and re-runs that check when the status changes, so the buttons
 * follow status changes without events. The button handlers act on the stored helicopter and
 * destination and then call Init again to force a refresh.
 */
using UnityEngine; 

public class HelicopterControlButtons : MonoBehaviour
{
	private GameObject m_sendToLocationButton;
	private GameObject m_groundAssaultButton;
	private GameObject m_returnToHQButton;
	
	/// <summary>
	/// State machine on the send button whose named states pick its look for the action the
	/// helicopter would perform.
	/// </summary>
	private SimpleStateMachine m_sendToButtonState;

	private HelicopterData m_helicopterData;
	private GlobeLocationData m_destination;
	
	private HelicopterData.eStatus m_lastStatus;
	
	void Awake()
	{
		// Looked up once by child name; every other method assumes all three buttons were found.
		m_sendToLocationButton = GameObjectUtils.FindChildGameObject(transform, "0_SendToLocationButton");
		m_groundAssaultButton = GameObjectUtils.FindChildGameObject(transform, "1_GroundAssaultButton");
		m_returnToHQButton = GameObjectUtils.FindChildGameObject(transform, "2_ReturnHQButton");
		
		m_sendToButtonState = m_sendToLocationButton.GetComponentInChildren<SimpleStateMachine>();
	}
	
	// Use this for initialization
	void Start ()
	{
		m_sendToLocationButton.SetActive(false);
		m_groundAssaultButton.SetActive(false);
		m_returnToHQButton.SetActive(false);
	}
	
	public void Init(HelicopterData helicopterData)
	{
		m_helicopterData = helicopterData;
		
		// Resetting to INVALID makes the next Update treat the status as changed and re-check the
		// buttons, even if the real status is the same.
		m_lastStatus = HelicopterData.eStatus.INVALID;
		HelicopterOrDestinationChanged();
	}
	
	public void SetDestination(GlobeLocationData destination)
	{
		m_destination = destination;
		
		HelicopterOrDestinationChanged();
	}
	
	void HelicopterOrDestinationChanged()
	{
		// With no destination or no helicopter only the destination-dependent buttons are hidden;
		// the return button is left to Update.
		if (m_destination == null || m_helicopterData == null)
		{
			m_sendToLocationButton.SetActive(false);
			m_groundAssaultButton.SetActive(false);
		}
		else if (m_destination.GetID() != m_helicopterData.GetLocationID())
		{
			m_sendToLocationButton.SetActive(true);
			
			// Default is set first so that a type which cannot act here, or a type the switch does
			// not list, keeps the plain look.
			m_sendToButtonState.SetState("Default", false);

			if (LocationMissionUtils.CanHelicopterTypePerformActionAtLocation(m_destination, m_helicopterData.GetHelicopterType()))
			{
				switch (m_helicopterData.GetHelicopterType())
				{
					case HelicopterData.eType.SQUAD:
						m_sendToButtonState.SetState("GroundAssault", false);
						break;

					case HelicopterData.eType.AIRSTRIKE:
						m_sendToButtonState.SetState("AirAttack", false);
						break;

					case HelicopterData.eType.CLEANUP:
						m_sendToButtonState.SetState("Cleanup", false);
						break;
				}
			}

			m_groundAssaultButton.SetActive(false);
		}
		else
		{
			// The helicopter is already at the destination: only ground assault can show, and only
			// when the helicopter is ready and the location lets a team in.
			m_sendToLocationButton.SetActive(false);
			m_groundAssaultButton.SetActive(m_helicopterData.IsReadyForGroundMission() && m_destination.CanAGroundTeamGoIn());
		}
		
		// The nested SetDestination call inside Update happens only on a status change, and
		// m_lastStatus is updated before it, so the second pass finds no change and stops.
		Update();
	}
	
	void Update()
	{
		if (m_helicopterData != null)
		{
			HelicopterData.eStatus status = m_helicopterData.GetStatus();
			if (status != m_lastStatus)
			{
				m_lastStatus = status;
				SetDestination(m_destination);
			}

			// Return-to-HQ shows whenever the helicopter is neither at base nor heading back,
			// whatever the destination is.
			m_returnToHQButton.SetActive(!m_helicopterData.IsReturningToBase() && !m_helicopterData.IsAtBase());
		}
		else
		{
			m_returnToHQButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Range measured against a full tank, unlike IsInCurrentFuelRange below, which uses the fuel
	/// the helicopter has now.
	/// </summary>
	private bool IsInRange(GlobeLocationData locationData)
	{
		Vector3 locationPosition = locationData.transform.position;
		
		return m_helicopterData.IsInMaxFuelRange(locationPosition);
	}

	private bool IsInCurrentFuelRange(GlobeLocationData locationData)
	{
		Vector3 locationPosition = locationData.transform.position;
		
		return m_helicopterData.HasEnoughFuel(locationPosition);
	}

	public void OnSendToDestination()
	{
		// The checks run in order: fuel, a helicopter already en route, then a missing squad; the
		// first failure shows a dialog and changes nothing.
		if (!IsInCurrentFuelRange(m_destination))
		{
			ContinueDialog.InitScreen(Localization.Get("TEXT_Not_Enough_Fuel"));
			FEScreenManager.Instance().PushScreen("ContinueDialog");
			return;
		}
		
		// Dows that destination have a helicopter enroute?
		if (m_destination.IsHelicopterOnRoute())
		{
			ContinueDialog.InitScreen(Localization.Get("TEXT_A_Heli_En_Route"));		
			FEScreenManager.Instance().PushScreen("ContinueDialog");
			return;
		}
		
		// Does helicopter have assigned squads?
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		System.Collections.Generic.List<SoldierData> assignedSquad = new System.Collections.Generic.List<SoldierData>();
		// Collects the soldiers bound to this helicopter's ID so they can be sent with it.
		foreach (SoldierData soldier in soldierRoster.m_soldiers)
		{
			//Is the soldier assigned to this helicopter?
			if (soldier.IsAssignedToHelicopter(m_helicopterData.GetID()))
			{
				assignedSquad.Add(soldier);
			}
		}
		//Is a soldier squad required for the mission?
		if ((assignedSquad.Count == 0) && (m_helicopterData.GetHelicopterType() == HelicopterData.eType.SQUAD))
		{
			ContinueDialog.InitScreen(Localization.Get("TEXT_No_Soldiers_Assigned"));
			FEScreenManager.Instance().PushScreen("ContinueDialog");
			return;
		}

		int locationId = m_helicopterData.GetLocationID();
		// -1 means no current location; otherwise the old location is told this helicopter has
		// left before the new one is locked.
		if (locationId != -1)
		{
			GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(locationId);
			locationData.OnHelicopterCancelled(m_helicopterData.GetID());
		}

		// lock the destination location and send it's destination id to the heli
		m_destination.OnHelicopterOnRoute(m_helicopterData.GetID());
		m_helicopterData.SendToMission(m_destination.GetID(), m_destination.GetCoords());
		foreach (SoldierData soldier in assignedSquad)
		{
			soldier.SendToMission();
		}
		// Re-initialising resets the cached status so the buttons are re-checked for the new
		// mission.
		Init(m_helicopterData);
	}
	
	public void OnSendInGroundTeam()
	{
		FEFlowController.Instance().SendFlowEvent("ON_START_MISSION");
	}

	public void OnReturnToHQ()
	{
		m_helicopterData.ReturnToBase();
		// Refreshes the buttons the same way as after sending to a destination.
		Init(m_helicopterData);
	}
}
