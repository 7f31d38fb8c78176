/*
 * Shows the HUD node matching the soldier's active weapon slot and hides the rest, once
 * SetSoldierData supplies the gun manager and player state.
 */
using UnityEngine;

public class HudWidget_SoldierWeaponIndex : MonoBehaviour
{
	private PlayerGunManager		m_gunManager;
	private PlayerState				m_playerState;

	private GameObject[]				m_weaponsNodes = new GameObject[4];
	private int						m_lastIndex = -1;

	void Awake()
	{
		m_weaponsNodes[0] = GameObjectUtils.FindChildGameObject(transform, "0_PRIMARY");
		m_weaponsNodes[1] = GameObjectUtils.FindChildGameObject(transform, "1_SECONDARY");
		m_weaponsNodes[2] = GameObjectUtils.FindChildGameObject(transform, "2_FALLBACK");
		m_weaponsNodes[3] = GameObjectUtils.FindChildGameObject(transform, "3_GRENADE");

		// All found nodes start hidden; nodes that are not found stay null and are skipped
		// everywhere.
		foreach( GameObject obj in m_weaponsNodes )
		{
			if( obj != null )
			{
				obj.SetActive(false);
			}
		}
	}

	void SetSoldierData(LocalPlayer data)
	{
		m_gunManager = data.GetComponent<PlayerGunManager>();
		m_playerState = data.GetState();
	}

	void Update()
	{
		if( m_gunManager != null && m_playerState != null )
		{
			// A grenade launch overrides the gun index with slot 3; the nodes are re-toggled only
			// when the index differs from the last frame's.
			int armedIndex = m_playerState.IsLaunchingGrenade() ? 3 : m_gunManager.GetArmedIndex();

			if( armedIndex != m_lastIndex )
			{
				for( int i = 0; i < m_weaponsNodes.Length; ++i )
				{
					if( m_weaponsNodes[i] != null )
					{
						m_weaponsNodes[i].SetActive(i == armedIndex );
					}
				}

				m_lastIndex = armedIndex;
			}
		}
	}
}
