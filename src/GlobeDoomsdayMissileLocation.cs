/*
 * Marks a point in the scene and draws a 25-unit sphere gizmo when it is selected in the editor.
 */
using UnityEngine;

public class GlobeDoomsdayMissileLocation : MonoBehaviour
{
	public GlobeDoomsdayMissileLocation()
	{

	}

    void OnDrawGizmosSelected() 
	{
    	Gizmos.DrawSphere(gameObject.transform.position, 25.0f);
    }
}
