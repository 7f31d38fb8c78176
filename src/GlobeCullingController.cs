/*
 * Keeps a registry of GlobeCulledObjects and, every frame, hands each one the globe camera's
 * forward vector so it can update its own state. Add and Remove are plain list operations, so
 * registration order is update order. Awake and OnDestroy keep a static instance for objects to
 * register with. Nothing runs while no GlobeCamera exists.
 */
using UnityEngine;
using System.Collections.Generic;

class GlobeCullingController : MonoBehaviour
{
	private static GlobeCullingController g_instance = null;
	public static GlobeCullingController Instance()	{ return g_instance; }
	
	List<GlobeCulledObject> m_objectsToCull = new List<GlobeCulledObject>(256);
	
	//--------------------------------------------------------------------------------------
	
	void Awake()
	{
		g_instance = this;
	}
	
	//--------------------------------------------------------------------------------------
	
	void OnDestroy()
	{
		g_instance = null;
	}
	
	//--------------------------------------------------------------------------------------
	
	public void Add(GlobeCulledObject obj)
	{
		// Duplicates are not checked. An object added twice is updated twice per frame, and one
		// Remove only drops one entry.
		m_objectsToCull.Add(obj);
	}
	
	//--------------------------------------------------------------------------------------
	
	public void Remove(GlobeCulledObject obj)
	{
		m_objectsToCull.Remove(obj);
	}
	
	//--------------------------------------------------------------------------------------
	
	void Update() 
	{
		// we can get here between levels - if no camera exists, just bail
		if(GlobeCamera.Instance() == null)
		{
			return;
		}
		
		// Uses the camera's view direction, not its direction from the globe centre.
		Vector3 cameraNorm = GlobeCamera.Instance().transform.forward;
		
		// Forward iteration means a Remove during UpdateState would shift the list and skip the
		// next object.
		for(int i = 0 ; i < m_objectsToCull.Count ; i++)
		{	
			GlobeCulledObject obj = m_objectsToCull[i];
			obj.UpdateState(cameraNorm);
		}
	}
	
	//--------------------------------------------------------------------------------------

}
