/*
 * Fills a ticker label on the same object with an intro message each time the object is enabled,
 * using the player name and campaign location, or fixed default text when their singletons have no
 * instance.
 */
using UnityEngine;

public class MainStreetHordeText : MonoBehaviour
{
	private UILabelTicker m_text;
	
    private void OnEnable()
    {
		m_text = gameObject.GetComponent<UILabelTicker>();
		m_text.SetText(string.Empty);

		// These defaults are used when ProfileManager or PlayerLocationData has no instance,
		// avoiding a null dereference in the formatting below.
		string playerName = "PlayerName";
		if(ProfileManager.Instance() != null)
		{
			playerName = ProfileManager.Instance().GetPlayerName();
		}

		string cityName = "LocationName";
		if(PlayerLocationData.Instance() != null)
		{
			cityName = PlayerLocationData.Instance().GetCampaignLocationName();
		}

		// The first localised line is formatted with the player name.
		if(BuildSettings.UseLocalisedStrings() == true)
		{
			// SetText replaces the ticker content and each AddText appends one more line, so lines
			// appear in call order; the third line is formatted with the city name.
			m_text.SetText(string.Format(Localization.Get("TEXT_MainStreet_Intro_1"), playerName));
			m_text.AddText(Localization.Get("TEXT_MainStreet_Intro_2"));
			m_text.AddText(string.Format(Localization.Get("TEXT_MainStreet_Intro_3"), cityName));
			m_text.AddText(Localization.Get("TEXT_MainStreet_Intro_4"));
			m_text.AddText(Localization.Get("TEXT_MainStreet_Intro_5"));
		}
		else
		{
			m_text.SetText("Welcome General \"" + playerName + "\"");
			m_text.AddText("As head of Blackhorne Industries, the world's leading Military Contractor, there is a situation that requires your immediate attention.");
			m_text.AddText("At 0430 PST yesterday, there were reports of rioting on the streets of " + cityName + ".");
			m_text.AddText("Police responded, but they were soon overwhelmed.");
			m_text.AddText("The violence they faced was incomprehensible, it was like the gates of hell had opened.");
		}
    }
}
