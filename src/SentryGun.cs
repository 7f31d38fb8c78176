using UnityEngine;

/// <summary>
/// The gun of a repairable sentry: RepairableSentryGun keeps it disabled until the repair is done.
/// </summary>
public class SentryGun : MonoBehaviour
{
}
