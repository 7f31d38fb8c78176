using System.Globalization;
using UnityEngine;

/// <summary>
/// Label and slider setters for named children, and the number and time formats shown in the UI.
/// </summary>
public static class NGUIUtils
{
	public static void SetChildLabel(Transform parent, string childName, string text, bool includeInactive = false)
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(parent, childName, includeInactive);
		if (label != null)
		{
			label.text = text;
		}
	}

	public static void SetSliderValue(Transform parent, string childName, float value, bool includeInactive = false)
	{
		UISlider slider = GameObjectUtils.GetChildComponent<UISlider>(parent, childName, includeInactive);
		if (slider != null)
		{
			slider.value = value;
		}
	}

	/// <summary>
	/// Thousands separated, e.g. 12345 gives "12,345".
	/// </summary>
	public static string GetNiceNumber(int num)
	{
		return num.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A credit amount, e.g. 1500 gives "$1,500" and -200 gives "-$200".
	/// </summary>
	public static string GetNiceCredits(int credits)
	{
		return (credits < 0 ? "-$" : "$") + GetNiceNumber(Mathf.Abs(credits));
	}

	/// <summary>
	/// "m:ss" under an hour, else "h:mm:ss"; zeroText when no time is left.
	/// </summary>
	public static string GetNiceTime(float seconds, string zeroText = "0:00")
	{
		if (seconds <= 0.0f)
		{
			return zeroText;
		}
		int total = Mathf.CeilToInt(seconds);
		int hours = total / 3600;
		int minutes = (total / 60) % 60;
		int secs = total % 60;
		if (hours > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
		}
		return string.Format("{0}:{1:00}", minutes, secs);
	}

	/// <summary>
	/// "hh:mm", hours not wrapped at a day; zeroText when no time is left.
	/// </summary>
	public static string GetNiceTimeHoursMinutes(float seconds, string zeroText = "00:00")
	{
		if (seconds <= 0.0f)
		{
			return zeroText;
		}
		int totalMinutes = Mathf.CeilToInt(seconds / 60.0f);
		return string.Format("{0:00}:{1:00}", totalMinutes / 60, totalMinutes % 60);
	}

	/// <summary>
	/// UIInput validator for save names: letters, digits, spaces, '-' and '_'; 0 rejects the
	/// character.
	/// </summary>
	public static char ValidateSaveGameName(string text, int charIndex, char addedChar)
	{
		if (char.IsLetterOrDigit(addedChar) || addedChar == '-' || addedChar == '_')
		{
			return addedChar;
		}
		if (addedChar == ' ' && charIndex > 0)
		{
			return addedChar;
		}
		return (char)0;
	}
}
