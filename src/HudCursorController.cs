/*
 * Chooses each frame between the system cursor and an aiming reticle. The reticle is loaded from
 * Resources in Awake and starts hidden. Update decides from the current FE screen and the NGUI
 * hovered object, and OnDisable brings the cursor back.
 */
using UnityEngine;

public class HudCursorController : MonoBehaviour
{	
	private GameObject m_reticle = null;

	private void Awake()
	{
		//set up the reticle
		GameObject prefab = Resources.Load("Extraction15/UI/TargetReticle", typeof(GameObject)) as GameObject;
		m_reticle = Instantiate(prefab) as GameObject;
		m_reticle.SetActive(false);
	}
	
	private void OnDisable()
	{
		Screen.showCursor = true;
		if(m_reticle != null)
		{
			m_reticle.SetActive(false);
		}
	}

	private void Update()
	{
		FEScreen screen = FEScreenManager.Instance().GetCurrentScreen();
		// The cursor is hidden only when this object is both the current screen and the hovered
		// object; a null screen always shows it.
		bool showCursor = screen == null || screen.gameObject != this.gameObject || UICamera.hoveredObject != this.gameObject;
		
		Screen.showCursor = showCursor;

		if(LocalPlayer.Instance() != null)
		{
			// The reticle and targeting follow the hidden cursor, but the reticle also needs an
			// active player and a time scale above zero.
			m_reticle.SetActive(!showCursor && LocalPlayer.Instance().gameObject.activeInHierarchy && Time.timeScale > 0.0f);
			LocalSoldierController.Instance().EnableTargeting(!showCursor);
		}
	}
}
