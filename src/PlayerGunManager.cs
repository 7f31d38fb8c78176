using UnityEngine;

/// <summary>
/// Manages the gun(s) held by the player.
/// Responsible for holding a list.
/// </summary>

class PlayerGunManager : MonoBehaviour
{
	/// <summary>
	/// One slot per gun, pairing its state object with its ammo component and the display name and
	/// equipment ID taken from the owned gun.
	/// </summary>
	class Gun
	{
		//fields
		public SoldierGunState m_state;
		public GunAmmo m_ammo;
		public string m_name = string.Empty;
		public string m_equipmentID = string.Empty;

		//methods
		public void SetActive(bool toggle)
		{
		    m_state.gameObject.SetActive(toggle);
		}

		public bool HasAmmo()
		{
			// Counts as armed while either the clip or the spare pool has rounds, so an empty clip
			// with spares left still counts.
			return m_ammo.GetSpareAmmoRemaining() > 0 || m_ammo.GetAmmo() > 0;
		}
	}
	
	// fields
	private int m_activeGunIndex;
	private int m_chosenGunIndex;
	/// <summary>
	/// Three slots; Update treats index 2 as the melee fallback that gets refilled when every gun
	/// is empty.
	/// </summary>
	private Gun[] m_guns = new Gun[3];


    //methods
    private void OnEnable()
	{
		// Re-applies the active index on enable so only that gun's object is shown again.
		ArmGun(m_activeGunIndex);
	}
	
	public void SetGun(int index, GameObject gunGO, SoldierData.OwnedGun ownedGun)
	{
	    Gun gun = new Gun();
		gun.m_ammo = gunGO.GetComponent<GunAmmo>();
		gun.m_state = gunGO.GetComponent<SoldierGunState>();
		
		gun.m_name = ownedGun.GetEquipment().GetNiceName();
		gun.m_equipmentID = ownedGun.GetEquipmentID();
		
		// Replaces any gun already in the slot; index must be 0 to 2.
		m_guns[index] = gun;
	}
	
	public string GetGunName(int index)
	{
		return m_guns[index].m_name;
	}

	public string GetEquipmentID(int index)
	{
		return m_guns[index].m_equipmentID;
	}

	public void ArmGun(int index, bool useAsDefault = true)
	{
		//since we can play the changing guns sound with this same code when you pickup a new weapon we need to disable it there
		//now we are trying to use it for switching guns here
		if(index != m_activeGunIndex
           && (base.gameObject == LocalPlayer.Instance().gameObject)
           )
        {
                AudioManager.Instance().PlayChangeWeapon();
        }

		// The chosen index is what PickupAmmo returns to; automatic switches pass false so they
		// don't overwrite the player's choice.
		if (useAsDefault)
			m_chosenGunIndex = index;

		m_activeGunIndex = index;
		
		// Empty slots are skipped, so guns can be set one at a time before all three exist.
		for(int i = 0; i < m_guns.Length; ++i)
		{
			if (m_guns[i] != null)
			    m_guns[i].SetActive(i == m_activeGunIndex);
		}
	}
	
	//is the gun with specified index equipped
	public bool IsArmed(int index)
	{
		return m_activeGunIndex == index;
	}
	
	//return current armed gun
	public int GetArmedIndex()
	{
		return m_activeGunIndex;
	}

	public int GetAmmo(int index)
	{
		return m_guns[index].m_ammo.GetAmmo();
	}
	
	public int GetSpareAmmo(int index)
	{
		return m_guns[index].m_ammo.GetSpareAmmoRemaining();
	}

	/// <summary>
	/// Returns the spare ammo remaining, the same value as GetSpareAmmo.
	/// </summary>
	public int GeStartAmmo(int index)
	{
		return m_guns[index].m_ammo.GetSpareAmmoRemaining();
	}
	
	public int GetClipSize(int index)
	{
		return m_guns[index].m_ammo.m_clipSize;
	}

	// when out of ammo or clip size is less than needed, this is the manual reload replenish clips
	public void Reload()
	{
		Reload(m_activeGunIndex);
	}

	public void Reload(int index)
	{
		m_guns[index].m_ammo.ManualReload();
	}
	
	public bool IsReloading(int index)
	{
		return m_guns[index].m_ammo.IsReloading();
	}
	
	public bool IsAnyGunReloading()
	{
		// Unlike ArmGun, this and the loops below index every slot, so all three guns must be set
		// first.
		for(int i = 0; i < m_guns.Length; ++i)
		{
			if (IsReloading(i))
				return true;
		}
		return false;
	}
	
	public void RemoveAllAmmo()
	{
		for(int i = 0; i < m_guns.Length; ++i)
		{
			m_guns[i].m_ammo.RemoveAllAmmo();
		}
	}
	
	// one clip is chosen gun ammo size
	public void PickupAmmo(int clips)
	{
	    for(int i = 0; i < m_guns.Length; ++i)
	    {
	        // Only the active gun is flagged, which lets the ammo component treat it differently.
	        m_guns[i].m_ammo.OnPickupAmmo(clips, (i == m_activeGunIndex));
	    }

	    // After a pickup, return from the melee or auto-switched gun to the gun the player chose.
	    if (m_chosenGunIndex != m_activeGunIndex)
        {
	        ArmGun(m_chosenGunIndex);
	    }

    }

	// for getting ammo from chopper, sets ammo in current clip on all guns
	// for a specific gun use shared pool for gun
	public void AddAmmoIntoClip(int ammount)
	{
		for (int i = 0; i < m_guns.Length; ++i)
		{
			m_guns[i].m_ammo.AddAmmoIntoClip(ammount);
		}
	}

	// called from chopper heal
	public void RefillAmmo(int index)
	{
		m_guns[index].m_ammo.RefillAmmo();
	}

	public bool HasAmmo()
	{
		// Only slots 0 and 1 are checked; the melee slot 2 is left out.
		return m_guns[0].HasAmmo() || m_guns[1].HasAmmo();
	}

	void Update()
	{
		//if our current weapon is out of ammo switch to another
		if (m_guns[m_activeGunIndex].m_ammo.IsOutOfAmmo())
		{
			//look thru all the weapons
			for(int i = 0;i < m_guns.Length;i++)
			{
				//if this weapon isnt out of ammo, switch to it
				if(!m_guns[i].m_ammo.IsOutOfAmmo())
				{
					// Picks the first gun in slot order that still has ammo, without changing the
					// chosen gun.
					ArmGun(i,false);
					return;
				}
			}

			//all are out of ammo, add some to the melee weapon in last slot
			m_guns[2].m_ammo.AddAmmoIntoClip(1000000);
			// A very large clip keeps the melee slot from running out, so this branch isn't hit
			// again every frame.
			ArmGun(2,false);
		}
	}

	public SoldierGunState GetCurrentGunState()
	{
		return m_guns [m_activeGunIndex].m_state;
	}

	public bool IsHandGun()
	{
	    return m_guns[m_activeGunIndex].m_state.m_isHandGun;
	}
}
