/*
 * Keeps one MissionSpec per mission mode in a six-slot array indexed by the mode's integer value.
 * The array is filled from MissionSpec components on this object and its children, both at Start
 * and at Reset. OverrideSpecs replaces slots, and a later spec for the same mode overwrites an
 * earlier one.
 */
using System.Xml.Serialization;
using UnityEngine;

public class MissionSpecController : MonoBehaviour
{
    private MissionSpec[] m_specs = new MissionSpec[6];
    private static MissionSpecController g_instance;

    private void Awake()
    {
        g_instance = this;
    }

    public static MissionSpecController Instance()
    {
        return g_instance;
    }

    public void OverrideSpecs(MissionSpec[] specs)
    {
        foreach (MissionSpec spec in specs)
        {
            int index = (int) spec.m_mode;
            // Specs whose mode value is 6 or more are dropped silently.
            if (index < 6)
            {
                m_specs[index] = spec;
            }
        }
    }

    public void Reset()
    {
        MissionSpec[] specs = base.gameObject.GetComponentsInChildren<MissionSpec>();
        OverrideSpecs(specs);
    }

    private void Start()
    {
        MissionSpec[] specs = base.gameObject.GetComponentsInChildren<MissionSpec>();
        OverrideSpecs(specs);
    }

    public MissionSpec GetSpecForMode(eMode mode)
    {
        // This returns null for a mode that has no spec, and a mode value of 6 or more throws
        // IndexOutOfRangeException.
        return m_specs[(int) mode];
    }
}
