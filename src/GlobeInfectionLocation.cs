/*
 * Drives the globe marker for one location, choosing which visual state to show (zompod, infected,
 * protected or uninfected) from the location's data. Each state's prefab is created the first time
 * that state is needed. Every update callback funnels into SetState, which does nothing while the
 * marker is culled; a change made offscreen is applied once culling reports the marker visible
 * again. Clicks on the created prefabs are routed back here and forwarded to the front-end
 * controller. Collecting a payday coin opens a success dialog after the coin's object has
 * deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobeInfectionLocation : MonoBehaviour
{
	public enum ePopulationSize
	{
		LOW = 0,
		MEDIUM,
		HIGH
	}
	private GlobeLocationData m_data;
	private GlobeCulledObject m_culler;
	private GlobeLocationUninfectedState m_uninfected;
	private GlobeLocationInfectedState m_infected;
	private GlobeLocationProtectedState m_protected;
	private GlobeLocationZompodState m_zompod;
	private PayDayCoin m_coin;
	private GlobeLocationOutbreakLevelWidget m_outbreakLevelWidget;
	public ePopulationSize m_populationSize = ePopulationSize.MEDIUM;
	/// <summary>
	/// Indexed by ePopulationSize, as is START_POPULATION: a MEDIUM location gets a maximum of 0.6
	/// and starts at 0.45.
	/// </summary>
	private static float[] MAX_POPULATION = new float[] { 0.3f, 0.6f, 1.0f };
	private static float[] START_POPULATION = new float[] { 0.2f, 0.45f, 0.85f };
	enum eState
	{
		UNINFECTED = 0,
		INFECTED,
		PROTECTED,
		ZOMPOD,
		NUM_STATES
	}
	enum eZompodState
	{
		ANGRY,
		OUTBREAK,
		NUM_STATES,
	}
	/// <summary>
	/// NUM_STATES means no state has been shown yet.
	/// </summary>
	private eState m_state = eState.NUM_STATES;
	/// <summary>
	/// Slots follow eState order (0 uninfected, 1 infected, 2 protected, 3 zompod) and stay null
	/// until that state is first shown.
	/// </summary>
	private GameObject[] m_states = new GameObject[(int)eState.NUM_STATES];
	private void OnInit(GlobeLocationData data)
	{
		m_culler = gameObject.GetComponent<GlobeCulledObject>();
		m_data = data;
		m_data.SetStartPopulation( MAX_POPULATION[(int)m_populationSize], START_POPULATION[(int)m_populationSize] );
		
		// The prefab path ends with the enum name, so a MEDIUM location loads
		// PopulationLevel_MEDIUM.
		GameObject populationReference = Resources.Load("FrontEnd15/MapObjects/PopulationLevel_"+m_populationSize) as GameObject;
		GameObject populationGO = GameObjectUtils.InstanitateUnderParent(transform, populationReference);
		GlobeLocationPopulationWidget populationWidget = populationGO.GetComponent<GlobeLocationPopulationWidget>();
		populationWidget.Init(data);
		
		OnInfectionUpdated();
	}
	
	public void OnProfileUpdated()
	{
		SetState();
	}
	
	public void OnInfectionUpdated()
	{
		SetState();
	}
	
	public void OnInfectionMissionUpdated()
	{
		SetState();
	}
	
	public void OnLocationSignedUp()
	{
		SetState();
	}
	
	public void OnLocationPaydayReady()
	{
		SetState();
	}
	
	private void OnGlobeCullingChanged(bool isVisible)
	{
		SetState();
	}
	
	private void ActivateStateGO( eState state )
	{
		m_state = state;
		// Activates only the slot for the chosen state; slots not yet created are skipped.
		for (int i=0; i<(int)eState.NUM_STATES; i++)
		{
			if (m_states[i] != null)
			{
				m_states[i].SetActive(i == (int)m_state);
			}
		}
	}
	
	private void SetMessageTarget( GameObject buttonGO )
	{
		// The true argument includes inactive children, so buttons under hidden parts of the
		// prefab are redirected too.
		UIButtonMessage[] buttonMessages = buttonGO.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage message in buttonMessages)
		{
			// Click messages from the prefab's buttons come to this object, which is how
			// OnInfectedClicked and the other handlers receive them.
			message.target = this.gameObject;
			
			// Add drag capability
			message.gameObject.AddComponent<DragGlobe>();
		}
	}
	
	private void SetUninfectedState()
	{
		// The prefab is created and initialised on the first visit only; later visits just
		// reactivate it.
		if (m_uninfected == null)
		{
			GameObject uninfectedReference = GlobeLocationRenderer.Instance().m_uninfectedPrefab;
			GameObject uninfectedGO = GameObjectUtils.InstanitateUnderParent(transform, uninfectedReference);
			m_uninfected = uninfectedGO.GetComponent<GlobeLocationUninfectedState>();
			m_uninfected.Init(m_data);
			
			m_states[0] = uninfectedGO;
			SetMessageTarget(uninfectedGO);
		}
		
		// The outbreak widget is hidden in every state except zompod.
		EnableOutbreakLevelWidget(false);
		
		ActivateStateGO( eState.UNINFECTED );
	}

	private void SetInfectedState()
	{
		if (m_infected == null)
		{
			GameObject infectedReference = GlobeLocationRenderer.Instance().m_infectedPrefab;
			GameObject infectedGO = GameObjectUtils.InstanitateUnderParent(transform, infectedReference);
			m_infected = infectedGO.GetComponent<GlobeLocationInfectedState>();
			m_infected.Init(m_data);
			
			m_states[1] = infectedGO;
			SetMessageTarget(infectedGO);
		}
		
		EnableOutbreakLevelWidget(false);

		ActivateStateGO( eState.INFECTED );
		// UpdateState runs on every visit, not only on creation, so an existing infected prefab
		// picks up changes in the data.
		m_infected.UpdateState();
	}
		
	private void SetZompodState()
	{
		if (m_zompod == null)
		{
			GameObject zompodReference = GlobeLocationRenderer.Instance().m_zompodPrefab;
			GameObject zompodGO = GameObjectUtils.InstanitateUnderParent(transform, zompodReference);
			m_zompod = zompodGO.GetComponent<GlobeLocationZompodState>();
			m_zompod.Init(m_data);
			m_states[3] = zompodGO;
			SetMessageTarget(zompodGO);
		}

		EnableOutbreakLevelWidget(true);
		
		ActivateStateGO( eState.ZOMPOD );
		m_zompod.UpdateState();
	}
		
	private void SetProtectedState()
	{
		if (m_protected == null)
		{
			GameObject protectedReference = GlobeLocationRenderer.Instance().m_protectedPrefab;
			GameObject protectedGO = GameObjectUtils.InstanitateUnderParent(transform, protectedReference);
			m_protected = protectedGO.GetComponent<GlobeLocationProtectedState>();
			m_protected.Init(m_data);
			m_states[2] = protectedGO;
			SetMessageTarget(protectedGO);
		}
		
		EnableOutbreakLevelWidget(false);

		ActivateStateGO( eState.PROTECTED );
	}		
	
	private void EnablePayDayCoin(bool toggle)
	{
		// The coin is created the first time it must be shown; a request to hide it before then
		// does nothing.
		if (toggle && m_coin == null)
		{
			GameObject payDayReference = GlobeLocationRenderer.Instance().m_payDayCoinPrefab;
			GameObject payDayGO = GameObjectUtils.InstanitateUnderParent(transform, payDayReference);
			m_coin = payDayGO.GetComponent<PayDayCoin>();
			SetMessageTarget(payDayGO);
		}
		
		if (m_coin != null)
		{
			m_coin.gameObject.SetActive(toggle);
			if (toggle)
			{
				// Init runs each time the coin is shown, refreshing it from the current data.
				m_coin.Init(m_data);
			}
		}
	}
	
	private void SetState()
	{
		// All work is skipped while the marker is not rendered, so state prefabs are created only
		// for visible markers.
		if (!m_culler.IsRendering())
		{
			return;
		}
				
		// The coin follows the protection mission independently, so it can appear alongside any
		// state chosen below.
		EnablePayDayCoin( m_data.IsProtectionMission() );

		// Checked in priority order: a waiting outbreak or zompod beats infection, which beats a
		// protection mission. With none of these the location is uninfected.
		if (m_data.IsOutbreakWaiting() || m_data.IsZompod())
		{
			SetZompodState();
		}
		else
		if (m_data.IsInfected())
		{
			SetInfectedState();
		}
		else
		if (m_data.IsProtectionMission())
		{
			SetProtectedState();
		}
		else
		{
			SetUninfectedState();
		}
	}
	
	private void EnableOutbreakLevelWidget(bool toggle)
	{
		if (toggle && m_outbreakLevelWidget == null)
		{
			GameObject timerReference = Resources.Load("FrontEnd15/MapObjects/OutbreakTimerWidget") as GameObject;
			GameObject timerGO = GameObjectUtils.InstanitateUnderParent(transform, timerReference);
			m_outbreakLevelWidget = timerGO.GetComponent<GlobeLocationOutbreakLevelWidget>();
			m_outbreakLevelWidget.Init(m_data);
		}
		
		if (m_outbreakLevelWidget != null)
		{
			m_outbreakLevelWidget.gameObject.SetActive(toggle);
		}
	}

	void OnInfectedClicked()
	{
		FrontEndStateController.Instance().OnInfectedNodeSelected( m_data );
	}
	void OnProtectedClicked()
	{
		FrontEndStateController.Instance().OnProtectedNodeSelected( m_data );
	}
	
	void OnLocationNodeClicked()
	{
		FrontEndStateController.Instance().SendCurrentScreenMessage("OnLocationNodeSelected", m_data );
	}
	
	/// <summary>
	/// Static, so it is shared by all locations: while one payday is in progress, clicks on any
	/// location's coin are ignored.
	/// </summary>
	static bool g_paydayProcessing = false;
	void OnPaydayClicked()
	{
		StartCoroutine( ShowSuccessDialog() );
	}	
	
	IEnumerator ShowSuccessDialog()
	{
		if (!g_paydayProcessing)
		{
			m_coin.Collect();
			g_paydayProcessing = true;
			
			// Yields one frame at a time until the coin object is no longer active, then pushes
			// the dialog and clears the flag.
			while ( m_coin.gameObject.activeInHierarchy )
			{
				yield return 0;
			}
			
			ProtectMissionSuccessDialog.InitScreen( m_data, null );
			FEScreenManager.Instance().PushScreen("ProtectMissionSuccessDialog");
			
			g_paydayProcessing = false;
		}
	}
	
	public static Color[] g_localeDebugColors = null;
	
	void OnDrawGizmos()
	{
		// Draws only once a colour table has been assigned. Each location's 100-unit sphere takes
		// the colour at the index of its GlobeLocation locale.
		if (g_localeDebugColors != null)
		{
			GlobeLocation l = gameObject.GetComponent<GlobeLocation>();
			Gizmos.color = g_localeDebugColors[(int)l.m_locale];
			Gizmos.DrawSphere( transform.position, 100.0f );
		}
	}
}
