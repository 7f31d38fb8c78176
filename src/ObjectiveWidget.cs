/*
 * Displays the primary objective text and one game-mode icon, and exposes itself as a singleton so
 * other code can set both.
 */
using UnityEngine;

///\class ObjectiveWidget
///\brief Displays the current primary objective on the screen.
class ObjectiveWidget : MonoBehaviour
{
	UILabel m_primaryObjectiveLabel;

	/// <summary>Static singleton. For easier access.</summary>
	static ObjectiveWidget g_instance = null;

	/// <summary>Accessor for singleton.</summary>
	public static ObjectiveWidget Instance(){return g_instance;}

	eMode m_modeIcon;
	/// <summary>
	/// The icon at index (int)mode is the one shown, so this table's order must follow eMode's
	/// numeric values.
	/// </summary>
	GameObject[] m_modeIcons = new GameObject[6];

	void Awake()
	{
		g_instance = this;

		m_primaryObjectiveLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PrimaryLabel", true);
		m_primaryObjectiveLabel.text = string.Empty;

		m_modeIcons[0] = GameObjectUtils.FindChildGameObject( transform, "RescueIcon" );
		m_modeIcons[1] = GameObjectUtils.FindChildGameObject( transform, "EscortIcon" );
		m_modeIcons[2] = GameObjectUtils.FindChildGameObject( transform, "RepairIcon" );
		m_modeIcons[3] = GameObjectUtils.FindChildGameObject( transform, "ZomPodIcon" );
		m_modeIcons[4] = GameObjectUtils.FindChildGameObject( transform, "ReInforcementIcon" );
		m_modeIcons[5] = GameObjectUtils.FindChildGameObject( transform, "TutorialIcon" );
	}

	/// <summary>
	/// Reapplies the stored mode on enable; before any SetIcon call the field holds the enum's zero
	/// value, so the icon at index 0 is shown.
	/// </summary>
	void OnEnable()
	{
		SetIcon( m_modeIcon );
	}

	public void SetIcon( eMode mode )
	{
		m_modeIcon = mode;
		int iMode = (int)mode;

		// A mode outside 0 to 5 leaves every icon hidden.
		for( int i = 0; i < m_modeIcons.Length; ++ i )
		{
			GameObjectUtils.SetActiveRecursively( m_modeIcons[i], ( i == iMode ) );
		}
	}

	public void SetPrimaryText( string text )
	{
		m_primaryObjectiveLabel.text = text;
	}
}
