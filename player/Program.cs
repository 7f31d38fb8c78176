// The start: plays the Unity player's part. Creates the boot scene's object and runs frames,
// reading commands from standard input, one a line: wait N, click NAME, key KEYCODE, screen, quit.
using System;
using UnityEngine;

static class Program
{
	static int Main()
	{
		Application.LoadLevel("BootFrontEnd");
		Engine.Step();
		GameObject boot = new GameObject("BootFrontEnd");
		boot.SetActive(false);
		BootFrontend bootFrontend = boot.AddComponent<BootFrontend>();
		bootFrontend.m_prinetiaLogo = BootChild(boot, "Logo");
		bootFrontend.m_LoadingScreenLogo = BootChild(boot, "LoadingScreenLogo");
		bootFrontend.m_LoadingScreenSpinner = BootChild(boot, "LoadingScreenSpinner");
		bootFrontend.m_blackPanel = BootChild(boot, "BlackPanel");
		boot.SetActive(true);

		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string argument = (words.Length > 1) ? words[1].Trim() : "";
			switch ((words.Length > 0) ? words[0] : "")
			{
			case "":
				break;
			case "wait":
				int frames;
				Engine.Step(int.TryParse(argument, out frames) ? frames : 1);
				break;
			case "click":
				GameObject target = GameObject.Find(argument);
				if (target == null || !UICamera.HostClick(target))
				{
					Console.WriteLine("click: nothing to click named " + argument);
				}
				Engine.Step();
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(argument, true, out key))
				{
					Console.WriteLine("key: no key " + argument);
					break;
				}
				Engine.PressKey(key);
				UICamera.HostKey(key);
				Engine.Step();
				break;
			case "screen":
				PrintScreen();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
		}
		Engine.Quit();
		return 0;
	}

	/// <summary>
	/// One of the boot scene's logo and panel objects, under the boot object.
	/// </summary>
	static GameObject BootChild(GameObject boot, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = boot.transform;
		return child;
	}

	/// <summary>
	/// The stand-in renderer's whole output: the text of the visible labels and the names of the
	/// visible sprites.
	/// </summary>
	static void PrintScreen()
	{
		foreach (UIWidget widget in UnityEngine.Object.FindObjectsOfType<UIWidget>())
		{
			if (!widget.enabled || !widget.gameObject.activeInHierarchy || widget.alpha <= 0f)
			{
				continue;
			}
			UILabel label = widget as UILabel;
			UISprite sprite = widget as UISprite;
			if (label != null)
			{
				Console.WriteLine("label " + widget.name + ": " + label.text);
			}
			else if (sprite != null)
			{
				Console.WriteLine("sprite " + widget.name + ": " + sprite.spriteName);
			}
		}
	}
}
