/*
 * Keeps the front end's selected helicopter and location in step with the mission control widgets:
 * the helicopter root widget, the line renderer, the location status widget and the range
 * renderer. Selection messages funnel into SelectHelicopter and SelectLocation, which store the
 * choice in FrontEndStateController and then update the widgets. Picking a location can also
 * select the helicopter that is there, and picking a helicopter can select its location. Gamepad,
 * fast-forward and globe-action messages focus the first available action from a fixed priority
 * list. OnTransitionInStarted must run before any location selection, because it fetches the
 * status widget.
 */
using UnityEngine;

// Provides functionality to different widgets running on the mission control screen.	
public class MissionControlScreen : MonoBehaviour
{
	HelicopterRootWidget m_helicopterWidget;
	HelicopterLineRenderer m_helicopterLines;
	
	/// <summary>
	/// Fetched in OnTransitionInStarted rather than in Awake; SelectLocation, OnMeteorSelected,
	/// OnGlobeClicked and OnTransitionOutStarted all use it.
	/// </summary>
	LocationStatusWidget m_locationStatusWidget;

	private void Awake()
	{
		m_helicopterWidget = GetComponentInChildren<HelicopterRootWidget>();
		m_helicopterLines = transform.GetChildComponent<HelicopterLineRenderer>("MissionControlLayer", true);
	}
	
	private void OnTransitionInStarted()
	{
		m_locationStatusWidget = LocationStatusWidget.Instance();
		
		// Reapplies the stored selection so the widgets match it whenever the screen comes back.
		SelectHelicopter( FrontEndStateController.Instance().GetSelectedHelicopter() );

		int locationId = FrontEndStateController.Instance().GetSelectedLocation();
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( locationId );
		SelectLocation( location );
	}

	private void OnTransitionOutStarted()
	{
		// Only the status widget is cleared on leaving; the stored selection stays.
		m_locationStatusWidget.Init( null );
	}

	public void OnBuildClicked()
	{
		FEFlowController.Instance().SendFlowEvent("ON_BUILD");
	}

	public void OnRosterClicked()
	{
		FEFlowController.Instance().SendFlowEvent("ON_ROSTER");
	}

	public void OnResearchClicked()
	{
		FEFlowController.Instance().SendFlowEvent("ON_RESEARCH");
	}
	
	void OnOutpostNodeSelected(GlobeLocationData locationData)
	{
		GlobeTowerLocationData tl = locationData.GetComponent<GlobeTowerLocationData>();

		GlobeOutPostTowerData outpostData = tl.GetTower().GetComponent<GlobeOutPostTowerData>();
		// An outpost without a helicopter clears the helicopter selection, stores the location and
		// tower, and sends ON_EMPTY_OUTPOST. Otherwise the outpost's helicopter is selected.
		if(outpostData.GetHelicopter() == null)
		{
			Debug.LogError("Sam - Not tested this flow since I moved the chopper UI into the mission control scheme. Does it work? If so, remove this error");
			FrontEndStateController.Instance().SetSelectedHelicopter(null);
			FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
			FrontEndStateController.Instance().SetSelectedTower(outpostData.GetComponent<GlobeTowerData>());
			FEFlowController.Instance().SendFlowEvent("ON_EMPTY_OUTPOST");
		}
		else
		{
			SelectHelicopter( outpostData.GetHelicopter() );
		}			
	}
	
	//When a helicopter is selected we need to update the status widget and the helicopter root widget
	void OnHelicopterSelected( HelicopterData helicopterData )
	{
		// Both values are read before SelectHelicopter overwrites the stored helicopter, so
		// heliReclicked compares against the previous selection.
		bool heliReclicked = helicopterData == FrontEndStateController.Instance().GetSelectedHelicopter();
		int lastLocationSelected = FrontEndStateController.Instance().GetSelectedLocation();

		SelectHelicopter( helicopterData );
		
		if ( helicopterData != null )
		{
			// The helicopter's location is selected in three cases: no location was selected, the
			// last selected location has a helicopter ID other than -1, or the same helicopter is
			// clicked again while at a location. Otherwise the previous location stays selected.
			if(	lastLocationSelected < 0 ||
			   	GlobeDataController.Instance().GetLocationData( lastLocationSelected ).GetHelicopterID() != -1 ||
				(heliReclicked && helicopterData.IsAtLocation()) )
			{
				int locationId = helicopterData.GetLocationID();
				GlobeLocationData location = GlobeDataController.Instance().GetLocationData( locationId );
				SelectLocation( location );
			}
		}

	}
	
	private void SelectHelicopter( HelicopterData helicopterData )
	{
		FrontEndStateController.Instance().SetSelectedHelicopter( helicopterData );
		
		// null is passed through to the root and range widgets, but the line renderer is only
		// called for a non-null helicopter.
		m_helicopterWidget.SetHelicopter( helicopterData );

		if ( helicopterData != null )
		{
			// The outpost is found through the helicopter's outpost location ID and handed to the
			// line renderer together with the helicopter.
			GlobeTowerLocationData outpostLocation = TowerLocationDataController.Instance().GetTowerLocation( helicopterData.GetOutpostLocationID() );
			GlobeOutPostTowerData outpost = outpostLocation.GetTower().GetComponent<GlobeOutPostTowerData>();
			
			m_helicopterLines.Show(helicopterData, outpost);
		}
			
		HelicopterRangeRenderer.Instance().SetHelicopterData( helicopterData );
	}
	

	//When a destination node is selected we need to update the status widget and the helicopter root widget
	
	private void OnLocationNodeSelected(GlobeLocationData locationData)
	{
		// All four node kinds below are handled the same way.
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
	
	private void OnSideMissionNodeSelected(GlobeLocationData locationData)
	{
		OnDestinationNodeSelected(locationData);
	}

	//When a destination node is selected we need to update the status widget and the helicopter root widget
	private void OnDestinationNodeSelected( GlobeLocationData location )
	{
		SelectLocation( location );
		
		if ( location != null )
		{
			int helicopterId = location.GetHelicopterID();
			// -1 means no helicopter is assigned. An assigned helicopter is selected only if it is
			// actually at the location.
			HelicopterData helicopterData = helicopterId == -1 ? null : HelicopterDataController.Instance().GetHelicopter( helicopterId, true );

			if ( helicopterData != null && helicopterData.IsAtLocation() )
			{
				SelectHelicopter( helicopterData );
			}
		}
	}
	
	private void SelectLocation( GlobeLocationData location )
	{
		// A null location leaves the stored location ID unchanged but is still passed to the
		// status widget and the line renderer.
		if ( location != null )
		{
			FrontEndStateController.Instance().SetSelectedLocation( location.GetID() );
		}

		m_locationStatusWidget.Init( location );
		
		m_helicopterLines.Show(location);
	}
	
	public void OnMeteorSelected( GlobeMeteorLocationData meteorData )
	{
		GlobeLocationData locationData = meteorData.GetComponent<GlobeLocationData>();
		// Selecting a meteor stores its location and updates only the status widget; the lines and
		// the helicopter selection are left as they are.
		FrontEndStateController.Instance().SetSelectedLocation( locationData.GetID() );

		m_locationStatusWidget.Init( locationData );		
	}
	
	//When the blank space around a node is selected we need to update the status widget and clear the helicopter root widget
	
	private void OnGlobeClicked()
	{
		// Clicking empty globe clears both stored selections, using -1 for no location, and clears
		// each widget.
		FrontEndStateController.Instance().SetSelectedHelicopter( null );
		FrontEndStateController.Instance().SetSelectedLocation( -1 );

		m_locationStatusWidget.Init( null );
		m_helicopterWidget.SetHelicopter( null );

		m_helicopterLines.Hide();
		
		HelicopterRangeRenderer.Instance().SetHelicopterData( null );
	}

	private void LateUpdate() {}

	private void OnGamepadSelectHelicopter()
	{
		AutoSelectHelicopterControl();
	}

	private void OnGamepadSelectLocation()
	{
		AutoSelectLocationControl();
	}

	private void OnFastForwardSelectHelicopter()
	{
		AutoSelectHelicopterControl();
	}

	private void OnFastForwardSelectLocation()
	{
		AutoSelectLocationControl();
	}

	private void OnGlobeActionSelectHelicopter()
	{
		AutoSelectHelicopterControl();
	}

	private void OnGlobeActionOrderHelicopter()
	{
		AutoSelectHelicopterControl( true );
	}

	private void AutoSelectHelicopterControl( bool forceUpdateActions = false )
	{
		// While the mouse is controlling the interface, no control group is selected.
		if ( ButtonConfig.Instance().IsControllingInterfaceWithMouse() )
		{
			return;
		}

		// forceUpdateActions is passed straight to GetActions, and only
		// OnGlobeActionOrderHelicopter sets it to true.
		System.Collections.Generic.List<AvailableGlobeActions.Action> availableActions = AvailableGlobeActions.Instance().GetActions( forceUpdateActions );

		AvailableGlobeActions.Action[] helicopterOrder = new AvailableGlobeActions.Action[]
		{
			AvailableGlobeActions.Action.SendTo,
			AvailableGlobeActions.Action.GroundAssault,
			AvailableGlobeActions.Action.ReturnToHQ,
			AvailableGlobeActions.Action.DisabledGroundAssault
		};

		foreach ( AvailableGlobeActions.Action action in helicopterOrder )
		{
			if ( availableActions.Contains( action ) )
			{
				// The first available action in the list wins, and its enum name is used as the
				// group name, so SendTo selects the group "SendTo". If none is available, nothing
				// is selected.
				DirectionalFrontendControl.Instance().SelectControlGroup( string.Empty + action );
				break;
			}
		}
	}

	private void AutoSelectLocationControl()
	{
		if ( ButtonConfig.Instance().IsControllingInterfaceWithMouse() )
		{
			return;
		}

		System.Collections.Generic.List<AvailableGlobeActions.Action> availableActions = AvailableGlobeActions.Instance().GetActions( false );

		// For locations, DestroyMeteor comes first, and the chopper-choosing actions rank above
		// ReturnToHQ.
		AvailableGlobeActions.Action[] locationOrder = new AvailableGlobeActions.Action[]
		{
			AvailableGlobeActions.Action.DestroyMeteor,
			AvailableGlobeActions.Action.SendTo,
			AvailableGlobeActions.Action.GroundAssault,
			AvailableGlobeActions.Action.NextChopper,
			AvailableGlobeActions.Action.SelectChopper,
			AvailableGlobeActions.Action.ReturnToHQ,
			AvailableGlobeActions.Action.DisabledGroundAssault
		};

		foreach ( AvailableGlobeActions.Action action in locationOrder )
		{
			if ( availableActions.Contains( action ) )
			{
				DirectionalFrontendControl.Instance().SelectControlGroup( string.Empty + action );
				break;
			}
		}
	}
}
