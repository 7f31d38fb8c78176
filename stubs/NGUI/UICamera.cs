// Stand-in for the NGUI plug-in (UICamera): written from the project's callers.
using UnityEngine;

/// Delivers input to the UI objects as NGUI does, by SendMessage: OnHover(bool), OnPress(bool),
/// OnSelect(bool), OnClick, OnKey(KeyCode), OnInput(string). The host feeds it through
/// HostClick, HostKey, HostInput and selectedObject; nothing arrives while ignoreInput is set.
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	public static bool ignoreInput = false;
	public static GameObject hoveredObject;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	static GameObject g_selected;

	/// Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return g_selected; }
		set
		{
			if (g_selected == value)
			{
				return;
			}
			GameObject old = g_selected;
			g_selected = value;
			Notify(old, "OnSelect", false);
			if (g_selected == value)
			{
				Notify(value, "OnSelect", true);
			}
		}
	}

	/// Sends the message to an active object; no receiver is required.
	static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			if (obj == null)
			{
				go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// A click on go as a touch makes it: hover, press (which selects it), release, click.
	/// Returns false when input is ignored, or go is inactive or has only disabled colliders.
	public static bool HostClick(GameObject go)
	{
		if (ignoreInput || go == null || !go.activeInHierarchy || !Clickable(go))
		{
			return false;
		}
		Camera cam = FindCameraFor(go);
		currentTouch.pos = cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)Input.mousePosition;
		currentTouch.current = go;
		if (hoveredObject != go)
		{
			Notify(hoveredObject, "OnHover", false);
			hoveredObject = go;
			Notify(go, "OnHover", true);
		}
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		if (selectedObject != go)
		{
			selectedObject = go;
		}
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		currentTouch.pressed = null;
		return true;
	}

	/// A key press, sent to the selected object.
	public static bool HostKey(KeyCode key)
	{
		if (ignoreInput || selectedObject == null)
		{
			return false;
		}
		Notify(selectedObject, "OnKey", key);
		return true;
	}

	/// Typed text, sent to the selected object (a UIInput takes it).
	public static bool HostInput(string text)
	{
		if (ignoreInput || selectedObject == null || string.IsNullOrEmpty(text))
		{
			return false;
		}
		Notify(selectedObject, "OnInput", text);
		return true;
	}

	static bool Clickable(GameObject go)
	{
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length == 0)
		{
			return true;
		}
		foreach (Collider c in colliders)
		{
			if (c.enabled)
			{
				return true;
			}
		}
		return false;
	}

	/// The camera of the UICamera above go, if any.
	internal static Camera FindCameraFor(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UICamera ui = t.GetComponent<UICamera>();
			if (ui != null)
			{
				return ui.GetComponent<Camera>();
			}
		}
		return null;
	}
}
