/*
 * Runs the control screen for one outpost's helicopter. On transition in, it resolves the selected
 * location to its tower and outpost, publishes the helicopter and tower to
 * FrontEndStateController, and pushes the helicopter into the child widgets, the line renderer and
 * the range renderer. Globe selection handlers either retarget the status and button widgets, or
 * change the selected location and rerun the transition-in setup when another outpost or
 * helicopter is picked. Transition out hides the lines and the range overlay. Selling clears the
 * helicopter everywhere and exits.
 */
using UnityEngine;

public class OutpostControlScreen : MonoBehaviour
{
	private HelicopterTitleWidget	m_helicopterTitle;
	private HelicopterStatsWidget	m_helicopterStats;
	private HelicopterSquadWidget	m_squadWidget;
	private LocationStatusWidget	m_locationStatusWidget;
	private HelicopterControlButtons m_helicopterButtons;
    private HelicopterLineRenderer	m_helicopterLines;
	private HelicopterStatusWidget	m_helicopterStatus;
	private GlobeTowerLocationData	m_towerLocationData;
	private GlobeOutPostTowerData	m_outpostData;
	private HelicopterData	m_helicopter;
	private int				m_salePrice;

	/// <summary>
	/// Child widgets are found once. The location status widget is fetched later through its
	/// singleton.
	/// </summary>
	private void Awake()
	{
		m_helicopterTitle = gameObject.GetComponentInChildren<HelicopterTitleWidget>();
		m_helicopterStats = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
		m_squadWidget = gameObject.GetComponentInChildren<HelicopterSquadWidget>();
		m_helicopterButtons = gameObject.GetComponentInChildren<HelicopterControlButtons>();
		m_helicopterStatus = gameObject.GetComponentInChildren<HelicopterStatusWidget>();
        m_helicopterLines = gameObject.GetComponentInChildren<HelicopterLineRenderer>();
    }

	private void OnTransitionInStarted()
	{
		m_locationStatusWidget = LocationStatusWidget.Instance();

		// Everything below depends on the selected location resolving to a tower that carries an
		// outpost component.
		m_towerLocationData = TowerLocationDataController.Instance().GetTowerLocation(FrontEndStateController.Instance().GetSelectedLocation());

		m_outpostData = m_towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();

		m_helicopter = m_outpostData.GetHelicopter();
		FrontEndStateController.Instance().SetSelectedHelicopter(m_helicopter);

		FrontEndStateController.Instance().SetSelectedTower(m_towerLocationData.GetTower ());

		// Initialize the location widget
		int heliHomeLocationID = (null != m_helicopter) ? m_helicopter.GetLocationID() : -1;

		// The status widget shows the helicopter's current location only when it has one other
		// than its own outpost. Otherwise it receives null.
		if(heliHomeLocationID >= 0 && heliHomeLocationID != m_helicopter.GetOutpostLocationID())
			m_locationStatusWidget.Init(heliHomeLocationID);
		else
			m_locationStatusWidget.Init((GlobeLocationData)null);
			
		m_helicopterTitle.OnSetHelicopter(m_helicopter);
		m_helicopterStats.OnSetHelicopter(m_helicopter);
		m_squadWidget.OnSetHelicopter(m_helicopter);

		// Initialize the button widget
		m_helicopterButtons.Init(m_helicopter);

		// With a null helicopter, the line renderer's next update switches off the destination and
		// outpost lines.
		m_helicopterLines.Show(m_helicopter, m_outpostData);

		m_helicopterStatus.Init(m_helicopter);
		
		if ( m_helicopter != null )
		{
			GlobeController.Instance().AutoSpinToLocation(m_helicopter.GetCurrentCoords());
		}

		// Passing null here hides the range overlay.
		HelicopterRangeRenderer.Instance().SetHelicopterData( m_helicopter );
	}

	private void OnTransitionOutStarted()
	{
		m_helicopterLines.Hide();
		HelicopterRangeRenderer.Instance().SetHelicopterData(null);
	}

	/// <summary>
	/// Plain, protected and infected nodes are all handled as destination picks.
	/// </summary>
	private void OnLocationNodeSelected(GlobeLocationData locationData)
	{
		OnDestinationNodeSelected(locationData);
	}

	private void OnProtectedNodeSelected(GlobeLocationData locationData)
	{
		OnDestinationNodeSelected(locationData);
	}

	private void OnInfectedNodeSelected(GlobeLocationData locationData)
	{
		OnDestinationNodeSelected(locationData);
	}

	private void OnDestinationNodeSelected(GlobeLocationData locationData)
	{
		m_locationStatusWidget.Init(locationData);
		m_helicopterButtons.SetDestination(locationData);
	}
	
	/// <summary>
	/// Picking a helicopter from another outpost selects that outpost's location and rebuilds the
	/// whole screen around it.
	/// </summary>
	private void OnHelicopterSelected(HelicopterData helicopterData)
	{
		// Since you can select a helicopter in another outpost, we need to
		// re-init this screen on selection
		if(m_helicopter == null || helicopterData.GetID() != m_helicopter.GetID())
		{
			FrontEndStateController.Instance().SetSelectedLocation(helicopterData.GetOutpostLocationID());
			OnTransitionInStarted();
		}
		// Just select the option
		else
		{
			// Reset the status widget to this outpost already
			if ( m_helicopter != null )
			{
				m_locationStatusWidget.Init(m_helicopter.GetLocationID());
			}
			
			m_helicopterButtons.Init(m_helicopter);
		}
	}
	
	private void OnOutpostNodeSelected(GlobeLocationData locationData)
	{
		// If they click another outpost
		if(locationData.GetID() != m_outpostData.GetLocationID())
		{
			GlobeTowerLocationData towerLocationData = locationData.GetComponent<GlobeTowerLocationData>();
			GlobeOutPostTowerData outpost = towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();

			if(outpost.GetHelicopter() == null)
			{
				Debug.LogError("Buy Helicopter");
			}
			else
			{
				FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
				OnTransitionInStarted();
			}
		}
		// just select the option
		else
		{
			if ( m_helicopter != null )
				m_locationStatusWidget.Init(m_helicopter.GetLocationID());
			m_helicopterButtons.Init(m_helicopter);
		}
	}
	
	private void OnSideMissionNodeSelected(GlobeLocationData locationData)
	{
		// A side mission already served by another helicopter shows a dialog instead. The screen's
		// own helicopter can still be retargeted to it.
		if(locationData.IsHelicopterOnRoute() && (m_helicopter == null || locationData.GetHelicopterID() != m_helicopter.GetID()))
		{
			ContinueDialog.InitScreen(Localization.Get("TEXT_A_Heli_En_Route"), null);
			FEScreenManager.Instance().PushScreen("ContinueDialog");
		}		
		else
		{
			m_locationStatusWidget.Init(locationData);
			m_helicopterButtons.SetDestination(locationData);
		}
	}

	/// <summary>
	/// Meteors only update the status widget. No destination is set.
	/// </summary>
	public void	OnMeteorSelected( GlobeMeteorLocationData meteorData )
	{
		GlobeLocationData data = meteorData.GetComponent<GlobeLocationData>();
		m_locationStatusWidget.Init(data);
	}

	private void OnHeliicopterClicked()
	{

	}

	/// <summary>
	/// Steps run in order: remove the helicopter, award m_salePrice, clear the reference, mark the
	/// outpost empty with -1, refresh the widgets with null, then exit.
	/// </summary>
	private void OnConfirmSellHelicopter(bool yes)
	{
		if(yes && m_helicopter != null)
		{
			HelicopterDataController.Instance().RemoveHelicopter(m_helicopter);

			PlayerData15.Instance().AwardCredits(m_salePrice);
			
			m_helicopter = null;
			
			m_outpostData.SetHelicopterID(-1);
			
			FrontEndStateController.Instance().SetSelectedHelicopter(m_helicopter);
			m_helicopterTitle.OnSetHelicopter(m_helicopter);
			m_helicopterStats.OnSetHelicopter(m_helicopter);
			m_squadWidget.OnSetHelicopter(m_helicopter);
			m_helicopterButtons.Init(m_helicopter);
			m_helicopterLines.Show(m_helicopter, m_outpostData);
			m_helicopterStatus.Init(m_helicopter);

			FEFlowController.Instance().SendFlowEvent("ON_EXIT");
		}
	}
	private void OnGlobeClicked()
	{
		FEFlowController.Instance().SendFlowEvent( "ON_EXIT" );
	}
}
