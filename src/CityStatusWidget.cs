/*
 * Fills the city status panel for one location: population, infection threat and an
 * action-required label chosen by the location state. It hides itself for a negative id, a null
 * location, a side-mission location or a meteor location. OnInfectionStateChanged switches between
 * infected and uninfected views, and refreshes the threat widget when the value is "INFECTED".
 */
using UnityEngine;

class CityStatusWidget : MonoBehaviour
{
	CityStatusPopulationWidget m_population;
	SimpleStateMachine m_infectionState;
	CityStatusInfectedWidget m_infectedStateWidget;
	ShowHideWidget m_showHide;
	GlobeLocationData m_locationData;

	// Use this for initialization
	void Awake() 
	{
		// m_infectionState and m_infectedStateWidget are both taken from the same
		// "CODE_InfectionState" child.
		m_infectionState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_InfectionState", true);
		m_population = GameObjectUtils.GetChildComponent<CityStatusPopulationWidget>(transform, "POPULATION", true);
		m_infectedStateWidget = GameObjectUtils.GetChildComponent<CityStatusInfectedWidget>(transform, "CODE_InfectionState", true);
		m_showHide = gameObject.GetComponent<ShowHideWidget>();
	}

	public void Init(int locationId, LocationMissionUtils.eLocationState state)
	{
		if (locationId < 0)
		{
			m_showHide.Hide();
			return;
		}

		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
		Init(data, state);
	}

	public void Init(GlobeLocationData data, LocationMissionUtils.eLocationState state)
	{
		if (data == null || data.IsSideMissionLocation() || data.GetLocationType() == GlobeLocationData.eLocationType.METEOR)
		{
			m_showHide.Hide();
			return;
		}

		// Stored only after the checks pass, so OnInfectionStateChanged works on the last location
		// that passed them.
		m_locationData = data;

		m_population.Init(data);
		m_infectedStateWidget.Init(data);
		SetStatus(state);
		
		m_showHide.Show();
	}

	public void SetStatus(LocationMissionUtils.eLocationState state)
	{
		UIDataDictionary data = gameObject.GetComponent<UIDataDictionary>();
		// The text key is built from the enum value's name, so renaming an eLocationState value
		// needs a matching localization key.
		data.SetVariable("ActionRequired_Label", Localization.Get("TEXT_City_Status_Action_" + state), true);
	}

	void OnInfectionStateChanged(object obj)
	{
		// A non-string payload throws InvalidCastException here.
		string val = (string)obj;

		if (val == "INFECTED")
		{
			m_infectedStateWidget.Init(m_locationData);
			m_infectionState.SetState("INFECTED");
		}
		else
		{
			m_infectionState.SetState("UNINFECTED");
		}
	}
}
