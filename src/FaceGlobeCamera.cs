/*
 * Each frame, turns this object so its forward axis points straight away from the globe camera.
 */
using UnityEngine;

public class FaceGlobeCamera : MonoBehaviour 
{
	void Update() 
	{
		// Object position minus camera position, so LookRotation makes forward run from the camera
		// through this object.
		Vector3 toTarget = transform.position - GlobeCamera.Instance().transform.position;
		transform.rotation = Quaternion.LookRotation(toTarget);
	}
}
