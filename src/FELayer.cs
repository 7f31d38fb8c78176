using UnityEngine;

/// <summary>
/// A part of a screen that takes input: the top screen's layers are the active ones, and each
/// script under a layer gets that layer with OnTransitionInStarted.
/// </summary>
public class FELayer : MonoBehaviour
{
	public Camera m_camera;
	public UICamera m_uiCamera;
}
