/*
 * Holding the left button makes PlayerControls want to shoot, and the shoot target follows the
 * pointer's ground point every frame.
 */
using UnityEngine;

class PCPlayerInput : MonoBehaviour
{
    public PCPlayerInput()
    {
    }

	PlayerControls m_controls;
	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
	}
	void Update()
	{
		if(Input.GetMouseButton(0))
		{
			m_controls.m_wantsToShoot = true;
		}
		else
		{
			m_controls.m_wantsToShoot = false;
		}
		m_controls.m_shootTargetPosition = InputUtils.GetMousePositionOnXZPlane();
	}
}
