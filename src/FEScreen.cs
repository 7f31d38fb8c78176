using UnityEngine;

/// <summary>
/// Marks a screen's root object; FEScreenManager finds screens by their GameObject name.
/// </summary>
public class FEScreen : MonoBehaviour
{
}
