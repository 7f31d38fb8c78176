/*
 * Tracks a gun's loaded clip and its spare ammo. FireShot spends rounds, and reloads run as timed
 * states that Update completes by moving spare rounds into the clip once the timer runs out. A
 * reload starts automatically when a shot empties the clip or when the component is enabled with
 * an empty clip, and on request through ManualReload. AddAmmoIntoClip ends a reload early.
 */
using UnityEngine;

public class GunAmmo : MonoBehaviour
{
    public int m_clipSize;
    public int m_startAmmo;
    public int m_ammoPickupValue;
    public int m_bulletsUsedPerFire;
    public float m_autoReloadTime = 1.0f;
    public float m_manualReloadTime = 1.0f;
    bool m_reloading;
    float m_reloadTime;
    SecureInt m_ammo = 0;
    SecureInt m_spareAmmoRemaining = 0;

	void OnEnable()
    {
        // A reload cut short by OnDisable is restarted here if the clip is still empty and spare
        // ammo remains.
        if (m_ammo == 0 && m_spareAmmoRemaining > 0)
        {
            AudioManager.Instance().PlayManualReload(m_manualReloadTime);
            Reload(m_manualReloadTime);
        }
	}

    void OnDisable()
    {
        m_reloading = false;
    }

    void OnApplySpec(GunStats.UpdateGunSpecData specData)
    {
        AutomaticGunSpec spec = specData.m_gunGO.GetComponent<AutomaticGunSpec>();
        
        m_autoReloadTime = spec.m_reloadTime * specData.m_reloadFactor;
        m_manualReloadTime = spec.m_manualReloadTime * specData.m_reloadFactor;
        m_clipSize = spec.m_clipSize;
        m_startAmmo = specData.m_ammo;
        m_ammoPickupValue = spec.m_ammoPickupValue;
        m_bulletsUsedPerFire = spec.m_bulletsUsedPerFire;
        m_ammo = m_clipSize;
        // Example: start ammo 90 with clip 30 gives 30 loaded and 60 spare.
        m_spareAmmoRemaining = m_startAmmo - m_clipSize;
    }
    
    public int GetAmmo()
    {
        return m_ammo;
    }

    public int GetSpareAmmoRemaining()
    {
        return m_spareAmmoRemaining;
    }

    public int GetStartAmmo()
    {
        return m_startAmmo;
    }

    public bool IsReloading()
    {
        return m_reloading;
    }

    public bool IsOutOfAmmo()
    {
        return m_ammo <= 0 && !(m_spareAmmoRemaining > 0);
    }

    public void RemoveAllAmmo()
    {
        m_spareAmmoRemaining = 0;
        m_ammo = 0;
    }

    public void ManualReload()
    {
        if (m_spareAmmoRemaining > 0 && m_ammo < m_clipSize)
        {
            AudioManager.Instance().PlayManualReload(m_manualReloadTime);
            Reload(m_manualReloadTime);
        }
    }

    void AutoReload()
    {
        AudioManager.Instance().PlayAutoReload(m_autoReloadTime);
        Reload(m_autoReloadTime);
    }

    void Reload(float time)
    {
        m_reloading = true;
        m_reloadTime = time;
    }

    public void OnPickupAmmo(int numPickedUp, bool isArmed)
    {
        // When the gun is fully empty and armed, the reload starts before the pickup is added; it
        // finishes later in Update, by which time the spare ammo includes this pickup.
        if (m_ammo == 0 && m_spareAmmoRemaining == 0)
        {
            if (isArmed)
            {
                AudioManager.Instance().PlayManualReload(m_manualReloadTime);
                Reload(m_manualReloadTime);
            }
        }

        m_spareAmmoRemaining += numPickedUp * m_ammoPickupValue;
    }

    public void AddAmmoIntoClip(int ammo)
    {
        m_ammo += ammo;
        m_reloading = false;
    }

    public void RefillAmmo()
    {
        m_ammo = m_clipSize;
        // The spare ammo is topped up to the starting level but never reduced.
        m_spareAmmoRemaining = Mathf.Max(m_spareAmmoRemaining, m_startAmmo - m_clipSize);
    }

    public void FireShot()
    {
        int ammoBeforeShot = m_ammo;
        // Each fire uses the full per-fire bullet count from the spec.
        m_ammo -= m_bulletsUsedPerFire;
        // Clamped at zero, so the stat reports the rounds actually removed: 2 loaded with 3 used
        // per fire reports 2.
        m_ammo = Mathf.Max(m_ammo, 0);
        if (m_ammo == 0 && m_spareAmmoRemaining > 0)
        {
            AutoReload();
        }

        StatsData.Instance().OnShotsFired(ammoBeforeShot - m_ammo);
    }

    void Update()
    {
        if (m_reloading)
        {
            m_reloadTime -= Time.deltaTime;
            if (m_reloadTime < 0.0f)
            {
                m_reloading = false;
                // Fills only the gap in the clip: clip 30 with 10 loaded and 12 spare adds 12,
                // leaving 22 loaded and none spare.
                int ammoToAdd = Mathf.Min(m_spareAmmoRemaining, m_clipSize - m_ammo);
                m_ammo += ammoToAdd;
                m_spareAmmoRemaining -= ammoToAdd;
            }
        }
    }
}
