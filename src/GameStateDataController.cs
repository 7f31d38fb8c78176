/*
 * Owns the campaign's stage object and its meta game state. StartCampaign, or a load whose state
 * is not NONE, builds the stage from the first m_stages prefab as a child and hands its
 * MissionSpec components to MissionSpecController. OnSerialise handles the state before the
 * children. While IN_PROGRESS, OnApplyTimeLapse forwards time to the stage and then tests for an
 * outcome, autosaving whenever the state changes.
 */
using UnityEngine;

public class GameStateDataController : MonoBehaviour
{
	public GameObject[] m_stages;

	public enum eMetaGameState
	{
		NONE = 0,
		IN_PROGRESS = 1,
		FAILED_POPULATION = 2,
		FAILED_DOOMSDAY = 3,
		SUCCESS = 4,
		FINISHED = 5
	}

	private GameObject m_stage;
	private eMetaGameState m_state;

	static GameStateDataController g_instance = null;
	public static GameStateDataController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}


	void DestroyCurrentStage()
	{
		if (m_stage != null)
		{
			Debug.Log("Destroying Stage");
			// Unparented first because Destroy takes effect only at the end of the frame; until
			// then, searches below this transform, such as those in StartCampaign right after
			// CreateStage, would still find the old stage.
			m_stage.transform.parent = null;
			GameObjectUtils.SetActiveRecursively(m_stage, false);
			GameObject.Destroy(m_stage);
			m_stage = null;
		}
	}

	public void Reset()
	{
		DestroyCurrentStage();
		m_state = eMetaGameState.NONE;
	}

	void OnSerialise(HashTableSerialiser serialiser)
	{
		// The state is handled first in both directions, so on reading it is known before deciding
		// whether to rebuild the stage.
		m_state = (eMetaGameState)serialiser.SerialiseEnum("m_state", m_state);

		if (serialiser.IsWriting() == true)
		{
			if (m_stage != null && transform != null)
			{
				GameObjectUtils.SendMessageToChildren(transform, "OnSerialise", serialiser);
			}
		}
		else
		{
			if (m_state != eMetaGameState.NONE)
			{
				if (transform != null)
				{
					// Built before the message is sent, so the new stage's objects are among the
					// children that receive OnSerialise.
					CreateStage();
					GameObjectUtils.SendMessageToChildren(transform, "OnSerialise", serialiser);
				}
			}
		}
	}

	public void StartCampaign()
	{
		CreateStage();
		m_state = eMetaGameState.IN_PROGRESS;

		ProtectionMissionControl protectMissionControl = gameObject.GetComponentInChildren<ProtectionMissionControl>();
		if (protectMissionControl != null)
		{
			protectMissionControl.StartCampaign();
		}

		SideMissionControl siteMissionControl = gameObject.GetComponentInChildren<SideMissionControl>();
		if (siteMissionControl != null)
		{
			siteMissionControl.StartCampaign();
		}

		GlobalOutbreakState outbreakMissionControl = gameObject.GetComponentInChildren<GlobalOutbreakState>();
		if (outbreakMissionControl != null)
		{
			outbreakMissionControl.StartCampaign();
		}
	}

	void CreateStage()
	{
		DestroyCurrentStage();
		// Only the first prefab is used; an empty m_stages array throws here.
		m_stage = Instantiate(m_stages[0]) as GameObject;
		m_stage.transform.parent = transform;
		m_stage.name = m_stages[0].name;
		GameObjectUtils.SetActiveRecursively(m_stage, true);

		MissionSpec[] specs = m_stage.GetComponentsInChildren<MissionSpec>();
		if (MissionSpecController.Instance() != null)
		{
			MissionSpecController.Instance().OverrideSpecs(specs);
		}
	}

	public bool IsStageInProgress()
	{
		return m_state == eMetaGameState.IN_PROGRESS;
	}


	void OnQuitScenario()
	{
		DestroyCurrentStage();
		m_state = eMetaGameState.NONE;
	}
	public eMetaGameState GetMetaGameState()
	{
		return m_state;
	}

	public void StageFinished()
	{
		m_state = eMetaGameState.FINISHED;
	}

	void OnApplyTimeLapse(float dt)
	{
		if (m_stage != null)
		{
			if (IsStageInProgress() == true)
			{

				m_stage.BroadcastMessage("OnApplyTimeLapse", dt, SendMessageOptions.DontRequireReceiver);

				// Checked again after the broadcast, so a state change made during it skips the
				// outcome tests below.
				if (m_state == eMetaGameState.IN_PROGRESS)
				{
					// Tests run in order and the first match wins: doomsday, then population below
					// 0.05, then success, which needs no meteors remaining, no pressure, no
					// ZomPods and no potential outbreak locations.
					if (TimeData.Instance().GetTimeToDoomsday() <= 0.0f)
					{
						m_state = eMetaGameState.FAILED_DOOMSDAY;
						SaveGameManager.Instance().AutoSave();
					}
					else if (GlobeDataController.Instance().GetGlobalPopulation() < 0.05f)
					{
						m_state = eMetaGameState.FAILED_POPULATION;
						SaveGameManager.Instance().AutoSave();
					}
					else if (   OutbreakDataController.Instance().GetMeteorsRemaining() == 0
							 && OutbreakPressureControl.Instance().GetPressureLevel() <= float.Epsilon && !OutbreakPressureControl.Instance().IsApplyingPressure()
							 && OutbreakDataController.Instance().GetNumZomPods() == 0
							 && OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() == 0)
					{
						m_state = eMetaGameState.SUCCESS;
						SaveGameManager.Instance().AutoSave();
					}
				}
			}
		}
	}

}
