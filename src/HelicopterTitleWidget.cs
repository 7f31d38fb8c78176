/*
 * Heads a helicopter panel with its name and equipment icon, and shows current fuel as a slider
 * and a floored percent. Update refreshes the fuel display every frame.
 */
using UnityEngine;

class HelicopterTitleWidget : MonoBehaviour 
{
	HelicopterData m_helicopter;
	UILabel m_fuelLabel;
	UISlider m_fuelSlider;

	void Awake()
	{
		m_fuelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Fuel", true);
		m_fuelSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_CurrentFuelSlider", true);
	}

	public void OnSetHelicopter(HelicopterData helicopter)
	{
		m_helicopter = helicopter;

		if (m_helicopter != null)
		{
			NGUIUtils.SetChildLabel(transform, "CODE_HelicopterName", m_helicopter.GetNiceName(), true);
			EquipmentIconWidget widget = gameObject.GetComponentInChildren<EquipmentIconWidget>();
			widget.OnSetEquipmentID(m_helicopter.GetEquipmentID());
		}
		else
		{
			// A null helicopter clears the name but leaves the icon as it was.
			NGUIUtils.SetChildLabel(transform, "CODE_HelicopterName", string.Empty, true);
		}

		Update();
	}

	private float CalcSpeedStat()
	{
		return Mathf.InverseLerp(20, 85, m_helicopter.m_speed);
	}

	void Update()
	{
		if (m_helicopter == null)
		{
			return;
		}

		// Fuel over max fuel, e.g. 37.5 of 50 gives 0.75 and "75%"; flooring makes 0.999 read
		// "99%".
		float fuelPct = m_helicopter.GetFuel() / m_helicopter.m_maxFuel;
		m_fuelSlider.value = fuelPct;
		m_fuelLabel.text = Mathf.FloorToInt(fuelPct * 100) + "%";
	}
}
