/*
 * A trigger volume that tracks whether the player is inside and which civilians have entered. It
 * removes from play anything that asks for an action while inside it. Civilians can be routed to a
 * safe point. Disabling the component makes IsPlayerInArea report false, whatever the flag says.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtractionArea : MonoBehaviour
{
    public bool m_takeCiviliansToSafePoint = false;

    public Transform m_safePoint = null;

    private bool m_playerInExtractionArea = false;

    [HideInInspector]
    public List<Civilian> m_collectedCivilians = new List<Civilian>(16);

    void Awake()
    {
        // Overrides any inspector value, so safe-point routing in OnTriggerEnter only happens if
        // code sets this flag after Awake.
        m_takeCiviliansToSafePoint = false;

        if (m_safePoint != null)
        {
            Vector3 safePoint = m_safePoint.position;
            // The safe point is flattened to ground height zero, and civilians are later sent to
            // that flattened position.
            safePoint.y = 0;
            m_safePoint.position = safePoint;
        }
        // Moves the whole hierarchy onto the player trigger layer, so the layer collision settings
        // decide what fires these triggers.
        GameObjectUtils.SetLayersRecursive(transform, LayerManager.m_playerTriggerLayerBit);
    }

	void OnTriggerEnter(Collider other)
	{      
        Civilian civilian = other.gameObject.GetComponent<Civilian>();

        if (civilian != null	                            // Ensure we got a civilain
	        && m_collectedCivilians.Contains(civilian)	== false)   // And that it wasn't already added
	    {
            // Only civilians new to the list are rerouted. They must also carry a
            // CharacterFollowObject.
            if (m_safePoint != null && m_takeCiviliansToSafePoint == true)
            {               
                CharacterFollowObject followOb = civilian.GetComponent<CharacterFollowObject>();
                followOb.SetTargetPosition(m_safePoint.position);
            }

            // The list is unique, so a civilian re-entering through a second collider is not
            // counted twice.
            m_collectedCivilians.Add(civilian);
		}

        // Presence is a single flag, not a count, so one collider leaving clears it.
        LocalPlayer player = other.gameObject.GetComponent<LocalPlayer>();

        if(player != null)
        {
            m_playerInExtractionArea = true;
        }
	}

    void OnTriggerStay(Collider other)
    {
        CanPerformAction canAction = other.gameObject.GetComponent<CanPerformAction>();

        // Any object flagged as wanting an action is deactivated while it stays in the volume.
        if (canAction != null && canAction.m_wantingAction == true)
        {
            Debug.Log("Exit the world "+ canAction.gameObject.name);
            canAction.gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider other)
    {
        LocalPlayer player = other.gameObject.GetComponent<LocalPlayer>();

        if (player != null)
        {
            m_playerInExtractionArea = false;
            // The early return means an object that is both player and civilian is never removed
            // from the list.
            return;
        }

        Civilian civilian = other.gameObject.GetComponent<Civilian>();

        if(civilian != null)
        {
            m_collectedCivilians.Remove(civilian);
        }
    }

    /// <summary>
    /// TutorialMode disables the area to keep this false until extraction is allowed.
    /// </summary>
    public bool IsPlayerInArea()
    {
        return enabled && m_playerInExtractionArea;
    }

    public int GetNumCiviliansInArea()
    {
        return m_collectedCivilians.Count;
    }
}
