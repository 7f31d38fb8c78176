/*
 * Shows a popup over the helicopter the front end has selected, hiding it while that helicopter is
 * outside the central part of the globe view or too far round from the camera. Update decides
 * which helicopter should be shown, starts the ShowHide coroutine on a change, and keeps the shown
 * popup positioned with buttons refreshed. ShowHide hides, swaps in the pending helicopter, resets
 * the layout to "Lower" and shows again, looping until shown and pending match.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class HelicopterSelectionMarker : MonoBehaviour
{
    /// <summary>
    /// Degrees between the helicopter's position and the camera's position, both taken as
    /// directions from the world origin.
    /// </summary>
    private const float MAX_ANGLE = 40.0f;

    private static HelicopterSelectionMarker g_instance = null;
    /// <summary>
    /// m_helicopter is what the popup shows now; m_nextHelicopter is what Update wants shown, and
    /// ShowHide moves one into the other.
    /// </summary>
    private HelicopterData m_helicopter = null;
    private HelicopterData m_nextHelicopter = null;
    private UILabel m_helicopterNameLabel = null;
    private Camera m_camera = null;
    private ShowHideWidget m_showHide = null;
    private AnimatedAlpha m_animatedAlpha = null;
    private SimpleStateMachine m_layoutState = null;
    private ConfigureBasedOnAvailableActions m_configureButtons = null;
    private BoxCollider m_visualBounds = null;
    private BoxCollider m_centreMarkerVisualBounds = null;
    /// <summary>
    /// Pushes positions outward by (extraHeight + 2160) / 2160; at 0 the factor is 1, and 216 would
    /// give 1.1.
    /// </summary>
    private float extraHeight = 0.0f;
    /// <summary>
    /// Reused by GetVisualBounds, so every caller receives the same list, overwritten on the next
    /// call.
    /// </summary>
    private List<Bounds> m_lastVisualBounds = new List<Bounds>();
    private HelicopterData m_lastSelection = null;

    private Transform m_modelTransform = null;

    private bool m_outsideOfViewableArea = false;

    public static HelicopterSelectionMarker Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
        m_layoutState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "CODE_Layout");
        m_camera = GameObjectUtils.FindComponentInParents<Camera>(transform);
        m_showHide = GetComponentInChildren<ShowHideWidget>();
        m_animatedAlpha = GetComponentInChildren<AnimatedAlpha>();
        m_centreMarkerVisualBounds = GameObjectUtils.GetChildComponent<BoxCollider>(transform, "CentreMarkerBounds");
        SetUiReferences(transform);
    }

    void Start()
    {
        m_animatedAlpha.alpha = 0.0f;
        foreach (AnimationState state in animation)
        {
            state.speed = 4.0f;
        }

        SetState("Lower");
    }

    void OnEnable()
    {
        m_nextHelicopter = null;
        m_helicopter = null;
    }

    private IEnumerator ShowHide()
    {
        // Update only records a new target in m_nextHelicopter while this runs, so the loop
        // condition catches selection changes made during either animation.
        do
        {
            m_showHide.Hide();

            while (m_showHide.IsBusy())
            {
                yield return 0;
            }

            m_helicopter = m_nextHelicopter;
            m_configureButtons.HideAll();

            SetState("Lower");

            if (m_helicopter != null)
            {
                ConfigureContent();
                HelicopterMapObject mapObject = GlobeHelicopterRenderer.Instance().GetMapObject(m_helicopter);
                // Set before UpdatePosition, which uses it for helicopters in flight.
                m_modelTransform = GameObjectUtils.FindChildTransform(mapObject.transform, "Dummy001");

                UpdatePosition();

                m_showHide.Show();

                while (m_showHide.IsBusy())
                {
                    yield return 0;
                }
            }
        }
        while (m_nextHelicopter != m_helicopter);
    }

    void Update()
    {
        m_outsideOfViewableArea = false;

        GlobeCamera cam = GlobeCamera.Instance();
        HelicopterData selectedHelicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
        if (selectedHelicopter != null)
        {
            Vector3 globePosition = Globe.Instance().GetPosition(selectedHelicopter.GetCurrentCoords());
            globePosition *= (extraHeight + 2160.0f) / 2160;

            Vector3 viewportPosition = GlobeCamera.Instance().GetCamera().WorldToViewportPoint(globePosition);
            // In-view test: a value differs from its clamp only when outside the range, so x must
            // be within 0.2–0.8 and y within 0.1–0.9; x = 0.85 clamps to 0.8 and hides the popup.
            if (viewportPosition.x != Mathf.Clamp(viewportPosition.x, 0.2f, 0.8f) || viewportPosition.y != Mathf.Clamp(viewportPosition.y, 0.1f, 0.9f))
            {
                selectedHelicopter = null;
                m_outsideOfViewableArea = true;
            }
            else
            {
                // Even inside that region, a helicopter more than MAX_ANGLE away from the camera
                // direction is treated as out of view.
                float angle = Vector3.Angle(globePosition, cam.transform.position);
                if (angle > MAX_ANGLE)
                {
                    selectedHelicopter = null;
                    m_outsideOfViewableArea = true;
                }
            }
        }

        if (selectedHelicopter != m_nextHelicopter)
        {
            m_nextHelicopter = selectedHelicopter;
            // When the widget is busy the coroutine is not started; the new target waits in
            // m_nextHelicopter, which ShowHide's loop condition rechecks.
            if (m_showHide.IsBusy() == false)
            {
                StartCoroutine(ShowHide());
            }
        }

        if (m_helicopter != null)
        {
            UpdatePosition();
            // Buttons are refreshed only once the shown helicopter is the target, not mid-swap.
            if (m_helicopter == m_nextHelicopter)
            {
                m_configureButtons.ForceUpdate();
            }
        }
    }

    /// <summary>
    /// A parked helicopter is placed at its coordinates on the globe; one in flight follows its
    /// model transform. The point then goes through the globe camera to viewport space and back
    /// through this object's camera.
    /// </summary>
    void UpdatePosition()
    {
        Vector3 worldPoint = Vector3.zero;
        if (m_helicopter.IsAtLocation())
        {
            worldPoint = Globe.Instance().GetPosition(m_helicopter.GetCurrentCoords());
            worldPoint *= (extraHeight + 2160.0f) / 2160;
        }
        else
        {
            worldPoint = m_modelTransform.position;
        }

        Vector3 viewportPos = GlobeCamera.Instance().GetCamera().WorldToViewportPoint(worldPoint);
        viewportPos.z = 0.0f;

        Vector3 myWorldPos = m_camera.ViewportToWorldPoint(viewportPos);

        transform.position = myWorldPos;
    }

    /// <summary>
    /// No-op if already in that state; otherwise hides buttons, rebinds the UI references to the
    /// new state's objects and refills them.
    /// </summary>
    public void SetState(string stateName)
    {
        if (m_layoutState.IsState(stateName))
        {
            return;
        }

        m_layoutState.SetState(stateName);
        m_configureButtons.HideAll();
        SetUiReferences(m_layoutState.GetCurrentStateTransform());
        ConfigureContent();
    }

    private void ConfigureContent()
    {
        if (m_helicopter != null)
        {
            m_helicopterNameLabel.text = m_helicopter.GetSquadName();
            if (m_helicopter == m_nextHelicopter)
            {
                m_configureButtons.ForceUpdate();
            }
        }
    }

    public bool IsState(string stateName)
    {
        return m_layoutState.IsState(stateName);
    }

    /// <summary>
    /// Called on the root in Awake and on the current state's transform after each state change.
    /// </summary>
    private void SetUiReferences(Transform trans)
    {
        m_helicopterNameLabel = GameObjectUtils.GetChildComponent<UILabel>(trans, "CODE_HelicopterName");
        m_configureButtons = trans.GetComponentInChildren<ConfigureBasedOnAvailableActions>();
        m_visualBounds = GameObjectUtils.GetChildComponent<BoxCollider>(trans, "VisualBounds");
    }

    public bool HasSelection()
    {
        return m_helicopter != null;
    }

    public HelicopterData GetCurrentHelicopter()
    {
        return m_helicopter;
    }


    public bool IsOutsideOfViewableArea()
    {
        return m_outsideOfViewableArea;
    }

    public List<Bounds> GetVisualBounds()
    {
        m_lastVisualBounds.Clear();
        m_lastVisualBounds.Add(m_centreMarkerVisualBounds.bounds);
        m_lastVisualBounds.Add(m_visualBounds.bounds);

        return m_lastVisualBounds;
    }
}
