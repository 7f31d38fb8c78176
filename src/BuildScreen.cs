/*
 * Handles taps on globe nodes while the build screen is up. Empty nodes go to the buy flow, turret
 * nodes ask whether to destroy the turret, and outpost nodes ask whether to sell or destroy the
 * outpost together with any helicopter parked there. Each confirm dialog answers through a
 * callback, so the chosen location data and the sale price sit in fields between the node tap and
 * the yes/no answer. Transitions switch the globe's tower buy buttons on and off, and cancel, a
 * globe click or a confirmed sale send the ON_CANCEL flow event.
 */
using UnityEngine;

public class BuildScreen : MonoBehaviour
{
	/// <summary>
	/// Set on a turret tap and read by ConfimDestroyTurret once the user answers.
	/// </summary>
	private GlobeTowerLocationData m_turretData = null;
	/// <summary>
	/// Credits to award on a confirmed sale. It can be negative, in which case AwardCredits
	/// receives the negative amount and the dialog shows its absolute value.
	/// </summary>
	private int m_salePrice = 0;
	/// <summary>
	/// Outpost awaiting confirmation; OnConfirmSellOutpost sets it back to null whatever the
	/// answer.
	/// </summary>
	private GlobeOutPostTowerData m_outpostData = null;

	public void OnCancel()
	{
		FEFlowController.Instance().SendFlowEvent("ON_CANCEL");
	}

	private void OnTransitionInStarted()
	{
		GlobeTowerRenderer.Instance().TurnOnTowerBuyButtons();
	}

	private void OnTransitionOutStarted()
	{
		GlobeTowerRenderer.Instance().TurnOffTowerBuyButtons();
	}

	private void OnBuyTowerNodeSelected(GlobeLocationData locationData)
	{
		FEFlowController.Instance().SendFlowEvent("ON_BUY");
	}

	private void OnTurretNodeSelected(GlobeLocationData locationData)
	{
		m_turretData = locationData.GetComponent<GlobeTowerLocationData>();
		// Both branches show a yes/no dialog with ConfimDestroyTurret as the callback; only the
		// source of the text differs.
		if (BuildSettings.UseLocalisedStrings())
		{

			DialogManager.Instance().ShowYesNo(Localization.Get("TEXT_Destroy_Turret"),
				Localization.Get("TEXT_Confirm_Yes"),
				Localization.Get("TEXT_Confirm_No"),
				ConfimDestroyTurret);
		}
		else
		{
			DialogManager.Instance().ShowYesNo("Destroy this turret?", "YES", "NO",ConfimDestroyTurret);
		}
	}

	private void ConfimDestroyTurret(bool confirm)
	{
		if (confirm)
		{
			TowerLocationDataController.Instance().RemoveTower(m_turretData.GetLocationID());
		}
	}

	private void OnOutpostNodeSelected(GlobeLocationData locationData)
	{
		TrySellOutpost(locationData);
	}

	private void TrySellOutpost(GlobeLocationData locationData)
	{
		GlobeTowerLocationData towerLocationData = locationData.GetComponent<GlobeTowerLocationData>();
		GlobeOutPostTowerData outpostData = towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();

		// A helicopter on the outpost is sold with it, but only while it is at base. Otherwise a
		// continue dialog explains this and no sale state is stored.
		if (outpostData.GetHelicopter() != null)
		{
			HelicopterData heli = outpostData.GetHelicopter();
			if (heli.IsAtBase())
			{
				Equipment equipment = EquipmentDatabase.Instance().FindEquipment(heli.GetEquipmentID());

				// The price is the helicopter equipment's price plus the outpost's. For example,
				// 300 + (-500) = -200 picks the destroy dialog showing 200.
				m_salePrice = equipment.GetSellingPrice();
				m_salePrice += outpostData.GetSellingPrice();

				m_outpostData = outpostData;
				// The sign chooses the text: positive sells for the amount, negative costs the
				// amount shown as positive, and zero is free.
				if (m_salePrice > 0)
				{
					DialogManager.Instance().ShowYesNo(string.Format(Localization.Get("TEXT_Sell_Heli_Tower"), NGUIUtils.GetNiceCredits(m_salePrice)),
						Localization.Get("TEXT_Confirm_Yes"),
						Localization.Get("TEXT_Confirm_No"),
						OnConfirmSellOutpost);
				}
				else if (m_salePrice < 0)
				{
					DialogManager.Instance().ShowYesNo(string.Format(Localization.Get("TEXT_Destroy_Heli_Tower"), NGUIUtils.GetNiceCredits(-m_salePrice)),
						Localization.Get("TEXT_Confirm_Yes"),
						Localization.Get("TEXT_Confirm_No"),
						OnConfirmSellOutpost);
				}
				else
				{
					DialogManager.Instance().ShowYesNo(string.Format(Localization.Get("TEXT_Destroy_Heli_Tower_Free"), NGUIUtils.GetNiceCredits(m_salePrice)),
						Localization.Get("TEXT_Confirm_Yes"),
						Localization.Get("TEXT_Confirm_No"),
						OnConfirmSellOutpost);
				}
			}
			else
			{
				ContinueDialog.InitScreen(Localization.Get("TEXT_Heli_Cant_Sell"), null);
				FEScreenManager.Instance().PushScreen("ContinueDialog");
				return;
			}
		}
		else
		{
			m_salePrice = outpostData.GetSellingPrice();
			m_outpostData = outpostData;

			if (m_salePrice > 0)
			{
				DialogManager.Instance().ShowYesNo(string.Format(Localization.Get("TEXT_Sell_Outpost"), NGUIUtils.GetNiceCredits(m_salePrice)),
					Localization.Get("TEXT_Confirm_Yes"),
					Localization.Get("TEXT_Confirm_No"),
					OnConfirmSellOutpost);
			}
			else if (m_salePrice < 0)
			{
				DialogManager.Instance().ShowYesNo(string.Format(Localization.Get("TEXT_Destroy_Outpost"), NGUIUtils.GetNiceCredits(-m_salePrice)),
					Localization.Get("TEXT_Confirm_Yes"),
					Localization.Get("TEXT_Confirm_No"),
					OnConfirmSellOutpost);
			}
			else
			{
				DialogManager.Instance().ShowYesNo(Localization.Get("TEXT_Destroy_Outpost_Free"),
					Localization.Get("TEXT_Confirm_Yes"),
					Localization.Get("TEXT_Confirm_No"),
					OnConfirmSellOutpost);
			}
		}
	}

	private void OnConfirmSellOutpost(bool yes)
	{
		if (yes)
		{
			if (m_outpostData.GetHelicopter() != null)
			{
				// Clears the front end's selected helicopter if it is the one about to be removed.
				if (FrontEndStateController.Instance().GetSelectedHelicopter() == m_outpostData.GetHelicopter())
				{
					FrontEndStateController.Instance().SetSelectedHelicopter(null);
				}
				HelicopterDataController.Instance().RemoveHelicopter(m_outpostData.GetHelicopter());
			}

			// The tower is removed and the credits awarded only on yes; ON_CANCEL then leaves the
			// screen.
			TowerLocationDataController.Instance().RemoveTower(m_outpostData.GetLocationID());
			PlayerData15.Instance().AwardCredits(m_salePrice);
			FEFlowController.Instance().SendFlowEvent("ON_CANCEL");
		}
		m_outpostData = null;
	}

	private void OnGlobeClicked()
	{
		FEFlowController.Instance().SendFlowEvent("ON_CANCEL");
	}
}
