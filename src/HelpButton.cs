/*
 * Singleton help icon that starts hidden on Awake and is shown or hidden through SetIconEnabled.
 */
using UnityEngine;

public class HelpButton : MonoBehaviour
{
	private static HelpButton g_instance;

	public static HelpButton Instance()
	{
		return HelpButton.g_instance;
	}

	private void Awake()
	{
		HelpButton.g_instance = this;
		this.SetIconEnabled(false);
	}

	public void SetIconEnabled(bool state)
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, state);
	}
}
