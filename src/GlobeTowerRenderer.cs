/*
 * Routes tower and helicopter signals to the matching tower sites. Each handler turns the data's
 * location ID into a GlobeLocation through the GlobeLocationRenderer on the same object, then uses
 * that location's GlobeTowerLocation component. m_usedLocations records sites with a model so a
 * profile reload can destroy them before rebuilding. m_towerBuyButtonsVisible remembers whether
 * buy buttons should show and is applied again after rebuilds and removals. Awake needs a
 * GlobeLocationRenderer on the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerRenderer : MonoBehaviour
{
	GlobeLocationRenderer 		m_locationRenderer;
	
	GlobeTowerLocation[] 		m_towerLocations;
	/// <summary>
	/// Remembered state of the buy buttons, applied after rebuilds and removals.
	/// </summary>
	bool 						m_towerBuyButtonsVisible;
	/// <summary>
	/// Sites that currently hold a tower model; 16 is only the starting capacity.
	/// </summary>
	List<GlobeTowerLocation> 	m_usedLocations = new List<GlobeTowerLocation>(16);
	
	///////////////////////////////////////
	/// Instance
	
	static GlobeTowerRenderer g_instance = null;
	
	public static GlobeTowerRenderer Instance()
	{
		return g_instance;
	}
	
	///////////////////////////////////////
	/// Mono
	
	void Awake()
	{
		m_locationRenderer = gameObject.GetComponent<GlobeLocationRenderer>();
		// Active tower sites only, since the default call skips inactive children.
		m_towerLocations = gameObject.GetComponentsInChildren<GlobeTowerLocation>();
	}

	void Start ()
	{
		g_instance = this;
		
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
		SigslotController.RegisterSlot(this, "OnTowerAvailable");
		SigslotController.RegisterSlot(this, "OnTowerCreated");
		SigslotController.RegisterSlot(this, "OnTowerRemoved");
		SigslotController.RegisterSlot(this, "OnTowerDamaged");
		SigslotController.RegisterSlot(this, "OnTowerRepaired");
		SigslotController.RegisterSlot(this, "OnTowerBuilding");
		SigslotController.RegisterSlot(this, "OnTowerBuildingCanceled");
		SigslotController.RegisterSlot(this, "OnHelicopterCreated");
		SigslotController.RegisterSlot(this, "OnHelicopterRemoved");
		
		// Can't always be shown, so just default to off
		TurnOffTowerBuyButtons();
		
		// Builds all towers from current data, then applies the flag, which is false at this
		// point.
		OnProfileUpdated ();
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
		SigslotController.UnRegisterSlot(this, "OnTowerAvailable");
		SigslotController.UnRegisterSlot(this, "OnTowerCreated");
		SigslotController.UnRegisterSlot(this, "OnTowerRemoved");
		SigslotController.UnRegisterSlot(this, "OnTowerDamaged");
		SigslotController.UnRegisterSlot(this, "OnTowerRepaired");
		SigslotController.UnRegisterSlot(this, "OnTowerBuilding");
		SigslotController.UnRegisterSlot(this, "OnTowerBuildingCanceled");
		SigslotController.UnRegisterSlot(this, "OnHelicopterCreated");
		SigslotController.UnRegisterSlot(this, "OnHelicopterRemoved");
	}
	
	public void TurnOnTowerBuyButtons()
	{
		foreach(GlobeTowerLocation tower in m_towerLocations)
		{
			tower.EnableBuyButton();
		}
		// Set after the loop so the flag matches what was applied.
		m_towerBuyButtonsVisible = true;
	}
	
	public void TurnOffTowerBuyButtons()
	{
		foreach(GlobeTowerLocation tower in m_towerLocations)
		{
			tower.DisableBuyButton();
		}
		m_towerBuyButtonsVisible = false;
	}
	
	///////////////////////////////////////
	/// Profile loading callbacks
	
	private void OnProfileUpdated()
	{
		// clean out all the turrets
		for(int i = 0; i < m_usedLocations.Count; i++)
		{
			// Each DestroyTurret also shows that site's buy button; the flag is applied below to
			// correct it.
			m_usedLocations[i].DestroyTurret();
		}
		m_usedLocations.Clear();
		
	
		// build all new turrets
		TowerLocationDataController locationController = TowerLocationDataController.Instance();
		List<GlobeTowerData> towers = locationController.GetActiveTowers();
		for(int i = 0; i < towers.Count; i++)
		{
			// OnTowerCreated adds each site back to m_usedLocations.
			OnTowerCreated(towers[i]);
		}
		
		// Needed because destroying towers showed buy buttons and creating them hid others.
		if (m_towerBuyButtonsVisible == true)
		{
			TurnOnTowerBuyButtons();
		}
		else
		{
			TurnOffTowerBuyButtons();
		}
	}	
	
	private void OnTowerAvailable(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation tower = location.GetComponent<GlobeTowerLocation>();
		tower.OnTowerAvailable();
	}
	
	private void OnTowerBuilding(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation tower = location.GetComponent<GlobeTowerLocation>();
		tower.OnTowerBuilding();
	}
	
	private void OnTowerBuildingCanceled(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation tower = location.GetComponent<GlobeTowerLocation>();
		tower.OnTowerBuildingCanceled();
	}
	
	private void OnTowerCreated(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerCreated(tower);
		
		// No duplicate check: creating a tower twice at one site adds it twice, and List.Remove
		// later takes out only the first entry.
		m_usedLocations.Add(towerLocation);
	}
	
	private void OnTowerRemoved(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerRemoved();
		// DestroyTurret has just shown the buy button, so the flag is applied to this site next.
		m_usedLocations.Remove(towerLocation);
		
		if (m_towerBuyButtonsVisible)
		{
			towerLocation.EnableBuyButton();
		}
		else
		{
			towerLocation.DisableBuyButton();
		}
	}
	
	private void OnTowerDamaged(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerDamaged();
	}
	
	private void OnTowerRepaired(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerRepaired();
	}
	
	private void OnHelicopterCreated(HelicopterData helicopter)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(helicopter.GetOutpostLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		// Sent to the tower model at the helicopter's outpost; dropped when that site has no
		// model.
		towerLocation.SendTowerMessage("OnHelicopterCreated", helicopter);
	}
	
	private void OnHelicopterRemoved(HelicopterData helicopter)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(helicopter.GetOutpostLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.SendTowerMessage("OnHelicopterRemoved", helicopter);
	}
}
