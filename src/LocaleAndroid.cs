using UnityEngine;

/// <summary>
/// The device's locale. The language is the engine's system language by name ("English"), the
/// name that TitleLogo loads its logo under. No reverse geocoder is rebuilt, so no locality is
/// found for a position.
/// </summary>
public static class LocaleAndroid
{
	public static string GetLanguageName()
	{
		return Application.systemLanguage.ToString();
	}

	public static string GetLocality(float latitude, float longitude)
	{
		return string.Empty;
	}
}
