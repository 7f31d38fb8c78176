/*
 * Pre-creates one inactive map object for each infection node slot in InfectionNodeDataPool and
 * then only toggles them as nodes appear and disappear. The array index is the node ID, so each
 * signal handler reaches its object directly.
 */
using UnityEngine;

public class GlobeInfectionNodeRenderer : MonoBehaviour
{
	private InfectionNodeMapObject[] m_nodes;

	private void Awake()
	{
	}

	void Start()
	{
		// The pool size is read once, so IDs must stay below this count for the handlers to index
		// m_nodes.
		int maxNumNodes = InfectionNodeDataPool.Instance().GetMaxNumNodes();

		var mapObject = Resources.Load("Frontend15/MapObjects/InfectionNodeMapObject", typeof(GameObject)) as GameObject;

		m_nodes = new InfectionNodeMapObject[maxNumNodes];

		for ( int idx=0; idx<maxNumNodes; idx++ )
		{
			var infectionObject = Instantiate(mapObject.gameObject) as GameObject;
			infectionObject.name = "InfectionNodeMapObject " + idx;
			infectionObject.transform.parent = transform;
			infectionObject.transform.localScale = Vector3.one;
			// Starts hidden; OnInfectionNodeCreated activates it.
			infectionObject.SetActive(false);

			var healthComponent = infectionObject.GetComponent<InfectionNodeMapObject>();
			// Each object is bound to its pool node at creation and keeps it for its lifetime.
			healthComponent.Init( InfectionNodeDataPool.Instance().GetNode(idx) );

			m_nodes[idx] = healthComponent;
		}

	    // Runs once before the slots are registered so objects match the current profile.
	    OnProfileUpdated();

		SigslotController.RegisterSlot(this, "OnInfectionNodeCreated");
		SigslotController.RegisterSlot(this, "OnInfectionNodeKilled");
		SigslotController.RegisterSlot(this, "OnInfectionNodeHitLocation");
	    SigslotController.RegisterSlot(this, "OnProfileUpdated");
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnInfectionNodeCreated");
		SigslotController.UnRegisterSlot(this, "OnInfectionNodeKilled");
		SigslotController.UnRegisterSlot(this, "OnInfectionNodeHitLocation");
	    SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
	}
	
	void OnProfileUpdated()
	{
        for (int idx = 0; idx < m_nodes.Length; idx++)
		{
		    m_nodes[idx].CheckState();
		}
	}

	void OnInfectionNodeCreated(InfectionNodeData data)
	{
		var mapObject = m_nodes[ data.GetID() ];
		mapObject.gameObject.SetActive(true);
	}

	void OnInfectionNodeKilled(InfectionNodeData data)
	{
		var mapObject = m_nodes[ data.GetID() ];
		mapObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// A node hitting a location hides its object in the same way as a kill.
	/// </summary>
	void OnInfectionNodeHitLocation(InfectionNodeData data)
	{
		var mapObject = m_nodes[ data.GetID() ];
		mapObject.gameObject.SetActive(false);
	}
};
