/*
 * Drives a city's population panel. Init resolves location data, hides the object for non-cities,
 * picks a capacity state from the maximum population, then looks up the percentage label and
 * slider inside that state's object. Unity's per-frame Update then refreshes the fill and a status
 * line chosen in priority order.
 */
using UnityEngine;

internal class CityStatusPopulationWidget : MonoBehaviour
{
	UILabel m_populationPercentage;
	UILabel m_populationStatus;
	UISprite m_populationSlider;
	
	SimpleStateMachine m_populationCapacity;
	
	// Current location data
	GlobeLocationData m_locationData;

	
	private void Awake()
	{
		m_populationCapacity = gameObject.GetComponentInChildren<SimpleStateMachine>();	
		// The status label is found once here; the percentage label and slider live under the
		// capacity state, so Init looks them up.
		m_populationStatus = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PopulationStatus", true);
	}
	
	public void Init(int locationId)
	{
		if(locationId < 0)
		{
			Hide();
			return;
		}
		
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(locationId);
		Init(locationData);
	}
	
	public void Init(GlobeLocationData data)
	{
		bool isCity = (data != null && data.GetLocationType() == GlobeLocationData.eLocationType.CITY);
		if(isCity == false)
		{
			Hide();
			return;
		}
		
		Show();
		m_locationData = data;
		
		
		// For example, a maximum population of 0.6 fails the first check and picks Capacity_Mid.
		if(m_locationData.GetMaxPopulation() >= 0.99f)
		{
			m_populationCapacity.SetState("Capacity_Large", false);
		}
		else if(m_locationData.GetMaxPopulation() >= 0.5f)
		{
			m_populationCapacity.SetState("Capacity_Mid", false);
		}
		else
		{
			m_populationCapacity.SetState("Capacity_Small", false);
		}
			
		
		// This must follow SetState so the lookups below find the children of the newly active
		// state.
		Transform currentStateTransform = m_populationCapacity.GetCurrentStateGameObject().transform;
		
		m_populationPercentage = GameObjectUtils.GetChildComponent<UILabel>(currentStateTransform, "CODE_PopulationPercentage", true);
		m_populationSlider = GameObjectUtils.GetChildComponent<UISprite>(currentStateTransform, "CODE_PopulationSlider", true);
		
		
		Update();
	}
	
		
	
	private void Show()
	{
		gameObject.SetActive(true);
	}
	
	private void Hide()
	{
		gameObject.SetActive(false);
	}
	
	
	private void Update()
	{
		if(m_locationData == null)
			return;
		
		// For example, 0.3 / 0.6 gives 0.5, shown as "50%" with the slider half filled.
		float currentPercent = (m_locationData.GetCurrentPopulation() / m_locationData.GetMaxPopulation());
		
		m_populationPercentage.text = Mathf.CeilToInt(currentPercent * 100) + "%";
		
		m_populationSlider.fillAmount = currentPercent;
		
		
		// Infection is checked first, so a populated city linked to a pod reads as being infected
		// even while evacuating.
		if(m_locationData.GetCurrentPopulation() > 0 && m_locationData.IsLinkedToZomPod())
		{
			m_populationStatus.text = "<< " + Localization.Get("TEXT_BEING_INFECTED") + " >>";
		} 
		else if(m_locationData.IsEvacuating())
		{
			m_populationStatus.text = "<< " + Localization.Get("TEXT_EVACUATING") + " >>";
		}
		else if(m_locationData.GetCurrentPopulation() <= float.Epsilon)
		{
			m_populationStatus.text = "<< " + Localization.Get("TEXT_EVACUATED") + " >>";
		}
		else if(m_locationData.IsPopulationTrapped() == true)
		{
			m_populationStatus.text = "<< " + Localization.Get("TEXT_TRAPPED") + " >>";
		} 
		else
		{
			m_populationStatus.text = "<< " + Localization.Get("TEXT_SAFE") + " >>";
		}
	}
	
	
}
