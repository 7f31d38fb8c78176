/*
 * Singleton panel that shows details of the selected globe location through its child widgets.
 * Init picks the location, and a new one starts ShowNewLocation. That coroutine hides every child
 * ShowHideWidget, waits until all report hidden, sets the data-dictionary variables, works out the
 * location state and initialises each child. Update watches the shown location and reruns the
 * coroutine when its state changes. m_locationData is the selection, while m_showingLocation is
 * set only once the coroutine has finished filling the panel for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocationStatusWidget : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance() returns null before then, and the last widget to wake if more
	/// than one exists.
	/// </summary>
	private static LocationStatusWidget g_instance = null;
	public static LocationStatusWidget Instance()
	{
		return g_instance;
	}

	LocationStatusTitleWidget m_title;
	CityStatusWidget m_cityStatus;
	SideMissionStatusWidget m_sideMissionStatus;
	ProtectionCityStatusWidget m_protectionStatus;
	MeteorStatusWidget m_meteorStatusWidget;

	CityInfectionHealthWidget m_health;
	UIDataDictionary m_dataDictionary;
	GlobeLocationData m_locationData;
    GlobeLocationData m_showingLocation;
	LocationMissionUtils.eLocationState m_status;

	/// <summary>
	/// Collected with inactive children included, so Hide and IsHidden cover widgets that start
	/// switched off.
	/// </summary>
	ShowHideWidget[] m_showHideWidgets;

	int m_helicopterID = -1;

	private void Awake()
	{
		g_instance = this;	
		m_title = gameObject.GetComponentInChildren<LocationStatusTitleWidget>();
		m_cityStatus = gameObject.GetComponentInChildren<CityStatusWidget>();
		m_sideMissionStatus = gameObject.GetComponentInChildren<SideMissionStatusWidget>();
		m_protectionStatus = gameObject.GetComponentInChildren<ProtectionCityStatusWidget>();
		m_meteorStatusWidget = gameObject.GetComponentInChildren<MeteorStatusWidget>();
		m_health = gameObject.GetComponentInChildren<CityInfectionHealthWidget>();
		m_dataDictionary = gameObject.GetComponent<UIDataDictionary>();
		m_showHideWidgets = gameObject.GetComponentsInChildren<ShowHideWidget>(true);
	}

	private void Start() 
	{
		Hide();
	}

	public void Init(int locationId)
	{
		if (locationId < 0)
		{
			Init(null);
			return;
		}

		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
		Init(data);
	}

	public GlobeLocationData GetSelectedLocation()
	{
		return m_locationData;
	}

	void Hide()
	{
		// Passing null clears the health widget's location so its per-frame Update stops drawing.
		m_health.Init(null);

		foreach (ShowHideWidget widget in m_showHideWidgets)
		{
			widget.Hide();
		}
	}

	public void Init(GlobeLocationData location)
	{
		if (location == null) 
		{
			m_showingLocation = null;
			m_locationData = null;

			Hide();
			return;
		}

		// Reselecting the current location does not rebuild the panel; it only spins the globe to
		// it.
		if (m_locationData == location)
		{
			GlobeController.Instance().AutoSpinToLocation(location.GetCoords());
			return;
		}

		m_locationData = location;
		m_helicopterID = m_locationData.GetHelicopterID();

		StartCoroutine(ShowNewLocation());
	}

	private bool IsHidden()
	{
		foreach (ShowHideWidget widget in m_showHideWidgets)
		{
			if (!widget.IsHidden())
			{
				return false;
			}
		}

		return true;
	}

	IEnumerator ShowNewLocation()
	{
		Hide();

		// yield return 0 waits one frame per check, so the panel is filled only after every
		// child's hide has finished.
		while (!IsHidden())
		{
			yield return 0;
		}

		// The selection can become null during the wait. Then m_status keeps its old value and
		// every child receives null.
		if (m_locationData != null)
		{
			m_dataDictionary.SetVariable("LocationName_Label", m_locationData.GetLocationName(), false);
			// Meteor locations count as infected for this flag even when IsInfected is false.
			m_dataDictionary.SetVariable("Infection_State", IsInfectedState(m_locationData) ? "INFECTED" : "UNINFECTED", false);
			m_dataDictionary.UpdateVariables();

			m_status = LocationMissionUtils.CalculateLocationState(m_locationData);
		}


		m_title.Init(m_locationData, m_status);
		m_cityStatus.Init(m_locationData, m_status);
		m_sideMissionStatus.Init(m_locationData);
		m_protectionStatus.Init(m_locationData);
		m_meteorStatusWidget.Init(m_locationData);
		m_health.Init(m_locationData);

        // Set last so Update stays idle until the panel has been filled for the current selection.
        m_showingLocation = m_locationData;
	}

	private bool IsInfectedState(GlobeLocationData location) 
	{
		return location.IsInfected() || location.GetLocationType() == GlobeLocationData.eLocationType.METEOR;
	}

	private void Update()
	{
        // No polling while nothing is shown or a new selection has not been displayed yet.
        if (m_showingLocation == null || m_showingLocation != m_locationData)
        {
            return;
        }

		LocationMissionUtils.eLocationState status = LocationMissionUtils.CalculateLocationState(m_showingLocation);
		// A state change, e.g. a location becoming infected, hides and refills the whole panel.
		if (m_status != status)
		{
			StartCoroutine(ShowNewLocation());
		}

		int helicopterdID = m_locationData.GetHelicopterID();
		if (m_helicopterID != helicopterdID)
		{
			m_helicopterID = helicopterdID;
		}
	}

	public void OnPanToLocation()
	{
		GlobeController.Instance().AutoSpinToLocation(m_locationData.GetCoords());	
	}
}
