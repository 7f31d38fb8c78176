/*
 * One widget shows one gun slot, chosen by m_gunIndex. Awake finds three child button objects and
 * two labels, and shows the not-selected button. Each Update follows the current LocalPlayer, then
 * picks the selected, not-selected or out-of-ammo view from whether the gun is armed and its total
 * ammo. A view's buttons are switched only when the state changes. The two click handlers arm this
 * gun or reload the local soldier.
 */
using UnityEngine;

/// <summary>
/// This class controls the gun widget on the back of the compound control scheme
/// </summary>
class WeaponWidget : MonoBehaviour {
    public int m_gunIndex;
    GameObject m_notSelectedButton;
    GameObject m_outOfAmmoButton;
    GameObject m_selectedButton;
    UILabel m_ammoLabel;
    UILabel m_nameLabel;
    enum eState {
        INITIALISE,
        NOT_SELECTED,
        OUT_OF_AMMO,
        SELECTED
    };
    LocalPlayer m_currentPlayer;

    PlayerGunManager m_gunManager;
    eState m_state;
    void Awake() {
        //We have the different sprites for the different widget states / gun
        m_notSelectedButton = transform.FindChild("NotSelectedButton").gameObject;
        m_outOfAmmoButton = transform.FindChild("OutOfAmmoButton").gameObject;
        m_selectedButton = transform.FindChild("SelectedButton").gameObject;
        m_ammoLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "AmmoLabel", true );
        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "NameLabel", true );
        UILabel goldButtonLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "GoldButton", true );
        // Shows the gold cost of an ammo refill from ZomberryParams.
        goldButtonLabel.text = "" + ZomberryParams.Instance().m_goldForAmmoRefill;

        GameObjectUtils.SetActiveRecursively( m_notSelectedButton, true );
        GameObjectUtils.SetActiveRecursively( m_outOfAmmoButton, false );
        GameObjectUtils.SetActiveRecursively( m_selectedButton, false );

        // INITIALISE matches none of the target states, so the first Update always applies a full
        // view switch.
        m_state = eState.INITIALISE;

        m_currentPlayer = LocalPlayer.Instance();
        // Takes the first PlayerGunManager among the player's children, including inactive ones.
        // Later player changes use GetGunManager instead.
        m_gunManager = m_currentPlayer.GetComponentsInChildren<PlayerGunManager>( true )[ 0 ];
        m_nameLabel.text = m_gunManager.GetGunName( m_gunIndex );
        
    }

    void Update() {
        // A reference comparison: when a different LocalPlayer appears, the gun manager and name
        // label are taken from it again.
        if ( m_currentPlayer != LocalPlayer.Instance() ) {
            m_currentPlayer = LocalPlayer.Instance();
            m_gunManager = m_currentPlayer.GetGunManager();
            m_nameLabel.text = m_gunManager.GetGunName( m_gunIndex );
        }
        if ( m_gunManager == null ) {
            return;
        }

        //if armed and ammo and mag= 0 then eState.OUT_OF_AMMO is the state.
        int ammo = m_gunManager.GetAmmo( m_gunIndex );
        int clipsize = m_gunManager.GetClipSize( m_gunIndex );
        int spareAmmo = m_gunManager.GetSpareAmmo( m_gunIndex );
        bool armed = m_gunManager.IsArmed( m_gunIndex );
        bool reloading = m_gunManager.IsReloading( m_gunIndex );

        if ( armed ) {
            // Total ammo is magazine plus spare, so an armed gun with 0 in the magazine but spare
            // ammo still shows as selected.
            if ( spareAmmo + ammo > 0 ) {
                UpdateSelected( ammo, spareAmmo, reloading );
            } else {
                UpdateOutOfAmmo();
            }
        } else {
            if ( spareAmmo + ammo > 0 ) {
                UpdateNotSelected( ammo, spareAmmo, reloading );
            } else {
                UpdateOutOfAmmo();
            }
        }

        // The label turns red when total ammo cannot fill one magazine: 3 loaded plus 5 spare
        // against a clip of 10 gives 8, which is red.
        if ( spareAmmo + ammo < clipsize ) {
            m_ammoLabel.color = Color.red;
        } else {
            m_ammoLabel.color = Color.white;
        }
    }

    void UpdateSelected( int ammo, int spareAmmo, bool reloading ) {
        if ( m_state != eState.SELECTED ) {
            m_state = eState.SELECTED;
            GameObjectUtils.SetActiveRecursively( m_notSelectedButton, false );
            GameObjectUtils.SetActiveRecursively( m_outOfAmmoButton, false );
            GameObjectUtils.SetActiveRecursively( m_selectedButton, true );
        }
        UpdateAmmoText( ammo, spareAmmo, reloading );
    }

    void UpdateNotSelected( int ammo, int spareAmmo, bool reloading ) {
        if ( m_state != eState.NOT_SELECTED ) {
            m_state = eState.NOT_SELECTED;
            GameObjectUtils.SetActiveRecursively( m_notSelectedButton, true );
            GameObjectUtils.SetActiveRecursively( m_outOfAmmoButton, false );
            GameObjectUtils.SetActiveRecursively( m_selectedButton, false );
            UpdateAmmoText( ammo, spareAmmo, reloading );
        }
    }

    void UpdateOutOfAmmo() {
        if ( m_state != eState.OUT_OF_AMMO ) {
            m_state = eState.OUT_OF_AMMO;
            GameObjectUtils.SetActiveRecursively( m_notSelectedButton, false );
            GameObjectUtils.SetActiveRecursively( m_outOfAmmoButton, true );
            GameObjectUtils.SetActiveRecursively( m_selectedButton, false );

            // Uses the localised text when BuildSettings enables it; otherwise it uses the fixed
            // English string.
            if ( BuildSettings.UseLocalisedStrings() ) {
                m_ammoLabel.text = Localization.Get("TEXT_No_Ammo");
            } else {
                m_ammoLabel.text = "NO AMMO";
            }
        }
    }

    //Gets called by button click.
    void OnNotSelectedClicked() {
        m_gunManager.ArmGun( m_gunIndex, true );
    }

    void UpdateAmmoText( int ammo, int spareAmmo, bool reloading ) {
        if ( reloading == false ) {
            // Shows loaded over spare, such as 12/48, or the word RELOAD while reloading.
            m_ammoLabel.text = ammo + "/" + spareAmmo;
        } else {
            m_ammoLabel.text = "RELOAD";
        }
    }

    //Gets called by button click
    void OnReloadClicked() {
        LocalSoldierController.Instance().Reload();  // set the local soldier to reload
    }
};
