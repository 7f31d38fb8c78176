/*
 * Swaps the glyphs of NGUI reference fonts to match the current language by loading per-language
 * font prefabs from Resources. The language is applied once FlowController exists and again
 * whenever localisation notifies a change. It is reset to English when this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FontSwitcher : MonoBehaviour 
{
	public UIFont m_frontendFont = null;
	public UIFont m_heroFont = null;
	public UIFont m_feHeroFont = null;
	public UIFont m_inAppHeroFont = null;

	static FontSwitcher g_instance = null;

	IEnumerator Start()
	{
		g_instance = this;

		// Start waits frame by frame for FlowController before applying the language.
		while (FlowController.Instance() == null)
		{
			yield return 0;
		}

		SetLanguage(Localization.language);
	}

    void OnDestroy()
    {
		SetLanguage("English");
        g_instance = null;
    }

	void OnLocalize(Localization loc)
	{
		SetLanguage(Localization.language);
	}

	/// <summary>
	/// Loads Resources/Fonts/&lt;language&gt;/FE_Font and HeroFont. For example, "French" loads
	/// Fonts/French/HeroFont. If a prefab is missing, the current replacements are left as they
	/// are. The single HeroFont is shared by all three hero font references.
	/// </summary>
	void SetLanguage(string language)
	{
		if(m_frontendFont != null)
		{
			GameObject o = Resources.Load("Fonts/"+language+"/FE_Font", typeof( GameObject )) as GameObject;
			if(o)m_frontendFont.replacement = o.GetComponent<UIFont>();
		}

		GameObject x = Resources.Load("Fonts/"+language+"/HeroFont", typeof( GameObject )) as GameObject;
		if(x)
		{
			if(m_heroFont) m_heroFont.replacement = x.GetComponent<UIFont>();
			if(m_feHeroFont) m_feHeroFont.replacement = x.GetComponent<UIFont>();
			if(m_inAppHeroFont) m_inAppHeroFont.replacement = x.GetComponent<UIFont>();
		}
	}

	public static FontSwitcher Instance()
	{
	    return g_instance;
	}
}
