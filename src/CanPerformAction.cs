/*
 * Component holding one flag that other code reads each physics step.
 */
using UnityEngine;

class CanPerformAction : MonoBehaviour
{
    public bool m_wantingAction = false;
}
