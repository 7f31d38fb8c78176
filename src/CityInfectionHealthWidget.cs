/*
 * Shows a location's health bar and whole-number percentage only while a helicopter on route to
 * that location is attacking it. Init stores the location and draws at once. Update then redraws
 * every frame from the same stored location. Init hides the widget for a null or uninfected
 * location. Update hides it whenever no helicopter is attacking or health has reached zero.
 */
using UnityEngine;

class CityInfectionHealthWidget : MonoBehaviour
{
	GlobeLocationData m_locationData;

	UISprite m_health;
	UILabel m_healthPercentage;
	ShowHideWidget m_showHide;

	// Use this for initialization
	void Awake() 
	{
		m_health = GameObjectUtils.GetChildComponent<UISprite>(transform, "CODE_HealthSlider", true);
		m_healthPercentage = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_HealthPercentage", true);
		m_showHide = gameObject.GetComponent<ShowHideWidget>();
	}

	public void Init(GlobeLocationData data)
	{
		m_locationData = data;
		// m_locationData is stored before this check, so an uninfected location is still polled by
		// Update, which shows the widget once an attack begins.
		if (data == null || !data.IsInfected())
		{
			m_showHide.Hide();
			return;
		}

		Update();
	}

	// Update is called once per frame
	void Update()
	{
		if (m_locationData == null)
		{
			return;
		}

		if (!IsHelicopterAttacking()) 
		{
			m_showHide.Hide();
			return;
		}


		// Health is used as a 0 to 1 fraction: the fill takes it directly and the label floors it
		// times 100, e.g. 0.456 fills 45.6% and reads "45%".
		if (m_locationData.GetHealth() <= Mathf.Epsilon)
		{
			m_health.fillAmount = 0f;
			m_healthPercentage.text = "0%";
			m_showHide.Hide();
			return;
		}

		m_showHide.Show();
		m_health.fillAmount = m_locationData.GetHealth();

		m_healthPercentage.text = Mathf.FloorToInt(m_locationData.GetHealth() * 100) + "%";
	}

	private bool IsHelicopterAttacking()
	{
		HelicopterData helicopter = null;
		if (m_locationData.IsHelicopterOnRoute())
		{
			helicopter = HelicopterDataController.Instance().GetHelicopter(m_locationData.GetHelicopterID(), true);
		}

		return helicopter != null && helicopter.IsAttacking();
	}
}
