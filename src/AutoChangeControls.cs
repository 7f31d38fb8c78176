/*
 * Switches between two control-scheme objects based on the latest input: a left mouse click
 * activates the mouse-and-keys object, while shooting or moving past 0.2 on the axes activates the
 * gamepad object.
 */
using UnityEngine;

class AutoChangeControls : MonoBehaviour 
{

    public GameObject m_mouseAndKeys = null;
    public GameObject m_gamePad = null;

	// Update is called once per frame
	void Update () 
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_mouseAndKeys.SetActive(true);
            m_gamePad.SetActive(false);
        }

        // This check runs after the mouse check, so if both happen in the same frame the gamepad
        // scheme wins.
        if (Input.GetAxis("Shoot") > 0.2f
        ||  Mathf.Abs(Input.GetAxis("MoveX")) > 0.2f
        ||  Mathf.Abs(Input.GetAxis("MoveY")) > 0.2f)
        {
            m_mouseAndKeys.SetActive(false);
            m_gamePad.SetActive(true);
        }
	}
}
