/*
 * On start, unless the DeviceTweaks device check returns true, loads the halo prefab from
 * Resources and instantiates it as a child with zero local offset and rotation.
 */
using UnityEngine;

public class GlobeLensFlare : MonoBehaviour 
{
	void Start() 
	{
		if(!DeviceTweaks.IsSamsungS3Model())
		{
			GameObject halo = Resources.Load("Frontend15/SpecialCase/LensFlareHalo", typeof(GameObject)) as GameObject;
			GameObject go = Instantiate(halo) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation =  Quaternion.identity;
		}
	}
}
