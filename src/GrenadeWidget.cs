/*
 * Shows the grenade count and offers a gold refill button when it reaches zero; a press, drag and
 * release on the widget becomes an aimed grenade throw.
 */
using UnityEngine;

class GrenadeWidget : MonoBehaviour
{
	UILabel m_ammo;
	GameObject m_goldButton;

	LocalGrenadeLauncher m_launcher = null;
	/// <summary>
	/// Starts at -1 so the first Update always differs from the real count and refreshes both the
	/// label and the gold button.
	/// </summary>
	int m_numGrenades = -1;

	void Start()
	{
		m_ammo = GameObjectUtils.GetChildComponent<UILabel>(transform, "AmmoLabel", true);
		m_ammo.text = "" + LocalSoldierController.Instance().GetNumGrenades();

		m_goldButton = GameObjectUtils.FindChildGameObject(transform, "GoldButton");
		UILabel goldLabel = m_goldButton.GetComponentInChildren<UILabel>();
		goldLabel.text = "" + ZomberryParams.Instance().m_goldForGrenadesRefill;
		GameObjectUtils.SetActiveRecursively(m_goldButton, false);
	}

	void Update()
	{
		int numGrenades = LocalSoldierController.Instance().GetNumGrenades();

		if (m_numGrenades != numGrenades)
		{
			m_numGrenades = numGrenades;
			m_ammo.text = "" + m_numGrenades;

			bool goldActive = (m_numGrenades == 0);
			if (m_goldButton.activeInHierarchy != goldActive)
			{
				GameObjectUtils.SetActiveRecursively(m_goldButton, goldActive);
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (m_launcher != null)
		{
			// While the drag is off the button, the launcher previews a trajectory to the point
			// under the pointer on the ground plane at height zero; dragging back onto the button
			// hides it.
			if (UICamera.currentTouch.current != gameObject)
			{
				m_launcher.SetVisible(true);
				m_launcher.UpdateTrajectory(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition, 0.0f));
			}
			else
			{
				m_launcher.SetVisible(false);
			}
		}
	}

	void OnPress(bool down)
	{
		if (down)
		{
			m_launcher = LocalSoldierController.Instance().GetAvailableLauncher();
		}
		else if ((m_launcher != null) && (UICamera.currentTouch.current != gameObject))
		{
			// Only reached on release away from the widget, so releasing on the widget itself
			// throws nothing.
			m_launcher.ShootGrenade(InputUtils.GetScreenPositionOnXZPlane(Input.mousePosition, 0.0f));
			m_ammo.text = "" + LocalSoldierController.Instance().GetNumGrenades();
		}
	}

	// confirmation spend gold button has been clicked
	void OnGoldClicked()
	{
		HUDPanelController.Instance().SpendGold(OnGoldSpendConfirmed);
	}

	private void OnGoldSpendConfirmed(bool confirmed)
	{
		if (confirmed)
		{
			LocalSoldierController.Instance().RefillGrenades();
		}
	}
}
