using UnityEngine;

public class HelpPopup : MonoBehaviour
{
    public string m_helpText = string.Empty;
    /// <summary>
    /// Localised text is used only when the id is set and Localization is loaded. Otherwise the
    /// plain text is returned.
    /// </summary>
    public string m_localizeTextID = string.Empty;	// If set, will use the localised text at this ID in preference to the standard help text
    public string m_groupID = string.Empty;

    /// <summary>
    /// Popups enabled before HelpManager.Awake has run are not registered.
    /// </summary>
    void OnEnable()
    {
        if (HelpManager.Instance())
        {
            HelpManager.Instance().Register(this);
        }
    }

    void OnDisable()
    {
        if (HelpManager.Instance())
        {
            HelpManager.Instance().Unregister(this);
        }
    }

	public string GetText()
	{
		if (!string.IsNullOrEmpty(m_localizeTextID) && Localization.instance != null)
		{
			return Localization.Get(m_localizeTextID);
		}
		
		return m_helpText;
	}
}
