/*
 * Passes drag and scroll input on to the shared GlobeController as globe drag and zoom.
 */
using UnityEngine;

class DragGlobe : MonoBehaviour
{
	void OnDrag(Vector2 delta)
	{
		GlobeController.Instance().Drag(delta);
	}
	
	void OnScroll(float delta)
	{
		GlobeController.Instance().Zoom(delta);
	}
}
