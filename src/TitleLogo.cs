/*
 * Shows a language-specific title logo by loading the Resources prefab TitleLogo_ plus the
 * language name and parenting an instance under this object. Awake picks the language from the
 * build settings, profile slot 0 or the device locale, and Refresh can pick it again later. A
 * missing prefab falls back to English. The logo is rebuilt only when the language changes or no
 * logo exists.
 */
using UnityEngine;

class TitleLogo : MonoBehaviour
{
	private GameObject m_logo			= null;
	/// <summary>
	/// Empty until the first SetLanguage call; compared with each requested language to skip
	/// needless rebuilds.
	/// </summary>
	private string m_language			= string.Empty;

	//---------------------------------------------------------------------------------
	static private TitleLogo g_instance = null;

	//---------------------------------------------------------------------------------
	private void Awake()
	{
		// The most recent Awake wins, so Instance returns the last logo created.
		g_instance		= this;

		SetLanguage( GetStartupLanguage() );
	}

	//---------------------------------------------------------------------------------
	private void OnDestroy()
	{
		// Cleared on destroy so Instance returns null instead of a destroyed object.
		g_instance		= null;
	}

	//---------------------------------------------------------------------------------
	public void Refresh()
	{
		if ( BuildSettings.UseLocalisedStrings() )
		{
			if ( ProfileManager.Instance() != null )
			{
				// Refresh changes nothing when localised strings are off, so the logo stays as
				// Awake chose it.
				SetLanguage( ProfileManager.Instance().GetLanguage() );
			}
			else
			{
				SetLanguage( LocaleAndroid.GetLanguageName() );
			}
		}
	}

	//---------------------------------------------------------------------------------
	private void SetLanguage( string language )
	{
		// Reloads when the language differs or when no logo exists, which also covers a previous
		// load that found no prefab.
		if ( m_language != language || m_logo == null )
		{
			m_language			= language;

			if ( m_logo != null )
			{
				// Unity's Destroy takes effect at the end of the frame, so the old and new logo
				// briefly coexist under this transform.
				Destroy( m_logo );
			}

			GameObject temp			= Resources.Load( "Logo/TitleLogo_" + language, typeof( GameObject ) ) as GameObject;
			if ( temp != null )
			{
				m_logo				= Instantiate( temp ) as GameObject;
				m_logo.transform.parent	= transform;
				// Resetting the local transform places the logo at this object's origin, unrotated
				// and at unit scale.
				m_logo.transform.localPosition	= Vector3.zero;
				m_logo.transform.localRotation	= Quaternion.identity;
				m_logo.transform.localScale		= Vector3.one;
			}
			else
			{
				// Used when no prefab exists for the requested language; m_language then becomes
				// English.
				SetLanguage( "English" );
			}
		}
	}

	//---------------------------------------------------------------------------------
	private string GetStartupLanguage()
	{
		if( ! BuildSettings.UseLocalisedStrings() )
		{
			return "English";
		}

		// Without a profile in slot 0, the device language is used instead of a saved choice.
		if( ProfileManager.Instance() == null || ! ProfileManager.Instance().ProfileExists( 0 ) )
		{
			return LocaleAndroid.GetLanguageName();
		}

		return ProfileManager.Instance().GetLanguage();
	}

	//---------------------------------------------------------------------------------
	static public TitleLogo Instance()
	{
		return g_instance;
	}
}
