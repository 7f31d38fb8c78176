/*
 * Displays a helicopter's stats: a capacity label and sliders for firepower, fuel and speed. The
 * capacity and firepower rows are hidden when their value is zero. The grid is then repositioned
 * so the remaining rows close up.
 */
using UnityEngine;

class HelicopterStatsWidget : MonoBehaviour 
{
	/// <summary>
	/// Values index m_statNodes and NUM_STATS sizes that array, so a new stat must go before
	/// NUM_STATS.
	/// </summary>
	enum eStat
	{
		SPEED = 0,
		FIREPOWER,
		FUEL,
		CAPACITY,
		NUM_STATS
	}

	HelicopterData m_helicopter;

	UILabel m_capacityLabel;
	UISlider m_firepower;
	UISlider m_fuel;
	UISlider m_speed;

	SRUIGrid m_statsGrid;
	GameObject[] m_statNodes = new GameObject[(int)eStat.NUM_STATS];

	private void Awake()
	{
		m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CapacityLabel", true);
		m_firepower = GameObjectUtils.GetChildComponent<UISlider>(transform, "FirepowerSlider", true);
		m_fuel = GameObjectUtils.GetChildComponent<UISlider>(transform, "FuelSlider", true);
		m_speed = GameObjectUtils.GetChildComponent<UISlider>(transform, "SpeedSlider", true);

		m_statNodes[(int)eStat.SPEED] = GameObjectUtils.FindChildGameObject(transform, "0_Speed");
		m_statNodes[(int)eStat.FIREPOWER] = GameObjectUtils.FindChildGameObject(transform, "1_Firepower");
		m_statNodes[(int)eStat.FUEL] = GameObjectUtils.FindChildGameObject(transform, "2_Fuel");
		m_statNodes[(int)eStat.CAPACITY] = GameObjectUtils.FindChildGameObject(transform, "3_Capacity");
		m_statsGrid = GameObjectUtils.GetChildComponent<SRUIGrid>(transform, "Grid", true);
	}
		
	public void OnSetHelicopter(HelicopterData helicopter)
	{
		m_helicopter = helicopter;
		UpdateView();
	}
	
	private void UpdateView()
	{
		if (m_helicopter == null)
		{
			return;
		}

		// Id -1 shows only the capacity, e.g. "6". Owned helicopters show soldiers aboard over
		// capacity, e.g. "3/6".
		if (m_helicopter.GetID() == -1) // this is the ID that we use for available but unowned helicopters
		{
			m_capacityLabel.text = "" + m_helicopter.m_capacity;
		}
		else
		{		
			int soldiersOnHelicopter = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID());
            m_capacityLabel.text = soldiersOnHelicopter + "/" + m_helicopter.m_capacity;
		}

		m_firepower.value = m_helicopter.GetMaxFirepower();
		m_speed.value = CalcSpeedStat();
		m_fuel.value = m_helicopter.m_maxFuel;

		m_statNodes[(int)eStat.CAPACITY].SetActive(m_helicopter.m_capacity > 0);
		m_statNodes[(int)eStat.FIREPOWER].SetActive(m_helicopter.GetMaxFirepower() > 0);
		// Must follow the SetActive calls so the layout reflects which rows are now hidden.
		m_statsGrid.Reposition();
	}

	private float CalcSpeedStat()
	{
		// Speed 20 to 85 maps onto 0 to 1 and is clamped: 52.5 gives 0.5, 10 gives 0 and 100 gives
		// 1.
		return Mathf.InverseLerp(20, 85, m_helicopter.m_speed);
	}
}
