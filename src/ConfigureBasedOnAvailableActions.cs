/*
 * Shows or hides each configured UI element depending on whether its action appears in the list
 * from AvailableGlobeActions. For shown elements that have an icon state machine, it picks the
 * icon state from the selected globe location and helicopter. Configure does the work and runs
 * every frame while m_everyFrame is set, or on demand through ForceUpdate. Start hides everything
 * first, and Configure finishes by repositioning the child UIGrid so the visible elements are laid
 * out again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigureBasedOnAvailableActions : MonoBehaviour
{
	//----------------------------------
	//--------- Nested classes ---------
	//----------------------------------

	[System.Serializable]
	public class Element
	{
		public GameObject m_gameObject;
		/// <summary>
		/// Optional; when null the element is only shown or hidden and its icon is left alone.
		/// </summary>
		public SimpleStateMachine m_iconState;
		public AvailableGlobeActions.Action m_action;
	}

	//----------------------------------
	//-------- Members Variables -------
	//----------------------------------

	UIGrid m_uiGrid;
	public bool m_everyFrame = true;
	public List<Element> m_elements = new List<Element>();

	//----------------------------------
	//------------ Unity ---------------
	//----------------------------------

	void Awake()
	{
		// Looked up once on this object or its children; when none is found, Configure skips the
		// relayout.
		m_uiGrid = GetComponentInChildren<UIGrid>();
	}

	void Start()
	{
		HideAll();
	}

	//----------------------------------
	//---------- Functions -------------
	//----------------------------------

	public void ForceUpdate()
	{
		Configure();
	}

	public void HideAll()
	{
		foreach (Element element in m_elements)
		{
			element.m_gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (m_everyFrame)
		{
			Configure();
		}
	}

	void Configure()
	{
		List<AvailableGlobeActions.Action> availableActions = AvailableGlobeActions.Instance().GetActions();

		foreach (Element element in m_elements)
		{
			// Visibility is rebuilt on every call, so an element shown earlier is hidden again as
			// soon as its action leaves the list.
			bool doesContain = availableActions.Contains(element.m_action);
			element.m_gameObject.SetActive(doesContain);

			// Special cases
			if (doesContain == true && element.m_iconState != null)
			{
				int selectedLocationId = FrontEndStateController.Instance().GetSelectedLocation();
				GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(selectedLocationId);

				switch (element.m_action)
				{
					case AvailableGlobeActions.Action.NextChopper:
					{
						// Set type
						HelicopterData.eType neededChopper = LocationMissionUtils.GetRequiredHelicopterType(locationData);
						element.m_iconState.SetState(neededChopper.ToString());
						break;
					}
					case AvailableGlobeActions.Action.SelectChopper:
					{
						// Set type
						HelicopterData heli = HelicopterDataController.Instance().GetHelicopter(locationData.GetHelicopterID());
						element.m_iconState.SetState(heli.GetHelicopterType().ToString());

						// Read after SetState so the label found belongs to the newly current
						// state, not the previous one.
						UILabel text = element.m_iconState.GetCurrentStateTransform().GetComponentInChildren<UILabel>();
						if (text != null)
						{
							text.text = heli.GetSquadName();
						}
						break;
					}
					case AvailableGlobeActions.Action.SendTo:
					{
						// Set type
						HelicopterData.eType neededChopper = LocationMissionUtils.GetRequiredHelicopterType(locationData);
						HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
						// Example: if the location needs type T and the selected helicopter is
						// type T, the icon goes to the state named T; a helicopter of any other
						// type shows the Default state.
						if (selectedHelicopter.GetHelicopterType() == neededChopper)
						{
							element.m_iconState.SetState(neededChopper.ToString());
						}
						else
						{
							element.m_iconState.SetState("Default");
						}
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}

		if (m_uiGrid != null)
		{
			m_uiGrid.Reposition();
		}
	}
}
