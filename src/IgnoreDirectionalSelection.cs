/*
 * Marker component: colliders that carry it are left out of directional selection searches.
 */
using UnityEngine;

public class IgnoreDirectionalSelection : MonoBehaviour
{
}
