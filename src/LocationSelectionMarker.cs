/*
 * Shows a popup over the globe location the front end has selected, hiding it while that location
 * is outside the central part of the globe view or too far round from the camera. Update resolves
 * the selected id to location data, applies the view test, and starts the ShowHide coroutine when
 * the target changes. ShowHide hides, swaps in the pending location, resets to the "Lower" layout
 * and shows again until shown and pending agree.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class LocationSelectionMarker : MonoBehaviour
{
    /// <summary>
    /// Degrees between the location and the camera position, both measured from the world origin.
    /// </summary>
    private const float MAX_ANGLE = 40.0f;

    private static LocationSelectionMarker g_instance = null;
    private GlobeLocationData m_location = null;
    /// <summary>
    /// m_nextLocation is the target chosen by Update; m_location only takes it inside ShowHide once
    /// the popup is hidden.
    /// </summary>
    private GlobeLocationData m_nextLocation = null;
    private UILabel m_locationNameLabel = null;
    private Camera m_camera = null;
    private ShowHideWidget m_showHide = null;
    private AnimatedAlpha m_animatedAlpha = null;
    private SimpleStateMachine m_layoutState = null;
    private ConfigureBasedOnAvailableActions m_configureButtons = null;
    private BoxCollider m_visualBounds = null;
    private BoxCollider m_centreMarkerVisualBounds = null;
    /// <summary>
    /// Scales positions by (extraHeight + 2160) / 2160, which is 1 while it stays 0.
    /// </summary>
    private float extraHeight = 0.0f;
    private List<Bounds> m_lastVisualBounds = new List<Bounds>();

    private bool m_outsideOfViewableArea = false;

    public static LocationSelectionMarker Instance()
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
        // SetState returns early if the machine is already in "Lower".
        SetState("Lower");
    }

    void OnEnable()
    {
        m_nextLocation = null;
        m_location = null;
    }

    private IEnumerator ShowHide()
    {
        // Loops so a selection change made during either animation is picked up before the
        // coroutine ends.
        do
        {
            m_showHide.Hide();

            while (m_showHide.IsBusy())
            {
                yield return 0;
            }

            m_location = m_nextLocation;
            m_configureButtons.HideAll();

            SetState("Lower");

            if (m_location != null)
            {
                // Positioned before showing so the popup appears at the location rather than at
                // its last spot.
                UpdatePosition();
                ConfigureContent();
                m_showHide.Show();

                while (m_showHide.IsBusy())
                {
                    yield return 0;
                }
            }
        }
        while (m_nextLocation != m_location);
    }

    void Update()
    {
        m_outsideOfViewableArea = false;

        int locationId = FrontEndStateController.Instance().GetSelectedLocation();
        // A null result, or a location failing the view test below, means no popup.
        GlobeLocationData data = GlobeDataController.Instance().GetLocationData(locationId);
        GlobeCamera cam = GlobeCamera.Instance();
        if (data != null)
        {
            Vector3 globePosition = data.transform.position;
            globePosition *= (extraHeight + 2160.0f) / 2160;

            Vector3 viewportPosition = GlobeCamera.Instance().GetCamera().WorldToViewportPoint(globePosition);
            // Outside x 0.2–0.8 or y 0.1–0.9 in the globe viewport counts as off view; y = 0.05
            // clamps to 0.1 and fails.
            if (viewportPosition.x != Mathf.Clamp(viewportPosition.x, 0.2f, 0.8f) || viewportPosition.y != Mathf.Clamp(viewportPosition.y, 0.1f, 0.9f))
            {
                data = null;
                m_outsideOfViewableArea = true;
            }
            else
            {
                float angle = Vector3.Angle(globePosition, cam.transform.position);
                if (angle > MAX_ANGLE)
                {
                    data = null;
                    m_outsideOfViewableArea = true;
                }
            }
        }

        if (data != m_nextLocation)
        {
            m_nextLocation = data;
            // While the widget is busy, the new target waits in m_nextLocation, which ShowHide's
            // loop condition rechecks.
            if (m_showHide.IsBusy() == false)
            {
                StartCoroutine(ShowHide());
            }
        }

        if (m_location != null)
        {
            UpdatePosition();

            if (m_location == m_nextLocation)
            {
                m_configureButtons.ForceUpdate();
            }
        }
    }

    /// <summary>
    /// Globe camera to viewport, z zeroed, then this object's camera back to world, so the popup
    /// overlays the location on screen.
    /// </summary>
    void UpdatePosition()
    {
        GlobeCamera cam = GlobeCamera.Instance();
        Vector3 worldPoint = m_location.transform.position;
        worldPoint *= (extraHeight + 2160.0f) / 2160;

        Vector3 viewportPos = cam.GetCamera().WorldToViewportPoint(worldPoint);
        viewportPos.z = 0.0f;

        Vector3 myWorldPos = m_camera.ViewportToWorldPoint(viewportPos);

        transform.position = myWorldPos;
    }

    /// <summary>
    /// Already in that state: nothing happens. Otherwise buttons are hidden and the label, button
    /// grid and bounds are looked up again under the new state's transform before content is
    /// refilled.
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

    public bool IsState(string stateName)
    {
        return m_layoutState.IsState(stateName);
    }

    private void SetUiReferences(Transform trans)
    {
        m_locationNameLabel = GameObjectUtils.GetChildComponent<UILabel>(trans, "CODE_LocationName");
        m_configureButtons = GameObjectUtils.GetChildComponent<ConfigureBasedOnAvailableActions>(trans, "Grid");
        m_visualBounds = GameObjectUtils.GetChildComponent<BoxCollider>(trans, "VisualBounds");
    }

    private void ConfigureContent()
    {
        if (m_location != null)
        {
            if (m_location.GetComponent<GlobeMeteorLocationData>() != null)
            {
                // Meteor locations show the localized TEXT_Meteor entry instead of a location
                // name.
                m_locationNameLabel.text = Localization.Get("TEXT_Meteor");
            }
            else
            {
                m_locationNameLabel.text = m_location.GetLocationName();
            }
            // Buttons refresh only when the shown location is also the target.
            if (m_location == m_nextLocation)
            {
                m_configureButtons.ForceUpdate();
            }
        }
    }

    public bool HasSelection()
    {
        return m_location != null;
    }

    public GlobeLocationData GetCurrentLocation()
    {
        return m_location;
    }

    public bool IsOutsideOfViewableArea()
    {
        return m_outsideOfViewableArea;
    }

    /// <summary>
    /// Reused list: centre marker bounds, then the current layout's bounds; the next call
    /// overwrites it.
    /// </summary>
    public List<Bounds> GetVisualBounds()
    {
        m_lastVisualBounds.Clear();
        m_lastVisualBounds.Add(m_centreMarkerVisualBounds.bounds);
        m_lastVisualBounds.Add(m_visualBounds.bounds);

        return m_lastVisualBounds;
    }
}
