/*
 * Button component whose click handler has an empty body, so a click does nothing.
 */
using UnityEngine;

class IAPButton : MonoBehaviour
{
    void OnClick()
    {
    }
}
