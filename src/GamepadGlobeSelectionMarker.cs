/*
 * Drives a gamepad selection marker on the globe. Stick input that rotates the globe reveals it,
 * and it picks the eligible location or helicopter nearest the globe camera. It then follows that
 * object on screen and turns a Confirm press into the matching front-end selection call. Each
 * frame, Update shows or hides the child marker from input. Only while that child is active does
 * it call SelectClosestToCentre, UpdatePositionForSelection and CheckForSelectionInput in that
 * order, all sharing the object held in m_selection.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class GamepadGlobeSelectionMarker : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance was enabled last; OnDisable clears it only if it still points at
    /// that instance, so disabling an older marker leaves a newer one registered.
    /// </summary>
    private static GamepadGlobeSelectionMarker g_activeInstance = null;

    /// <summary>
    /// First child, the visible part of the marker; its active state is also the switch Update
    /// checks before searching, and Awake needs at least one child to exist.
    /// </summary>
    private GameObject m_child = null;
    private Camera m_camera = null;
    private ButtonConfig m_buttonConfig;

    public bool m_includeHelicopters = true;
    public bool m_allowSelectedItems = true;
    public LocationFilter m_locationFilter = LocationFilter.MissionControl;
    /// <summary>
    /// When true, mouse movement reported by ButtonConfig drops the selection and hides the marker.
    /// </summary>
    public bool cancelIfMouseMove = true;

    public enum LocationFilter
    {
        MissionControl,
        BuildScreen
    }

    /// <summary>
    /// The object Confirm acts on: a location object, a helicopter map object, or null when nothing
    /// is offered.
    /// </summary>
    private GameObject m_selection = null;
    private HelicopterMapObject closestChopper = null;
    private GlobeLocationData closestLocation = null;

    public static GamepadGlobeSelectionMarker ActiveInstance()
    {
        return g_activeInstance;
    }


    void Awake()
    {
        m_camera = GameObjectUtils.FindComponentInParents<Camera>(transform);
        m_child = transform.GetChild(0).gameObject;
    }

    void Start()
    {
        m_buttonConfig = ButtonConfig.Instance();
    }

    void OnEnable()
    {
        g_activeInstance = this;
        // Each enable starts with no selection and a hidden marker, so it appears only after fresh
        // stick input.
        m_selection = null;
        m_child.SetActive(false);
    }

    void OnDisable()
    {
        if (g_activeInstance == this)
        {
            g_activeInstance = null;
        }
    }

    void Update()
    {
        UpdatePositionForSelection();

        // Any stick rotation shows the marker and clears the directional control's selection;
        // because of the else, rotation wins over mouse movement in the same frame.
        if (m_buttonConfig.GetGlobeRotate() != Vector2.zero)
        {
            m_child.SetActive(true);
            DirectionalFrontendControl.Instance().SetSelection(null);
        }
        else if ((cancelIfMouseMove && m_buttonConfig.HasMouseMoved()) || DirectionalFrontendControl.Instance().GetSelection() != null)
        {
            // Mouse movement (when enabled) or a selection held by the directional control hands
            // selection back to those systems.
            m_selection = null;
            m_child.SetActive(false);
        }

        if (m_child.activeSelf == false)
        {
            return;
        }

        SelectClosestToCentre();
        UpdatePositionForSelection();

        CheckForSelectionInput();
    }

    /// <summary>
    /// Acts only when a selection exists and Confirm is pressed. A selected object carrying
    /// GlobeLocationData is handled as a location even if it also has a HelicopterMapObject.
    /// </summary>
    void CheckForSelectionInput()
    {
        if (m_selection == null)
        {
            return;
        }

        if (m_buttonConfig.IsPressed(ButtonConfig.ControlOperation.Confirm) == false)
        {
            return;
        }

        GlobeLocationData dataLocation = m_selection.GetComponent<GlobeLocationData>();
        if (dataLocation != null)
        {
            switch (dataLocation.GetLocationType())
            {
                case GlobeLocationData.eLocationType.CITY:

                    // A protection-mission city that is not infected and has payday ready gets
                    // OnPaydayClicked sent to its rendered infection location, and the early
                    // return skips the OnGamepadSelectLocation message; every other city opens as
                    // an infected node.
                    if (dataLocation.IsProtectionMission() && dataLocation.IsInfected() == false && dataLocation.IsPaydayReady())
                    {
                        GlobeLocation globeLocation = GlobeLocationRenderer.Instance().GetLocation(dataLocation.GetID());
                        GlobeInfectionLocation infectionLocation = globeLocation.GetComponent<GlobeInfectionLocation>();
                        infectionLocation.SendMessage("OnPaydayClicked");
                        return;
                    }
                    else
                    {
                        FrontEndStateController.Instance().OnInfectedNodeSelected(dataLocation);
                    }

                    break;
                case GlobeLocationData.eLocationType.METEOR:
                    FrontEndStateController.Instance().OnMeteorSelected(dataLocation.GetComponent<GlobeMeteorLocationData>());
                    break;
                case GlobeLocationData.eLocationType.SIDE_MISSION:
                    FrontEndStateController.Instance().OnSideMissionNodeSelected(dataLocation);
                    break;
                case GlobeLocationData.eLocationType.TOWER:
                    // An installed tower opens as a turret when gun turret data exists among its
                    // children, otherwise as an outpost; an empty site is first stored as the
                    // potential tower location, then the buy screen is opened.
                    if (dataLocation.GetComponent<GlobeTowerLocationData>().HasTowerInstalled())
                    {
                        if (dataLocation.GetComponentInChildren<GlobeGunTurretTowerData>() != null)
                        {
                            FrontEndStateController.Instance().OnTurretNodeSelected(dataLocation);
                        }
                        else
                        {
                            FrontEndStateController.Instance().OnOutpostNodeSelected(dataLocation);
                        }
                    }
                    else
                    {
                        FrontEndStateController.Instance().SetPotentialTowerLocation(dataLocation.GetID());
                        FrontEndStateController.Instance().OnBuyTowerNodeSelected(dataLocation);
                    }

                    break;
            }

            FrontEndStateController.Instance().SendCurrentScreenMessage("OnGamepadSelectLocation");
        }
        else
        {
            HelicopterMapObject mapObject = m_selection.GetComponent<HelicopterMapObject>();
            if (mapObject != null)
            {
                HelicopterData data = mapObject.GetHelicopterData();
                FrontEndStateController.Instance().OnHelicopterSelected(data);
                FrontEndStateController.Instance().SendCurrentScreenMessage("OnGamepadSelectHelicopter");
            }
        }
    }

    /// <summary>
    /// Builds the predicate handed to GetClosestLocation. MissionControl accepts all cities, side
    /// missions only while active and meteors only while not destroyed, and rejects every other
    /// type; BuildScreen accepts towers only; any other filter value accepts everything.
    /// </summary>
    System.Predicate<GlobeLocationData> GetFilterCriteria()
    {
        switch (m_locationFilter)
        {
            case LocationFilter.MissionControl:
                return delegate(GlobeLocationData location)
                {
                    switch (location.GetLocationType())
                    {
                        case GlobeLocationData.eLocationType.CITY:
                            return true;
                        case GlobeLocationData.eLocationType.SIDE_MISSION:
                            if (location.IsSideMissionActive())
                            {
                                return true;
                            }

                            break;
                        case GlobeLocationData.eLocationType.METEOR:
                            if (location.GetComponent<GlobeMeteorLocationData>().IsDestroyed() == false)
                            {
                                return true;
                            }

                            break;
                    }

                    return false;
                };
            case LocationFilter.BuildScreen:

                return delegate(GlobeLocationData location)
                {
                    GlobeLocationData.eLocationType type = location.GetLocationType();
                    if (type != GlobeLocationData.eLocationType.TOWER)
                    {
                        return false;
                    }

                    return true;
                };
        }

        return delegate(GlobeLocationData location)
        {
            return true;
        };
    }

    /// <summary>
    /// Chooses between the nearest eligible location and the nearest helicopter, compared by
    /// squared distance from the globe camera, without re-offering what the front end already has
    /// selected. Example: a nearer helicopter that is already selected and parked at the unselected
    /// nearest location gives way to that location.
    /// </summary>
    void SelectClosestToCentre()
    {
        Vector3 referencePoint = GlobeCamera.Instance().transform.position;
        closestLocation = GlobeDataController.Instance().GetClosestLocation(referencePoint, GetFilterCriteria());
        closestChopper = null;
        if (m_includeHelicopters)
        {
            closestChopper = GlobeHelicopterRenderer.Instance().GetClosestHelicopter(referencePoint);
        }

        if (closestChopper != null)
        {
            HelicopterData heli = closestChopper.GetHelicopterData();
            bool heliIsSelected = closestChopper.GetHelicopterData() == FrontEndStateController.Instance().GetSelectedHelicopter();
            bool locationIsSelected = closestLocation.GetID() == FrontEndStateController.Instance().GetSelectedLocation();
            bool heliAtLocation = heli.IsAtLocation() && heli.GetLocationID() == closestLocation.GetID();

            // Both are already the front end's selections, so there is nothing new to offer: clear
            // and hide.
            if (locationIsSelected && heliIsSelected)
            {
                SetSelection(null);
                m_child.SetActive(false);
            }
            else if ((closestChopper.transform.position - referencePoint).sqrMagnitude < (closestLocation.transform.position - referencePoint).sqrMagnitude)
            {
                // Helicopter is nearer. If it is already selected, fall back to the location only
                // when the helicopter is parked there and that location is not yet selected;
                // otherwise clear and hide.
                if (heliIsSelected)
                {
                    if (heliAtLocation && locationIsSelected == false)
                    {
                        SetSelection(closestLocation.gameObject);
                    }
                    else
                    {
                        SetSelection(null);
                        m_child.SetActive(false);
                    }
                }
                else
                {
                    SetSelection(closestChopper.gameObject);
                }
            }
            else if (locationIsSelected)
            {
                // Location is nearer but already selected: offer the helicopter only if it is
                // parked at that location and not selected.
                if (heliAtLocation && heliIsSelected == false)
                {
                    SetSelection(closestChopper.gameObject);
                }
                else
                {
                    SetSelection(null);
                    m_child.SetActive(false);
                }
            }
            else
            {
                SetSelection(closestLocation.gameObject);
            }
        }
        else
        {
            SetSelection(closestLocation.gameObject);
        }
    }

    /// <summary>
    /// Projects the selection through the globe camera into viewport coordinates, then back through
    /// this marker's own camera, so the marker sits over the object on screen; z is zeroed so only
    /// the x and y screen fraction carries across.
    /// </summary>
    void UpdatePositionForSelection()
    {
        if (m_selection == null)
        {
            return;
        }

        Vector3 worldPos = m_selection.transform.position;
        Vector3 viewportPos = GlobeCamera.Instance().GetCamera().WorldToViewportPoint(worldPos);
        viewportPos.z = 0.0f;

        Vector3 myWorldPos = m_camera.ViewportToWorldPoint(viewportPos);

        transform.position = myWorldPos;
    }

    void SetSelection(GameObject go)
    {
        m_selection = go;
    }
}
