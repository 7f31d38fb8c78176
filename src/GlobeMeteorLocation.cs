/*
 * Presents one meteor on the globe. Awake caches the PlayMaker FSM and a secondary effect state
 * machine and clears the effect. OnInit names the location, marks it as a meteor and finds or
 * creates the meteor's data from its position. Update writes an eState value as an int into the
 * FSM's "meteorState" variable every frame. OnMeteorDestroyed picks a secondary effect size and
 * timing from the meteor's activity.
 */
using UnityEngine;

public class GlobeMeteorLocation : MonoBehaviour
{
	/// <summary>
	/// Written to the FSM as ints 0 to 3, so reordering the members changes what the FSM receives.
	/// </summary>
	enum eState 
	{
		CAN_NOT_BE_DESTROYED,
		CAN_BE_DESTROYED,
		DYING,
		DEAD,
	}
	
	private GlobeMeteorLocationData 	m_data;
	private PlayMakerFSM	 			m_fsm;
	
	private SimpleStateMachine			m_secondaryFX;

	
	private void Awake()
	{
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		m_secondaryFX = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform,"CODE_SecondaryFX",true);
		m_secondaryFX.SetState("NONE",false);
	}

	
	private void OnInit(GlobeLocationData locationData)
	{
		// The display name is looked up under "TEXT_" followed by the object name.
		locationData.SetLocationName(Localization.Get("TEXT_" + name));
		locationData.SetLocationType(GlobeLocationData.eLocationType.METEOR);

		m_data = GlobeDataController.Instance().FindOrCreateMeteor(locationData.GetID(), name, 
			Globe.Instance().GetLongLatFromLocal(transform.localPosition),transform.position);

		UIButtonMessage[] buttonMessages = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		// Includes inactive buttons, so every button sends its message to this object, where
		// OnMeteorClicked can receive it.
		foreach(UIButtonMessage message in buttonMessages)
		{
			message.target = gameObject;
		}
		
		m_secondaryFX.SetState("NONE",true);
	}
	
	
	
	
	
	public void OnMeteorClicked()
	{
		FrontEndStateController.Instance().OnMeteorSelected(m_data);
	}
	
	
	public void OnMeteorDestroyed(GlobeMeteorLocationData data)
	{
		// Called for every meteor on any destruction; ones not yet destroyed just clear their
		// effect.
		if (m_data.IsDestroyed() == false)
		{
			m_secondaryFX.SetState("NONE",false);
			return;
		}
		
	
		// if it's this meteor
		if (data == m_data)
		{
			GlobeAudioClip globeAudioClip = gameObject.GetComponent<GlobeAudioClip>();
			globeAudioClip.PlayOneShot();
		}

		float val = m_data.GetActivity();
		
		// Activity 0.96 gives LARGE, 0.7 MEDIUM, 0.3 SMALL; zero gives NONE and returns before the
		// timing is set.
		if (val > 0.95f)
			m_secondaryFX.SetState("LARGE",true);
		else if (val > 0.6f)
			m_secondaryFX.SetState("MEDIUM",true);
		else if (val > float.Epsilon)
			m_secondaryFX.SetState("SMALL",true);
		else
		{
			m_secondaryFX.SetState("NONE",true);
			return;
		}
		
		PlayMakerFSM fsm = m_secondaryFX.GetCurrentStateGameObject().GetComponent<PlayMakerFSM>();
		// Lerps from 1 to 6 seconds, so activity 0.5 gives a wait of 3.5.
		fsm.FsmVariables.GetFsmFloat("waitTime").Value = Mathf.Lerp(5.0f - 4.0f, 11.0f - 5.0f, val);
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	/// Monobehaviors
	///////////////////////////////////////
	///////////////////////////////////////
	
	void Update()
	{
		HutongGames.PlayMaker.FsmInt fsm = m_fsm.FsmVariables.GetFsmInt("meteorState");
		
		// A destroyed meteor shows DYING while any activity remains and DEAD once it reaches zero;
		// otherwise the pressure control decides.
		if (m_data.IsDestroyed() == true)
		{
			if (m_data.GetActivity() > float.Epsilon)
			{
				fsm.Value = (int)eState.DYING;
			}
			else
			{
				fsm.Value = (int)eState.DEAD;
			}
		}
		else if (OutbreakPressureControl.Instance() != null && OutbreakPressureControl.Instance().CanMeteorBeDestroyed())
		{
			fsm.Value = (int)eState.CAN_BE_DESTROYED;
		}
		else
		{
			fsm.Value = (int)eState.CAN_NOT_BE_DESTROYED;
		}
	}
}
