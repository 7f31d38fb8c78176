/*
 * Drives keyboard and gamepad navigation of the frontend by holding one selected collider. Each
 * frame, Update turns direction presses into Go calls, sends OnClick to the selection on Confirm,
 * clears the selection when the mouse moves, and replaces a selection that can no longer be
 * chosen. Searches go through SetUpColliderList, which fills the shared colliders list and each
 * one's viewport offset from a source point; the caller then filters and sorts that list. Every
 * change of selection goes through SetSelection, which sends the hover and select messages. Named
 * groups of colliders let several objects stand in for one control.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DirectionalFrontendControl : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; Instance() returns null until one has run.
    /// </summary>
    static DirectionalFrontendControl g_instance;

    bool m_clearSelectionIfMoveMouse = true;

    /// <summary>
    /// Maps a control name to the colliders that NamedDirectionalControl registered under it.
    /// Adding the same collider twice stores it twice, and Remove drops only one copy.
    /// </summary>
    Dictionary<string, List<Collider>> m_duplicatedControls = new Dictionary<string, List<Collider>>();

    public LayerMask m_validLayers;
    Collider m_selection;
    public bool m_log = false;
    bool m_usingMouseControl = true;

    /// <summary>
    /// Scratch state rebuilt by each SetUpColliderList call and read by the caller straight after
    /// it; colliderPositions holds each kept collider's offset from the search source.
    /// </summary>
    List<Collider> colliders = new List<Collider>();
    List<Collider> cullList = new List<Collider>();
    Dictionary<Collider, Vector3> colliderPositions = new Dictionary<Collider, Vector3>();
    GameObject m_highlight;


    public static DirectionalFrontendControl Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void RegisterDuplicateControl(string controlName, Collider control)
    {
        if (!m_duplicatedControls.ContainsKey(controlName))
        { m_duplicatedControls[controlName] = new List<Collider>(); }
        m_duplicatedControls[controlName].Add(control);
    }

    public void UnregisterDuplicateControl(string controlName, Collider control)
    {
        if (!m_duplicatedControls.ContainsKey(controlName))
        { return; }
        m_duplicatedControls[controlName].Remove(control);
    }

    /// <summary>
    /// Moves the selection to control when the selection currently sits on another member of the
    /// named group; nothing happens when nothing is selected.
    /// </summary>
    public void DuplicateControlEnabled(string controlName, Collider control)
    {
        if (!m_duplicatedControls.ContainsKey(controlName))
        { return; }

        if (m_selection != null && m_duplicatedControls[controlName].Contains(m_selection))
        {
            SetSelection(control);
        }
    }

    void Update()
    {
        // The four direction checks are independent, so two presses in one frame run Go twice, and
        // the second run starts from the first one's result.
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionUp, 0))
        { m_usingMouseControl = false; Go(Vector3.up); }
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionLeft, 0))
        { m_usingMouseControl = false; Go(Vector3.left); }
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionDown, 0))
        { m_usingMouseControl = false; Go(Vector3.down); }
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.SelectionRight, 0))
        { m_usingMouseControl = false; Go(Vector3.right); }
        if (ButtonConfig.Instance().IsPressed(ButtonConfig.ControlOperation.Confirm, 0))
        {
            if (m_selection != null)
            {
                SendMessageOnControlOperation sendMessageOnControlOperation = m_selection.GetComponent<SendMessageOnControlOperation>();
                // A selection whose SendMessageOnControlOperation is bound to Confirm is left to
                // that component rather than receiving OnClick here.
                if (sendMessageOnControlOperation == null || sendMessageOnControlOperation.m_operation != ButtonConfig.ControlOperation.Confirm)
                { m_selection.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
            }
        }

        // Moving the mouse drops the directional selection, which sends the false hover and select
        // messages to the old selection.
        if (m_clearSelectionIfMoveMouse && ButtonConfig.Instance().HasMouseMoved())
        {
            m_usingMouseControl = true;
            SetSelection(null);
        }

        // Runs after input, so a selection that became disabled, inactive, or left every active
        // layer this frame is replaced now.
        if (m_selection != null)
        {
            if (!CanBeSelection(m_selection))
            {
                SelectionInactive();
            }
        }
    }

    /// <summary>
    /// A collider is selectable when it is enabled, its object is active in the hierarchy, and it
    /// lies under an active frontend layer.
    /// </summary>
    public static bool CanBeSelection(Collider col)
    {
        return col.enabled
            && col.gameObject.activeInHierarchy
            && IsUnderActiveLayer(col);
    }

    public static bool IsUnderActiveLayer(Collider col)
    {
        List<FELayer> layers = FEScreenManager.Instance().GetActiveLayers();
        foreach (FELayer layer in layers)
        {
            if (layer.transform.IsSameOrParentOf(col.transform))
            { return true; }
        }
        return false;
    }

    public bool IsUsingMouseControl()
    {
        return m_usingMouseControl;
    }

    /// <summary>
    /// If the lost selection belongs to a named group, the first selectable group member replaces
    /// it, and the selection clears when there is none. Otherwise the candidate nearest the old
    /// position in viewport space is chosen.
    /// </summary>
    void SelectionInactive()
    {
        foreach (List<Collider> cols in m_duplicatedControls.Values)
        {
            if (cols.Contains(m_selection))
            {
                Collider alt = cols.Find(a => CanBeSelection(a));
                SetSelection(alt);
                return;
            }
        }

        Camera camera = m_selection.transform.FindComponentInParents<Camera>();
        Vector3 sourcePosition = camera.WorldToViewportPoint(m_selection.transform.position);

        SetUpColliderList(sourcePosition);
        if (colliders.Count == 0)
        {
            SetSelection(null);
            return;
        }

        colliders.SortAscending<Collider>(a => colliderPositions[a].sqrMagnitude);
        SetSelection(colliders[0]);
    }

    public bool SelectControlGroup(string controlName)
    {
        if (!m_duplicatedControls.ContainsKey(controlName))
        {
            Debug.LogWarning("Unable to find controls for " + controlName);
            return false;
        }
        // A coroutine picks the group member, so the selection changes on this frame or a later
        // one.
        StartCoroutine(DoSelectControlGroup(controlName));
        return false;
    }

    IEnumerator DoSelectControlGroup(string controlName)
    {
        if (m_log)
        { Debug.Log("DoSelectControlGroup " + controlName); }

        Collider newSelection = null;
        // Polls once per frame until a member is enabled and active; the loop keeps going for as
        // long as there is none.
        do
        {
            newSelection = m_duplicatedControls[controlName].Find(a => a.enabled && a.gameObject.activeInHierarchy);
            if (newSelection == null)
            {
                if (m_log)
                { Debug.Log("yield"); }
                yield return 0;
            }
        }
        while (newSelection == null);

        if (m_log)
        { Debug.Log(newSelection, newSelection); }
        if (newSelection != null)
        { SetSelection(newSelection); }
    }

    void SetUpColliderList(Vector3 sourcePosition)
    {
        // Collects the colliders under every active layer. It then culls any that are disabled,
        // outside m_validLayers, marked with IgnoreDirectionalSelection, or not under an enabled
        // UICamera that has a Camera.
        colliders.Clear();
        List<FELayer> layers = FEScreenManager.Instance().GetActiveLayers();
        foreach (FELayer layer in layers)
        {
            colliders.AddRange(layer.GetComponentsInChildren<Collider>());
        }
        cullList.Clear();
        colliderPositions.Clear();
        foreach (Collider c in colliders)
        {
            if (!c.enabled)
            {
                cullList.Add(c);
                continue;
            }

            // Layer test: a collider on layer 5 has bit 1 << 5 = 32, and it is kept only if that
            // bit is set in the mask.
            if (((1 << c.gameObject.layer) & m_validLayers) == 0)
            {
                cullList.Add(c);
                continue;
            }

            if (c.GetComponent<IgnoreDirectionalSelection>() != null)
            {
                cullList.Add(c);
                continue;
            }

            UICamera uiCamera = c.transform.FindComponentInParents<UICamera>();
            if (uiCamera == null || !uiCamera.enabled)
            {
                cullList.Add(c);
                continue;
            }

            Camera camera = uiCamera.GetComponent<Camera>();
            if (camera == null)
            {
                cullList.Add(c);
                continue;
            }

            // Offsets are in viewport units, where the screen spans 0 to 1 on x and y. The z part
            // is the difference in camera depth, and it also counts toward the sqrMagnitude sorts.
            Vector3 objectPosition = camera.WorldToViewportPoint(c.bounds.center);
            Vector3 delta = objectPosition - sourcePosition;
            colliderPositions[c] = delta;
        }

        // Culled colliders are removed after the loop because the foreach cannot change the list
        // it is walking.
        colliders.RemoveAll(a => cullList.Contains(a));
    }

    void Go(Vector3 dir)
    {
        Collider selection = m_selection;
        if (m_log)
        { Debug.LogWarning("Starting from " + selection + " " + dir); }

        // With no selection, the search starts from the screen centre.
        Vector3 sourcePosition = new Vector3(0.5f, 0.5f, 0f);
        if (selection != null)
        {
            // A per-control override is tried first, and it ends the move only when it has
            // selected something.
            OverrideAdjacentDirectionalSelection overrider = selection.GetComponent<OverrideAdjacentDirectionalSelection>();
            if (overrider != null)
            {
                if (overrider.ChooseSelection(dir))
                { return; }
            }

            Camera camera = selection.transform.FindComponentInParents<Camera>();
            List<Collider> selectionColliders = new List<Collider>(selection.GetComponentsInChildren<Collider>());
            if (selectionColliders.Count == 0)
            { Debug.Log("No colliders for " + selection, selection); }
            else if (camera == null)
            { Debug.Log("No camera for " + selection, selection); }
            else
            {
                if (selectionColliders.Count > 1)
                { Debug.Log("Many colliders for " + selection, selection); }
                // The source is the centre of the first child collider; with no camera or no
                // collider, it stays at the screen centre.
                sourcePosition = camera.WorldToViewportPoint(selectionColliders[0].bounds.center);
            }

            SetUpColliderList(sourcePosition);
            // The threshold is cos(π/3) = 0.5, so only candidates within 60 degrees of dir
            // survive. For dir right, an offset of (0.3, 0.1, 0) normalises to about (0.95, 0.32,
            // 0) and gives a dot of 0.95, so it is kept; (0.1, 0.3, 0) gives 0.32 and is dropped.
            // A candidate at the source has a zero offset, normalises to zero, and is dropped too.
            float cos45 = Mathf.Cos((float)(Math.PI / 3.0));

            colliders.RemoveAll(a => Vector3.Dot(colliderPositions[a].normalized, dir) <= cos45);
            // If nothing lies in that direction, the selection stays unchanged.
            if (colliders.Count == 0)
            { return; }

            colliders.SortAscending<Collider>(a => colliderPositions[a].sqrMagnitude);
            SetSelection(colliders[0]);
        }
        else
        {
            SetUpColliderList(sourcePosition);
            if (colliders.Count == 0)
            { return; }

            // With nothing selected, the control farthest toward the pressed direction is picked.
            // Left takes the smallest x, right the largest x, up the largest y (viewport y grows
            // upward), and down the smallest y.
            if (dir == Vector3.left)
            { colliders.SortAscending<Collider>(a => colliderPositions[a].x); }
            else if (dir == Vector3.right)
            { colliders.SortAscending<Collider>(a => -colliderPositions[a].x); }
            else if (dir == Vector3.up)
            { colliders.SortAscending<Collider>(a => -colliderPositions[a].y); }
            else if (dir == Vector3.down)
            { colliders.SortAscending<Collider>(a => colliderPositions[a].y); }

            SetSelection(colliders[0]);
        }
    }

    /// <summary>
    /// viewportPos uses the same 0 to 1 viewport space as the offsets; the nearest candidate is
    /// selected, and nothing changes when there is none.
    /// </summary>
    public void SelectClosestTo(Vector3 viewportPos)
    {
        SetUpColliderList(viewportPos);
        if (colliders.Count == 0)
        {
            return;
        }

        colliders.SortAscending<Collider>(a => colliderPositions[a].sqrMagnitude);
        SetSelection(colliders[0]);
    }

    public void SetSelection(Collider selection)
    {
        if (selection == m_selection)
        { return; }

        // The old selection gets its false messages before the field changes, so it still reads as
        // selected while it handles them.
        if (m_selection != null)
        {
            m_selection.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
            m_selection.SendMessage("OnDirectionalSelect", false, SendMessageOptions.DontRequireReceiver);
        }

        if (m_log)
        {
            if (m_selection == null)
            { Debug.Log("from NULL " + Time.frameCount); }
            else
            { Debug.Log("from " + m_selection.name + " " + m_selection.enabled + " " + m_selection.gameObject.activeSelf + " " + m_selection.gameObject.activeInHierarchy + " " + Time.frameCount, m_selection); }
        }

        m_selection = selection;
        if (m_selection != null)
        {
            // Clearing the selection leaves UICamera.selectedObject as it was.
            UICamera.selectedObject = m_selection.gameObject;
            m_selection.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            m_selection.SendMessage("OnDirectionalSelect", true, SendMessageOptions.DontRequireReceiver);
        }

        if (m_log)
        {
            if (m_selection == null)
            { Debug.Log("to NULL"); }
            else
            { Debug.Log("to " + m_selection.name + " " + m_selection.enabled + " " + m_selection.gameObject.activeSelf + " " + m_selection.gameObject.activeInHierarchy, m_selection); }
        }
    }

    public Collider GetSelection()
    {
        return m_selection;
    }
}
