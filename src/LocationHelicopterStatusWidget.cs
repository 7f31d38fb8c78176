/*
 * Shows the squad name and equipment icon of the helicopter on route to a location. It hides
 * itself for a negative id, a null location or no helicopter on route. Clicking passes that
 * helicopter to the front-end state controller.
 */
using UnityEngine;

class LocationHelicopterStatusWidget : MonoBehaviour
{
	ShowHideWidget m_showHide;
	GlobeLocationData m_locationData;

	void Awake() 
	{
		m_showHide = gameObject.GetComponent<ShowHideWidget>();
	}

	public void OnHelicopterClicked()
	{
		// Uses the location stored by the last Init that passed its checks; before any such Init,
		// m_locationData is null.
		HelicopterData selectedHeli = HelicopterDataController.Instance().GetHelicopter(m_locationData.GetHelicopterID(), true);
        FrontEndStateController.Instance().OnHelicopterSelected(selectedHeli);
	}

	public void Init(int locationId)
	{
		if (locationId < 0)
		{
			m_showHide.Hide();
			return;
		}

		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
		Init(data);
	}
	

	public void Init(GlobeLocationData data)
	{
		if (data == null || !data.IsHelicopterOnRoute())
		{
			m_showHide.Hide();
			return;
		}

		m_locationData = data;
		// The GameObject is activated before Show so the show runs on an active object.
		gameObject.SetActive(true);

		HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(m_locationData.GetHelicopterID(), true);
		NGUIUtils.SetChildLabel(transform, "CODE_TeamName", helicopter.GetSquadName(), true);
	
		EquipmentIconWidget widget = gameObject.GetComponentInChildren<EquipmentIconWidget>();
        widget.OnSetEquipmentID(helicopter.GetEquipmentID());

		m_showHide.Show();
	}
}
