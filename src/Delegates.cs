/// <summary>
/// Draws immediate-mode GUI; registered with GUIManager.
/// </summary>
public delegate void OnGUIRenderCallback();
