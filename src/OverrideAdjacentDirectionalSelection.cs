/*
 * Lets a control name its neighbour for each direction. DirectionalFrontendControl.Go calls
 * ChooseSelection before its own geometric search and stops when it returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverrideAdjacentDirectionalSelection : MonoBehaviour
{
    public GameObject m_left;
    public GameObject m_right;
    public GameObject m_up;
    public GameObject m_down;

    public void Clear()
    {
        m_left = null;
        m_right = null;
        m_up = null;
        m_down = null;
    }

    /// <summary>
    /// Only the exact unit vectors match; any other direction returns false.
    /// </summary>
    public bool ChooseSelection(Vector3 direction)
    {
        if (direction == Vector3.left)
        {
            return ChooseSelection(m_left);
        }
        else if (direction == Vector3.right)
        {
            return ChooseSelection(m_right);
        }
        else if (direction == Vector3.up)
        {
            return ChooseSelection(m_up);
        }
        else if (direction == Vector3.down)
        {
            return ChooseSelection(m_down);
        }
        return false;
    }

    /// <summary>
    /// Selects the first collider on go or its children that lacks IgnoreDirectionalSelection and
    /// passes CanBeSelection. It returns false when go is null or no collider qualifies, so Go
    /// falls back to its own search.
    /// </summary>
    bool ChooseSelection(GameObject go)
    {
        DirectionalFrontendControl instance = DirectionalFrontendControl.Instance();
        if (go == null) return false;
        List<Collider> colliders = new List<Collider>(go.GetComponentsInChildren<Collider>());
        colliders.RemoveAll(a => a.GetComponent<IgnoreDirectionalSelection>() != null);
        foreach (Collider c in colliders)
        {
            if (DirectionalFrontendControl.CanBeSelection(c))
            {
                instance.SetSelection(c);
                return true;
            }
        }
        return false;
    }
}
