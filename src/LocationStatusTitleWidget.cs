/*
 * Shows a location's name and a row of helicopter-type icons, with one child per type, each
 * enabled when that type is usable in the location's state. Init hides the widget for a negative
 * id or a null location. Otherwise it stores the status, refreshes the icons and then shows the
 * widget.
 */
using UnityEngine;

class LocationStatusTitleWidget : MonoBehaviour
{
	UILabel m_locationName;
	Transform m_helicopterTypesParent;
	LocationMissionUtils.eLocationState m_status;
	ShowHideWidget m_showHide;
	GlobeLocationData m_locationData;

	void Awake()
	{
		m_locationName = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_LocationLabel", true);
		m_helicopterTypesParent = GameObjectUtils.FindChildTransform(transform, "HELICOPTER_TYPES");
		m_showHide = gameObject.GetComponent<ShowHideWidget>();
	}

	public void Init(int locationId, LocationMissionUtils.eLocationState status)
	{
		if (locationId < 0)
		{
			m_showHide.Hide();
			return;
		}

		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
		Init(data, status);
	}

	public void Init(GlobeLocationData data, LocationMissionUtils.eLocationState status)
	{
		if (data == null)
		{
			m_showHide.Hide();
			return;
		}

		m_locationData = data;
		m_status = status;

		UpdateHelicopterTypes();

		m_locationName.text = m_locationData.GetLocationName();
		m_showHide.Show();
	}

	void UpdateHelicopterTypes()
	{
		// Which types are usable depends only on the stored state, not on the location itself.
		LocationMissionUtils.eHelicopterTypes[] usableHelicopterTypes = LocationMissionUtils.GetUsableHelicopterTypes(m_status);

		SetHelicopterType(LocationMissionUtils.eHelicopterTypes.A_GROUND_ASSAULT, ContainsHelicopterType(usableHelicopterTypes, LocationMissionUtils.eHelicopterTypes.A_GROUND_ASSAULT));
		SetHelicopterType(LocationMissionUtils.eHelicopterTypes.B_AIR_ATTACK, ContainsHelicopterType(usableHelicopterTypes, LocationMissionUtils.eHelicopterTypes.B_AIR_ATTACK));
		SetHelicopterType(LocationMissionUtils.eHelicopterTypes.C_CLEANUP, ContainsHelicopterType(usableHelicopterTypes, LocationMissionUtils.eHelicopterTypes.C_CLEANUP));
        // Evacuation is always switched off, whatever the usable list holds.
        SetHelicopterType(LocationMissionUtils.eHelicopterTypes.D_EVACUATION, false);
	}
	
	/// <summary>
	/// Linear scan; an empty array yields false for every type, hiding those icons.
	/// </summary>
	bool ContainsHelicopterType(LocationMissionUtils.eHelicopterTypes[] types, LocationMissionUtils.eHelicopterTypes lookFor)
	{
		foreach (LocationMissionUtils.eHelicopterTypes type in types) 
		{
			if (type == lookFor) 
			{
				return true;
			}
		}

		return false;
	}

	void SetHelicopterType(LocationMissionUtils.eHelicopterTypes type, bool toggle)
	{
		// The child is found by the enum value's name, so each child under HELICOPTER_TYPES must
		// be named exactly like its value, e.g. "B_AIR_ATTACK". The local named transform hides
		// the component's own transform property.
		Transform transform = m_helicopterTypesParent.FindChild(type.ToString());
		transform.gameObject.SetActive(toggle);
	}
}
