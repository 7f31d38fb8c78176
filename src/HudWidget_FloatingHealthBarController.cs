/*
 * Holds the parent for floating health bars as a static instance, which bars attach to and their
 * owners wait for.
 */
using UnityEngine;

public class HudWidget_FloatingHealthBarController : MonoBehaviour
{
	private static HudWidget_FloatingHealthBarController g_instance = null;
	public static HudWidget_FloatingHealthBarController Instance() { return g_instance; }
	
	private void Awake()
	{
		// The last Awake wins; Instance() stays null until some Awake has run.
		g_instance = this;
	}
	
	private void Update()
	{
	}
}
