/*
 * Pools 24 hit widgets under this object and starts one whenever an infection node hits a location
 * near the centre of the globe view; when a node is created, active widgets tied to that node's
 * data are cancelled. Both events arrive by name through SigslotController, registered in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfectionHitWidgetManager : MonoBehaviour
{
    private const float MAX_ANGLE = 40.0f;
    List<InfectionHitWidget> m_hitWidgets = new List<InfectionHitWidget>();

    // Use this for initialization
    void Awake()
    {
        GameObject go = Resources.Load("Frontend15/MapObjects/InfectionHitWidget", typeof(GameObject)) as GameObject;
        // The count fixes how many hits can show at once.
        for (int i = 0; i < 24; ++i)
        {
            GameObject newInstance = Instantiate(go.gameObject) as GameObject;
            newInstance.name = "infectionHitWidget " + i;
            newInstance.transform.parent = this.transform;
            newInstance.transform.localScale = Vector3.one;
            newInstance.SetActive(false);

            InfectionHitWidget widget = newInstance.GetComponent<InfectionHitWidget>();
            m_hitWidgets.Add(widget);
        }
    }

    void Start()
    {
        SigslotController.RegisterSlot(this, "OnInfectionNodeHitLocation");
        SigslotController.RegisterSlot(this, "OnInfectionNodeCreated");
    }

    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnInfectionNodeHitLocation");
        SigslotController.UnRegisterSlot(this, "OnInfectionNodeCreated");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnInfectionNodeCreated(InfectionNodeData data)
    {
        foreach (InfectionHitWidget widget in m_hitWidgets)
        {
            if (widget.IsActive() == false)
            {
                continue;
            }

            // Matched by reference against each active widget's data.
            if (widget.m_data == data)
            {
                widget.Cancel();
            }
        }
    }

    void OnInfectionNodeHitLocation(InfectionNodeData data)
    {
        GlobeCamera cam = GlobeCamera.Instance();
        Vector3 globePosition = data.GetCurrentPosition();

        Vector3 viewportPosition = cam.GetCamera().WorldToViewportPoint(globePosition);
        // Same in-view test as the selection markers: x within 0.2–0.8, y within 0.1–0.9, and no
        // more than MAX_ANGLE degrees from the camera direction; other hits are dropped.
        if (viewportPosition.x != Mathf.Clamp(viewportPosition.x, 0.2f, 0.8f) || viewportPosition.y != Mathf.Clamp(viewportPosition.y, 0.1f, 0.9f))
        {
            return;
        }
        float angle = Vector3.Angle(globePosition, cam.transform.position);
        if (angle > MAX_ANGLE)
        {
            return;
        }
        // Uses the first inactive widget; if all 24 are active, the hit is not shown.
        foreach (InfectionHitWidget widget in m_hitWidgets)
        {
            if (widget.IsActive())
            {
                continue;
            }

            widget.Init(data);
            break;
        }
    }
}
