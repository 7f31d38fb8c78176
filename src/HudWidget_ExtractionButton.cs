/*
 * Shows an extraction button while the player is in the extraction area and extraction has not
 * been called, and handles its click. Start keeps the button hidden for the first 20 seconds and
 * turns the whole object off if no GameModeExtractionLogic is in the scene. Update then polls that
 * logic, and EnableButton drives the PlayMaker FSM, the visibility of the children and the icon
 * state. Clicking before the objective is complete pauses time and asks for confirmation first.
 */
using UnityEngine;

public class HudWidget_ExtractionButton : MonoBehaviour
{
	private PlayMakerFSM m_fsm;
	private GameModeExtractionLogic m_extractionLogic;
	
	private bool m_enabled = false;
	/// <summary>
	/// Time.time before which Update leaves the button alone.
	/// </summary>
	private float m_timeToAllowButtonToAppear = 0.0f;
	
	SimpleStateMachine m_iconState = null;
	
	private void Awake()
	{
		m_iconState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(this.transform, "CODE_IconState", true);
	}
	
	private void Start()
	{
		m_fsm = this.gameObject.GetComponent<PlayMakerFSM>();
		
		//don't show button for first 20 seconds
		m_timeToAllowButtonToAppear = Time.time + 20.0f;
		EnableButton(false);
		
		m_extractionLogic = GameObject.FindObjectOfType(typeof(GameModeExtractionLogic)) as GameModeExtractionLogic;
		
		// Deactivating here stops Update, which uses m_extractionLogic without a null check, from
		// running.
		if(m_extractionLogic == null)
		{
			this.gameObject.SetActive(false);
			return;
		}
	}
	
	private void OnDisable()
	{
		// Hides the button on the way out, so the FSM gets ON_DISMISSED and m_enabled is false if
		// the object comes back.
		if(m_enabled)
		{
			EnableButton(false);
		}
	}
	
	private void Update()
	{
		//after about 20 seconds of game play, check if the player is in the extraction zone and enable the extraction button if so
		if(Time.time > m_timeToAllowButtonToAppear)
		{
			bool inZone = m_extractionLogic.IsPlayerInArea() && !m_extractionLogic.IsExtractionCalled();
			// EnableButton is called only on a change, so each FSM event is sent once per
			// transition rather than every frame.
			if(inZone != m_enabled)
			{
				EnableButton(inZone);
			}
		}
	}
	
	private void EnableButton(bool toggle)
	{
		m_enabled = toggle;
		if(m_enabled)
		{
			m_fsm.SendEvent("ON_MESSAGE");
		}
		else
		{
			m_fsm.SendEvent("ON_DISMISSED");
		}
		
		// Every direct child follows the flag, while this object stays active so Update keeps
		// polling.
		foreach(Transform child in this.transform)
		{
			child.gameObject.SetActive(m_enabled);
		}
		
		if(m_enabled)
		{
			// The icon shows "Ready" once the objective is complete and "Early" before that,
			// matching the path OnClick will take.
			if(m_extractionLogic.IsObjectiveComplete())
			{
				m_iconState.SetState("Ready", false);
			}
			else
			{
				m_iconState.SetState("Early", false);
			}
		}
	}
	
	private void OnClick()
	{
		if(m_extractionLogic.IsObjectiveComplete())
		{
			CallForExtraction();
		}
		else
		{
			// Time is paused while the dialog is open; ConfirmExtraction removes this request for
			// either answer.
			TimeScaleController.Instance().AddPauseRequest(this.gameObject, 0.0f);
			YesNoDialog.InitScreen(Localization.Get("TEXT_ConfirmExtractEarly"), new YesNoCallback(ConfirmExtraction));
			FEScreenManager.Instance().PushScreen("YesNoDialog");
		}
	}
	
	private void ConfirmExtraction(bool confirm)
	{
		TimeScaleController.Instance().RemovePauseRequest(this.gameObject);
		if(!confirm)
		{
			return;
		}
		CallForExtraction();
	}
	
	private void CallForExtraction()
	{
		m_fsm.SendEvent("ON_CLICK");
		m_extractionLogic.CallForExtraction(true, true);
	}
}
