/*
 * Points the sibling FELayer at the globe camera and its UICamera on wake.
 */
using UnityEngine;

public class GlobeLayer : MonoBehaviour
{
	void Awake()
	{
	    var camObject = GlobeCamera.Instance();
        var feLayer = gameObject.GetComponent<FELayer>();
        feLayer.m_camera = camObject.camera;
        feLayer.m_uiCamera = camObject.GetComponent<UICamera>();
	}
}
