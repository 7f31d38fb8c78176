/*
 * Keeps one instantiated map model for each helicopter known to HelicopterDataController and
 * follows its create and remove signals. A profile update destroys every model and builds them all
 * again from the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobeHelicopterRenderer : MonoBehaviour
{
	/// <summary>
	/// Holds the live map objects in creation order; removal and lookup match on helicopter ID.
	/// </summary>
	private List<HelicopterMapObject> m_helicopters = new List<HelicopterMapObject>(16);


	private static GlobeHelicopterRenderer g_instance = null;

	/// <summary>
	/// Returns null until Start has run on an instance.
	/// </summary>
	public static GlobeHelicopterRenderer Instance()
	{
		return g_instance;
	}

	void Start()
	{
		g_instance = this;

	    SigslotController.RegisterSlot(this, "OnProfileUpdated");
		SigslotController.RegisterSlot(this, "OnHelicopterCreated");
		SigslotController.RegisterSlot(this, "OnHelicopterRemoved");

		// Called once by hand so helicopters that already exist at startup get models, because the
		// slot only fires on later updates.
		OnProfileUpdated();
	}

	void OnDestroy()
	{
	    SigslotController.UnRegisterSlot(this, "OnProfileUpdated");

		SigslotController.UnRegisterSlot(this, "OnHelicopterCreated");
		SigslotController.UnRegisterSlot(this, "OnHelicopterRemoved");
	}
	
	void OnProfileUpdated()
	{
		for (int idx = 0; idx < m_helicopters.Count; idx++)
		{
			Destroy(m_helicopters[idx].gameObject);
		}
		m_helicopters.Clear();
		HelicopterDataController controller = HelicopterDataController.Instance();
		for (int idx = 0; idx < controller.GetNumHelicopters(); idx++)
		{
		    CreateHelcopter(controller.GetHelicopterByIndex(idx));
		}
	}

	void OnHelicopterCreated(HelicopterData helicopter)
	{
		CreateHelcopter(helicopter);
	}

	void OnHelicopterRemoved(HelicopterData helicopter)
	{
        for (int idx = 0; idx < m_helicopters.Count; idx++)
		{
			// Stops at the first match, so only one model per ID is removed.
			if (m_helicopters[idx].GetHelicopterID() == helicopter.GetID())
			{
				Destroy(m_helicopters[idx].gameObject);
				m_helicopters.RemoveAt(idx);
                return;
			}
        }
	}

	public void CreateHelcopter( HelicopterData helicopter )
	{
		// The prefab is found by the helicopter's model name under a Resources folder; the prefab
		// must carry a HelicopterMapObject component.
		GameObject mapObject = Resources.Load("Frontend15/HelicopterModels/" + helicopter.m_modelName, typeof(GameObject)) as GameObject;
		GameObject newHelicopter = Instantiate(mapObject) as GameObject;
		newHelicopter.transform.parent = transform;
		// Scale is reset after parenting so the model keeps unit scale under this transform.
		newHelicopter.transform.localScale = Vector3.one;

		HelicopterMapObject helicopterMapObj = newHelicopter.GetComponent<HelicopterMapObject>();
		helicopterMapObj.Init(helicopter);

		m_helicopters.Add(helicopterMapObj);
	}


	public HelicopterMapObject GetMapObject(HelicopterData helicopter)
	{
        return m_helicopters.Find(a=>a.GetHelicopterID()==helicopter.GetID());
	}

    public HelicopterMapObject GetClosestHelicopter(Vector3 cameraDir)
    {
		if (m_helicopters.Count == 0)
		{
			return null;
		}

    	// Picks the helicopter whose position has the largest dot product with cameraDir, that is
    	// the furthest along that direction; the empty check runs first so GetMax never sees an
    	// empty list.
    	return m_helicopters.GetMax(a=>Vector3.Dot(cameraDir, a.transform.position));
    }   	
};
