/*
 * Chains grid items named by consecutive integers for directional navigation. On the OnInitItem
 * message, it parses this object's name and points the required override at the siblings numbered
 * one below and one above. For example, item 3 in a vertical list gets up set to sibling 2 and
 * down set to sibling 4; in a horizontal list, these become left and right instead.
 */
using UnityEngine;

[RequireComponent(typeof(OverrideAdjacentDirectionalSelection))]
public class LinkDirectionControlsOnGridPopulator : MonoBehaviour
{
    OverrideAdjacentDirectionalSelection m_override;
    public bool m_verticalList = true;

    // Use this for initialization
    void Awake()
    {
        m_override = GetComponent<OverrideAdjacentDirectionalSelection>();
    }

    void OnInitItem(object obj)
    {
        int number = 0;
        // A name that is not a number leaves the overrides untouched.
        if (!int.TryParse(name, out number))
        { return; }

        Transform previous = transform.parent.FindChild((number - 1).ToString());
        if (previous != null)
        {
            if (m_verticalList)
            {
                m_override.m_up = previous.gameObject;
            }
            else
            {
                m_override.m_left = previous.gameObject;
            }
        }

        Transform next = transform.parent.FindChild((number + 1).ToString());
        if (next != null)
        {
            if (m_verticalList)
            {
                m_override.m_down = next.gameObject;
            }
            else
            {
                m_override.m_right = next.gameObject;
            }
        }
    }
}
