/*
 * Empty component type with no members of its own.
 */
using UnityEngine;


class DroidBase : MonoBehaviour
{
	
}
