/*
 * Keeps a registry of help popups grouped by ID and shows one group at a time in a single dialog
 * panel, with a line drawn from the dialog to the popup. HelpPopup components call Register when
 * enabled and Unregister when disabled. Creating a group switches the help button icon on, and
 * removing the last group switches it off. Open pauses the time manager, flags which groups have a
 * popup inside the screen and shows the first such group; Next steps through those on-screen
 * groups; Close restores the time manager. Awake must run before the other calls, since it caches
 * the child components and ends by calling Close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HelpManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake to the most recently awoken instance; Instance returns null before then.
	/// </summary>
	private static HelpManager g_instance = null;
	private UIPanel m_panel;
    private UILabel m_label;
	private UILabel m_nextButton; 
	private GameObject m_nextButtonGO;
	private GameObject m_closeButtonGO;
	private LineRenderer m_lineRenderer;
	private BoxCollider m_collision;
    /// <summary>
    /// Child transforms of LineAnchors, the candidate start points for the pointer line;
    /// GetClosestAnchor falls back to this object's own transform when the list is empty.
    /// </summary>
    private List<Transform> m_anchors = new List<Transform>(4);
	/// <summary>
	/// Time manager state saved by Open and put back by Close; it starts true, so the Close at the
	/// end of Awake enables the time manager.
	/// </summary>
	private bool m_timeEnabledWhenOpened = true;

	private List<PopupGroup> m_popupGroups = new List<PopupGroup>(8);
    /// <summary>
    /// A set of popups sharing one group ID, shown as a single page of the dialog.
    /// </summary>
    public class PopupGroup
    {
        public string id = string.Empty;
        public List<HelpPopup> popups = new List<HelpPopup>(1);
        /// <summary>
        /// Written by FlagOnScreenPopups on each Open; a group created later keeps this default of
        /// true until the next Open.
        /// </summary>
        public bool onScreen = true;
    };
    /// <summary>
    /// Number of groups flagged on screen at the last Open, used as the page count on the next
    /// button.
    /// </summary>
    private int m_numOnScreenPopups;
    /// <summary>
    /// Zero-based page index counted among on-screen groups only, not an index into m_popupGroups.
    /// </summary>
    private int m_currentHelp;

	void Awake()
	{
		g_instance = this;

        m_panel = gameObject.GetComponent<UIPanel>();
        m_collision = gameObject.GetComponentInChildren<BoxCollider>();
		
		m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		// Index 0 is set to an anchor and index 1 to the target, both in world coordinates.
		m_lineRenderer.SetVertexCount(2);
		m_lineRenderer.useWorldSpace = true;
		
        GameObject textGO = GameObjectUtils.FindChildGameObject(transform, "MessageLabel");
        if (textGO)
        {
            m_label = textGO.GetComponent<UILabel>();   
        }

        m_nextButtonGO = GameObjectUtils.FindChildGameObject(transform, "YesButton");
        if (m_nextButtonGO)
        {
            m_nextButton = m_nextButtonGO.GetComponentInChildren<UILabel>();
        }

		m_closeButtonGO = GameObjectUtils.FindChildGameObject(transform, "NoButton");

        Transform anchors = transform.FindChild("LineAnchors");
        if (anchors)
        {
            foreach (Transform anchor in anchors)
            {
                m_anchors.Add(anchor);
            }
        }

		Close();
	}

    public void Register(HelpPopup popup)
    {
        // A popup with a null or empty group ID never joins an existing group, so each such popup
        // gets a group of its own.
        if (!String.IsNullOrEmpty(popup.m_groupID))
        {
            foreach (PopupGroup group in m_popupGroups)
            {
                if (group.id == popup.m_groupID)
                {
                    group.popups.Add(popup);
                    return;
                }
            }
        }

        PopupGroup newGroup = new PopupGroup();
        newGroup.id = popup.m_groupID;
        newGroup.popups.Add(popup);
        m_popupGroups.Add(newGroup);

        // Runs for every new group, not only the first.
        if (HelpButton.Instance())
        {
            HelpButton.Instance().SetIconEnabled(true);
        }
    }

    public void Unregister(HelpPopup popup)
    {
        // Only the first group found holding the popup is changed before returning; a popup not in
        // any group is ignored.
        for (int i = m_popupGroups.Count - 1; i >= 0; --i)            
        {
            if (m_popupGroups[i].popups.Contains(popup))
            {
                m_popupGroups[i].popups.Remove(popup);

                // empty groups can be removed                
                if (m_popupGroups[i].popups.Count == 0)
                {
                    m_popupGroups.RemoveAt(i);
                }

                if (m_popupGroups.Count == 0 && HelpButton.Instance())
                {
                    HelpButton.Instance().SetIconEnabled(false);
                }

                return;                
            }
        }
    }

	public void Open()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, true);

		// pause timer
		m_timeEnabledWhenOpened = FETimeManager.Instance().enabled;
		FETimeManager.Instance().enabled = false;
        // With no groups, or none on screen, the object is active and time is paused, but the
        // panel and collider stay disabled, so IsOpen reports false.
        if (m_popupGroups.Count > 0)
        {
			// flag popups as on screen or off
            m_numOnScreenPopups = FlagOnScreenPopups();

			if (m_numOnScreenPopups > 0)
			{
				m_currentHelp = 0;
				UpdateDialogText(m_currentHelp);
	
                m_panel.enabled = true;
				m_collision.enabled = true;
			}
        }
	}

	public void Close()
	{
		// un-pause timer
		FETimeManager.Instance().enabled = m_timeEnabledWhenOpened;

        m_panel.enabled = false;
		m_lineRenderer.enabled = false;		
        m_collision.enabled = false;
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}
	
	public void ShowOneOffMessage(string message, Vector3 position)
	{
        GameObjectUtils.SetActiveRecursively(gameObject, true);
		
		// no next or close buttons
		GameObjectUtils.SetActiveRecursively(m_nextButtonGO, false);
		GameObjectUtils.SetActiveRecursively(m_closeButtonGO, false);

		// This method pauses nothing, so forcing the saved state to true makes the next Close
		// enable the time manager whatever its earlier state.
		m_timeEnabledWhenOpened = true;
        MoveDialogToBestScreenPosition(position);

		Transform closestAnchor = GetClosestAnchor(position);
		m_lineRenderer.SetPosition(0, closestAnchor.position);
        m_lineRenderer.SetPosition(1, position);
		m_lineRenderer.enabled = true;		

        m_label.text = message;
        // The collider stays disabled here, but enabling the panel makes IsOpen return true.
        m_panel.enabled = true;
	}

	public void Next()
	{
		if (IsOpen())
		{
			// Advances among on-screen groups only; with three of them the range passed is 0 to 2.
			m_currentHelp = MathUtils.Wrap(m_currentHelp + 1, 0, m_numOnScreenPopups - 1);
            UpdateDialogText(m_currentHelp);
		}
	}


    public bool IsOpen()
    {
        // The panel's enabled flag is the only open state; Open and ShowOneOffMessage set it and
        // Close clears it.
        return m_panel.enabled;
    }

    private void UpdateDialogText(int help)
    {
        // Maps the page index to the n-th group flagged on screen; a null result leaves the dialog
        // unchanged.
        PopupGroup group = GetOnScreenPopupGroup(help);
        if (group != null)
        {
            HelpPopup best = GetBestPopup(group);

            m_label.text = best.GetText();
            MoveDialogToBestScreenPosition(best);

            Transform closestAnchor = GetClosestAnchor(best.transform.position);
            m_lineRenderer.SetPosition(0, closestAnchor.position);
            m_lineRenderer.SetPosition(1, best.transform.position);
            m_lineRenderer.enabled = true;			

            //update the next button to show which is number of the current help
            m_nextButton.text = (help + 1).ToString() + "/" + m_numOnScreenPopups;
        }
    }

    private HelpPopup GetBestPopup(PopupGroup group)
    {
        // Picks the on-screen popup whose squared distance from the world point under the screen
        // centre is largest; if none is on screen, the group's first popup is returned. The group
        // must hold a popup, which Unregister keeps true by deleting empty groups.
        float bestDist = 0.0f;
        HelpPopup best = group.popups[0];

        Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
        Vector3 worldCenter = Camera.main.ScreenToWorldPoint(screenCenter);

        foreach (HelpPopup popup in group.popups)
        {
            if (IsOnScreen(popup))
            {
                float dist = (worldCenter - popup.transform.position).sqrMagnitude;
                if (dist > bestDist)
                {
                    bestDist = dist;
                    best = popup;
                }
            }
        }

        return best;
    }

    private Transform GetClosestAnchor(Vector3 pos)
    {
        // Compares squared distances, which gives the same nearest anchor as real distances
        // without square roots.
        Transform closest = transform;
        float dist = Single.MaxValue;
        foreach (Transform anchor in m_anchors)
        {
            float sqrDist = (anchor.position - pos).sqrMagnitude;
            if (sqrDist < dist)
            {
                closest = anchor;
                dist = sqrDist;
            }
        }

        return closest;
    }

    private int FlagOnScreenPopups()
    {
        int onScreenCount = 0;

        foreach (PopupGroup group in m_popupGroups)
        {
            // Reset first, so a group counts only if at least one of its popups is on screen now.
            group.onScreen = false;
            foreach (HelpPopup popup in group.popups)
            {
                if (IsOnScreen(popup))
                {
                    group.onScreen = true;
                }
            }

            if (group.onScreen)
            {
                onScreenCount++;
            }
        }

        return onScreenCount;
    }

    private bool IsOnScreen(HelpPopup popup)
    {
        // Bounds are strict, so a popup exactly on a screen edge counts as off screen; the depth
        // returned by WorldToScreenPoint is not consulted.
        Vector3 screenPos = popup.transform.position;
        Vector3 cameraPos = Camera.main.WorldToScreenPoint(screenPos);

        return (cameraPos.x > 0 && cameraPos.x < Screen.width && cameraPos.y > 0 && cameraPos.y < Screen.height);
    }

    private PopupGroup GetOnScreenPopupGroup(int onScreenIndex)
    {
        foreach (PopupGroup group in m_popupGroups)
        {
            if (group.onScreen)
            {
                // Post-decrement counts down on each on-screen group: with flags on, off, on and
                // index 1, the first group moves the index to 0 and the third group is returned.
                if (onScreenIndex-- == 0)
                {
                    return group;
                }
            }
        }

        // Reached when the index is at least the number of flagged groups.
        return null;
    }

    private void MoveDialogToBestScreenPosition(HelpPopup popup)
    {
        MoveDialogToBestScreenPosition(popup.transform.position);
    }

    private void MoveDialogToBestScreenPosition(Vector3 position)
    {
        // Screen coordinates have their origin at the bottom left, so a smaller y is lower on
        // screen.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
        float minX = Screen.width * 0.2f;
        float maxX = Screen.width * 0.8f;
        Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        // Targets in the left or right fifth of the screen leave the dialog centred; otherwise it
        // goes to the opposite quadrant. On a 1000 by 800 screen, a target at (300, 200) is left
        // of and below centre, so the dialog goes to (700, 560). A target exactly on either centre
        // line falls to the last branch.
        Vector3 bestScreenPos = screenCenter;
        if (screenPos.x > minX && screenPos.x < maxX)
        {
            if (screenPos.x < screenCenter.x && screenPos.y < screenCenter.y)
            {
                bestScreenPos = new Vector3(Screen.width * 0.7f, Screen.height * 0.7f);
            }
            else if (screenPos.x < screenCenter.x && screenPos.y > screenCenter.y)
            {
                bestScreenPos = new Vector3(Screen.width * 0.7f, Screen.height * 0.3f);
            }
            else if (screenPos.x > screenCenter.x && screenPos.y < screenCenter.y)
            {
                bestScreenPos = new Vector3(Screen.width * 0.3f, Screen.height * 0.7f);
            }
            else
            {
                bestScreenPos = new Vector3(Screen.width * 0.3f, Screen.height * 0.3f);
            }
        }

        Vector3 bestWorldPos = Camera.main.ScreenToWorldPoint(bestScreenPos);
        bestWorldPos.z = transform.position.z;				// Don't keep going in or out of the screen.
        transform.position = bestWorldPos;
    }

    public static HelpManager Instance()
    {
        return g_instance;
    }
}
