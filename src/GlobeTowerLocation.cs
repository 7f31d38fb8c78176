/*
 * Shows one tower site: a buy button, a building indicator and, once built, an instantiated tower
 * model. OnInit finds or creates the site's tower data and gives it the target links set on this
 * component. A non-null m_towerGameObject means a tower stands here; while it does,
 * EnableBuyButton and DisableBuyButton do nothing. Creating a tower replaces any model already
 * present, and removing one destroys the model and shows the buy button again.
 */
using UnityEngine;

public class GlobeTowerLocation : MonoBehaviour
{
	public GlobeLocationLink[] 	m_links;
	
	GlobeLocationData 			m_locationData;
	GlobeTowerLocationData		m_towerLocationData;
	
	GameObject					m_buyState;
	GameObject					m_buildingState;
	GameObject					m_towerGameObject;
	
	public void Awake()
	{
		m_buyState = GameObjectUtils.FindChildGameObject(transform,"BuyState").gameObject;
		
		m_buildingState = GameObjectUtils.FindChildGameObject(transform,"BuildingState");
		// The building indicator stays hidden until OnTowerBuilding.
		GameObjectUtils.SetActiveRecursively(m_buildingState,false);
	}
	
	
	private void OnInit(GlobeLocationData data)
	{
		m_locationData = data;
		m_locationData.SetLocationType(GlobeLocationData.eLocationType.TOWER);
		m_towerLocationData = TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(m_locationData.GetID());
		
		// Give the tower its target links
		foreach(GlobeLocationLink link in m_links)
		{
			// Each link assigned on this component adds its link data as a target of this tower.
			m_towerLocationData.AddTowerTargetLink(link.GetLinkData());
		}
		
		// Includes inactive buttons, so hidden buy buttons also send their messages here.
		UIButtonMessage[]	buttonMessages = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach(UIButtonMessage message in buttonMessages)
		{
			message.target = gameObject;
		}
	}
	
	private void OnProfileUpdated()
	{
	}
	
	///////////////////////////////////////
	///////////////////////////////////////
	/// Misc
	///////////////////////////////////////
	///////////////////////////////////////
	
	private void OnBuyTowerClicked()
	{
		// The chosen location is stored before the selection is reported.
		FrontEndStateController.Instance().SetPotentialTowerLocation(m_towerLocationData.GetLocationID());
		FrontEndStateController.Instance().OnBuyTowerNodeSelected(m_locationData);			
	}
		
	private void OnTowerPressed()
	{
	}
	
	private void OnTowerReleased()
	{
	}
	
	public void OnTowerAvailable()
	{
		GameObjectUtils.SetActiveRecursively(m_buyState,true);
	}
	
	public void EnableBuyButton()
	{
		// Skipped while a tower stands, so turning buy buttons on never shows one over a built
		// tower.
		if (m_towerGameObject == null)
		{
			GameObjectUtils.SetActiveRecursively(m_buyState, true);
		}
	}
	
	public void DisableBuyButton()
	{
		if (m_towerGameObject == null)
		{
			GameObjectUtils.SetActiveRecursively(m_buyState, false);
		}
	}
	
	public void OnTowerBuilding()
	{
		GameObjectUtils.SetActiveRecursively(m_buildingState,true);
		GameObjectUtils.SetActiveRecursively(m_buyState,false);
	}

	public void OnTowerBuildingCanceled()
	{
		GameObjectUtils.SetActiveRecursively(m_buildingState,false);
		// Cancelling also hides the buy button; it stays hidden until another call shows it.
		GameObjectUtils.SetActiveRecursively(m_buyState,false);
	}
	
	public void OnTowerCreated(GlobeTowerData tower)
	{	
		// Any older model is destroyed first, so repeated creation, such as a profile reload,
		// leaves one model.
		if (m_towerGameObject != null)
		{
			Destroy(m_towerGameObject);
			m_towerGameObject = null;
		}
		
		GameObjectUtils.SetActiveRecursively(m_buyState,false);
		GameObjectUtils.SetActiveRecursively(m_buildingState,false);
		
		// The prefab comes from a Resources folder by the tower's model name, and the copy is
		// given an identity local transform so it sits exactly on this site.
		GameObject prefab = Resources.Load("Frontend15/TowerModels/" + tower.GetModelName(), typeof(GameObject)) as GameObject;
		m_towerGameObject = Instantiate(prefab) as GameObject;
		m_towerGameObject.transform.parent = transform;
		m_towerGameObject.transform.localPosition = Vector3.zero;
		m_towerGameObject.transform.localRotation = Quaternion.identity;
		m_towerGameObject.transform.localScale = Vector3.one;
		
		TowerMapObject towerMapObject = m_towerGameObject.GetComponent<TowerMapObject>();
		towerMapObject.Init(tower);
		
		// The culler is optional on a site; when present it is refreshed after the model is added.
		GlobeCulledObject culledObject = gameObject.GetComponent<GlobeCulledObject>();
		if (culledObject != null)
			culledObject.Refresh();
	}
	
	public void OnTowerRemoved()
	{
		DestroyTurret();
	}
	
	public void OnTowerDamaged()
	{
		m_towerGameObject.SendMessage("OnTowerDamaged");
	}
	
	public void OnTowerRepaired()
	{
		m_towerGameObject.SendMessage("OnTowerRepaired");
	}
	
	public void DestroyTurret()
	{
		if (m_towerGameObject != null)
		{
			Destroy(m_towerGameObject);
			m_towerGameObject = null;
		}
		
		// Always shows the buy button; GlobeTowerRenderer then re-applies its own visibility flag
		// where needed.
		GameObjectUtils.SetActiveRecursively(m_buyState, true);
	}
	
	public void SendTowerMessage(string msg, object obj)
	{
		if (m_towerGameObject != null)
		{
			// Does nothing when no tower model exists.
			m_towerGameObject.SendMessage(msg, obj);
		}
	}

}
