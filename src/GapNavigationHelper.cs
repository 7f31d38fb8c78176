/*
 * Empty component that other code can test for on a game object.
 */
using UnityEngine;

class GapNavigationHelper : MonoBehaviour
{
}
