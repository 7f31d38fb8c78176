/*
 * Empty marker component with no data or behaviour of its own.
 */
using UnityEngine;

class CanPeek : MonoBehaviour {
}
