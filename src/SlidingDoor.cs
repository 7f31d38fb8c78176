/*
 * Slides a door's single child along its right axis while a CanOpenDoors component stays in the
 * trigger, and slides it back five seconds after the last contact. Trigger contact or ForceOpen
 * stamps m_timeLastEntered. Update turns that stamp into state changes and moves the child by
 * lerping between the closed and open positions with m_t, which runs from 0 to 1.
 */
using UnityEngine;

internal class SlidingDoor : MonoBehaviour {

	enum eState
	{
		E_STATE_CLOSED,		
		E_STATE_OPENING,
		E_STATE_OPEN,		
		E_STATE_CLOSING,
	}

	private Vector3 m_closedPosition;
	private Vector3 m_openPosition;

	private float m_t;
	private float m_openDistance = 2.0f;	

	private eState m_state = eState.E_STATE_CLOSED;

	const byte OPEN_DOOR_EVENT = 0;
    const byte CLOSE_DOOR_EVENT = 1;	

	private float m_timeLastEntered = -1000.0f;

	void Awake () {		
		if (transform.childCount != 1) {
			Debug.LogError("Sliding Door needs exactly one child");
		}

		Transform child = transform.GetChild(0);
		
		Mesh mesh = child.GetComponent<MeshFilter>().mesh;
		// The open distance is the child mesh's full width in world units; extents of 0.5 at scale
		// 3 slide the door 3 units.
		m_openDistance = mesh.bounds.extents.x * child.lossyScale.x * 2.0f;

		m_closedPosition = child.position;
		m_openPosition = child.position + child.right * m_openDistance;
	}

	public void ForceOpen() {
		m_timeLastEntered = Time.time;
	}
	
	void Update () {

		if (m_state == eState.E_STATE_CLOSED || m_state == eState.E_STATE_CLOSING) {
			// A contact within the last half second opens the door, even while it is closing, so
			// it reverses from its current position.
			if (Time.time - m_timeLastEntered < 0.5f) {
				m_state = eState.E_STATE_OPENING;
				AudioManager.Instance().OnDoorOpen(transform.position);
			}
		}
		else if (m_state == eState.E_STATE_OPEN) {
			if (Time.time - m_timeLastEntered > 5.0f) {
				m_state = eState.E_STATE_CLOSING;
				AudioManager.Instance().OnDoorClose(transform.position);
			}
		}

		if (m_state == eState.E_STATE_CLOSING) {

			m_t -= Time.deltaTime; 

			if (m_t < 0.0f) {
				m_t = 0.0f;						
				m_state = eState.E_STATE_CLOSED;			
			}

			transform.GetChild(0).position = Vector3.Lerp(m_closedPosition, m_openPosition, m_t);
		}
		else if (m_state == eState.E_STATE_OPENING) {

			// Opening takes half a second at double speed, while closing takes a full second.
			m_t += Time.deltaTime * 2.0f; 

			if (m_t > 1.0f) {
				m_t = 1.0f;
				m_state = eState.E_STATE_OPEN;
			}

			transform.GetChild(0).position = Vector3.Lerp(m_closedPosition, m_openPosition, m_t);
		}
	}

	void OnTriggerStay(Collider other) {

		// Trigger callbacks still arrive when the component is disabled, so this check keeps a
		// disabled door from reopening.
		if (!enabled) {
			return;
		}

		CanOpenDoors door = other.GetComponent<CanOpenDoors>();

		if (door != null) {

			if (!door.enabled) {
				return;
			}

			m_timeLastEntered = Time.time;
		}
	}
}
