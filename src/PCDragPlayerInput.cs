/*
 * Left-button input as a state machine: a press on the player drags out a movement path through
 * PhysicalPathInputDragUtil, while a press elsewhere records a shooting path of ground points that
 * the aim then replays.
 */
using UnityEngine;
using System.Collections.Generic;

class PCDragPlayerInput : MonoBehaviour
{
	enum eState
	{
		IDLE,
		DRAGGING_PLAYER_PATH,
		SHOOTING
	};
	PhysicalPathInputDragUtil m_pathDrag = new PhysicalPathInputDragUtil();
	PlayerControls m_controls;
	const float NEW_NODE_TIME = 0.75f;

	List<Vector3> m_shootingPath = new List<Vector3>(128);
	float m_addShootNodeTimer = 0;
	float m_currentPathTime = 0;
    eState m_state = eState.IDLE;
    public PCDragPlayerInput()
    {
    }
	

	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_pathDrag.Init(gameObject);
		gameObject.AddComponent<PhysicalPathRenderer>(); // Make sure there is a renderer in the scene
	}
	
	void Update()
	{
		if(m_state == eState.IDLE && Input.GetMouseButtonDown(0) && Input.GetMouseButtonDown(0))
		{
			if(m_pathDrag.IsSelectingObject(Input.mousePosition, transform.position))
			{
				m_pathDrag.ClearPath();
				m_state = eState.DRAGGING_PLAYER_PATH;
			}
			else
			{
				m_addShootNodeTimer = 0;
				m_currentPathTime = 0;
				m_shootingPath.Clear();
				m_state = eState.SHOOTING;				
			}
		}
		if(m_state == eState.DRAGGING_PLAYER_PATH)
		{
			if(Input.GetMouseButtonUp(0))
			{
				m_state = eState.IDLE;
			}
			else
			{
				m_pathDrag.AddNodeFromScreenInput(Input.mousePosition, transform.position);
			}
		}
		else if(m_state == eState.SHOOTING)
		{
			Vector3 lookPos = InputUtils.GetMousePositionOnXZPlane();
			if(Input.GetMouseButton(0))
			{
				// The timer starts at zero, so the first point is stored on the press frame and
				// then one every 0.5 seconds while held.
				m_addShootNodeTimer -= Time.deltaTime;
				if(m_addShootNodeTimer < 0)
				{
					m_shootingPath.Add(lookPos);
					m_addShootNodeTimer = 0.5f;
				}
			}
			else
			{
				// The playback below runs later in this frame and sets shooting back on while two
				// or more points remain, so aiming continues after release until the path drains.
				m_controls.m_wantsToShoot = false;
				m_state = eState.IDLE;
			}
		}
		// Playback steps one point per 0.75 seconds, slower than recording, aiming between the
		// first two points; 0.375 seconds in, it aims halfway between them.
		if(m_shootingPath.Count > 1)
		{
			m_currentPathTime += Time.deltaTime;
			if(m_currentPathTime >= NEW_NODE_TIME)
			{
				m_shootingPath.RemoveAt(0);
				m_currentPathTime -= NEW_NODE_TIME;
			}
			if(m_shootingPath.Count > 1)
			{
				m_controls.m_shootTargetPosition = Vector3.Lerp(m_shootingPath[0], m_shootingPath[1], m_currentPathTime / NEW_NODE_TIME);
			}
			m_controls.m_wantsToShoot = true;
		}
		else
		{
			m_controls.m_wantsToShoot = false;
			if(Input.GetMouseButtonUp(0))
			{
				m_addShootNodeTimer = 0;
			}
		}		
	}
}
