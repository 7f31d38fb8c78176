using UnityEngine;


/// <summary>
/// One weapon slot: ammo count, ammo purchase and the way into weapon swapping.
/// </summary>
public class SoldierSelectedGunInfoWidget : MonoBehaviour
{
	/// <summary>
	/// A purchase buys at most this many clips, fewer when the gun is nearly full.
	/// </summary>
	private const int					CLIPS_PER_PURCHASE = 2;

	GameObject							m_buyButton;

	private SoldierData					m_soldier;
	private SoldierData.OwnedGun		m_gun;
	private int							m_maxAmmo;
	private int							m_clipSize;
	private int							m_ammoCost;
	private int							m_clipsToBuy;

	public void		Init(SoldierData soldier, SoldierData.OwnedGun gun)
	{
		m_soldier		= soldier;
		m_gun			= gun;

		// Runs before the ammo figures are read, so the label and purchase size use the corrected
		// ammo count.
		m_gun.CheckMinimumAmmo();

		Equipment		equipment	= m_gun.GetEquipment();
		GunStats		gunStats	= equipment.GetComponent<GunStats>();
		m_maxAmmo		= gunStats.GetMaxAmmo();
		m_clipSize		= gunStats.GetClipSize();
		m_ammoCost		= gunStats.m_clipCost;

		UpdateAmmo();
		NGUIUtils.SetChildLabel(transform, "CODE_WeaponName", equipment.GetNiceName());

		EquipmentIconWidget	iconWidget	= gameObject.GetComponentInChildren<EquipmentIconWidget>();
		iconWidget.OnSetEquipment(equipment);

		// Looked up after UpdateAmmo but before CheckMaximumAmmo, which is the first use of it.
		m_buyButton		= GameObjectUtils.FindChildGameObject(transform, "BuyAmmoButton");

		CheckMaximumAmmo();
	}

	// Make sure user cannot buy ammo if full.
	private void	CheckMaximumAmmo()
	{
		m_buyButton.SetActive(m_gun.GetAmmo() < m_maxAmmo);
	}

	// Update the buy ammo button (labels and price).
	private void	UpdateAmmo()
	{
		UIDataDictionary dictionary = gameObject.GetComponent<UIDataDictionary>();
		dictionary.SetVariable("AmmoAmount_Label", m_gun.GetAmmo() + "/" + m_maxAmmo);
		// LOW shows at half capacity or below; with max 60, ammo 30 is LOW and 31 is OK.
		dictionary.SetVariable("Ammo_State", m_gun.GetAmmo() > m_maxAmmo * 0.5f ? "OK" : "LOW");
		dictionary.UpdateVariables();

		// Integer division drops part clips; max 60, ammo 45, clip 10 gives 1 clip, so the offer
		// is +10. Below one clip of room this is 0 and the offer shows +0 at no cost.
		int		clipsUntilFull = (m_maxAmmo - m_gun.GetAmmo()) / m_clipSize;
		m_clipsToBuy = Mathf.Min(CLIPS_PER_PURCHASE, clipsUntilFull);

		NGUIUtils.SetChildLabel(transform, "CODE_AmmoPurchase", "+" + m_clipSize * m_clipsToBuy);
		NGUIUtils.SetChildLabel(transform, "CODE_AmmoCost", NGUIUtils.GetNiceCredits(m_ammoCost * m_clipsToBuy));
	}

	// Purchase ammo, deduct the cash, and reset the font end.
	// If up we don't have enough cash, this button should be disabled anyway.
	public void		BuyAmmo()
	{
		// Cost and amount come from m_clipsToBuy as set by the last UpdateAmmo, so UpdateAmmo must
		// run after every ammo change.
		int		cost	= m_ammoCost * m_clipsToBuy;
		if (PlayerData15.Instance().GetNumCredits() >= cost)
		{
			PlayerData15.Instance().SpendCredits(cost, "ammo");
			m_gun.AddAmmo(m_clipSize * m_clipsToBuy);
			CheckMaximumAmmo();		// make sure you cant buy more until we buy more.
			UpdateAmmo();
		}
	}

	/// <summary>
	/// Take us to the inventory purchase screen to select a new weapon for this slot.
	/// </summary>
	public void		ChangeWeapon()
	{
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().SetSelectedEquipment(m_gun.GetEquipment());

		FEFlowController.Instance().SendFlowEvent("ON_SELECT_WEAPON");
	}
}
