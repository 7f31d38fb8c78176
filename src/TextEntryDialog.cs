/*
 * A text prompt screen set up through statics by InitScreen. The prompt, default text, result
 * callback and optional UIInput validator are applied to the child labels and input at
 * transition-in. When text is entered, the screen is removed and the callback receives the input's
 * current value. The back button removes the screen without calling back.
 */
using UnityEngine;

delegate void TextEntryCallback(string enteredString);

internal class TextEntryDialog : MonoBehaviour
{
	static string g_prompt = string.Empty;
	static string g_defaultEntry = string.Empty;
    static TextEntryCallback g_callback = null;
    static UIInput.OnValidate g_validation = null;

    public static void InitScreen(string prompt, string defaultEntry, TextEntryCallback callback, UIInput.OnValidate validation = null)
	{
		g_prompt = prompt;
		g_defaultEntry = defaultEntry;
        g_callback = callback;
        g_validation = validation;
	}

	public void OnTransitionInStarted()
	{
		NGUIUtils.SetChildLabel(transform, "Title", g_prompt);
		NGUIUtils.SetChildLabel(transform, "EntryLabel", g_defaultEntry);
		UIInput input = GameObjectUtils.GetComponentInChildrenInactive<UIInput>(transform);
		input.onValidate = g_validation;
	}

    public void OnTextEntered()
    {
        FEScreenManager.Instance().RemoveScreen(name);
        g_callback(UIInput.current.value);
    }

	private void OnBackButton()
	{
		FEScreenManager.Instance().RemoveScreen(name);
	}
}
