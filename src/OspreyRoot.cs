/*
 * Empty marker that OspreyDropOff finds in its parents and deactivates.
 */
using UnityEngine;

class OspreyRoot : MonoBehaviour
{
}
