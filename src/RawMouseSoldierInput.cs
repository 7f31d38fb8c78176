using UnityEngine;

class RawMouseSoldierInput : MonoBehaviour {
	
	Vector3 m_worldShootPosition = Vector3.zero;

	// Update is called once per frame
	void Update () {
		// While input is ignored, the last shoot position is kept.
		if ( PlayerControls.Instance().m_ignorePlayerInput )
		{	
			return;
		}
		
		// Work out mouse position
		m_worldShootPosition = InputUtils.GetScreenPositionOnXZPlane( Input.mousePosition, 1.5f );
		m_worldShootPosition.y = 0.0f;
	}

	public Vector3 GetWorldShootPosition() {
		return m_worldShootPosition;
	}

}
