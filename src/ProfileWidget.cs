/*
 * The row widget for one profile slot. It shows the slot's player name and shows the delete button
 * only when a profile exists in that slot. Deleting clears the slot through ProfileManager,
 * relabels the row as empty and hides the button.
 */
using UnityEngine;

class ProfileWidget : MonoBehaviour 
{
	public int m_slot				= 0;

	private UILabel m_nameLabel		= null;
	private GameObject m_deleteButton	= null;

	//---------------------------------------------------------------------------------
	private void Awake()
	{
		m_nameLabel					= GameObjectUtils.GetChildComponent<UILabel>(transform, "LoadButton", true );
		// The transform lookup is used directly, so the object must have a child named
		// DeleteButton.
		m_deleteButton				= GameObjectUtils.FindChildTransform(transform, "DeleteButton").gameObject;
	}

	//---------------------------------------------------------------------------------
	private void Start()
	{
		if ( ProfileManager.Instance() != null)
		{
			m_nameLabel.text		= ProfileManager.Instance().GetPlayerName( m_slot );
			// The delete button is shown only for a slot that holds a profile, since an empty slot
			// has nothing to remove.
			GameObjectUtils.SetActiveRecursively( m_deleteButton, ProfileManager.Instance().ProfileExists( m_slot ) );
		}
	}

	//---------------------------------------------------------------------------------
	public void SetName( string text )
	{
		m_nameLabel.text			= text;
	}

	//---------------------------------------------------------------------------------
	private void OnDeleteClicked()
	{
		ProfileManager.Instance().Delete( m_slot );
		// Uses a fixed English label when localised strings are turned off in the build.
		if ( BuildSettings.UseLocalisedStrings() )
		{
			m_nameLabel.text		= Localization.Get( "TEXT_Profile_Empty" );
		}
		else
		{
			m_nameLabel.text		= "Empty";
		}

		GameObjectUtils.SetActiveRecursively( m_deleteButton, false );
	}
}
