/*
 * On click, removes the stored soldier from its helicopter and notifies active screens with
 * "OnSoldierUnassigned".
 */
using UnityEngine;

public class SoldierUnassignButton : MonoBehaviour
{
	SoldierData	m_soldier;
	
	public void		Init(SoldierData soldier)
	{
		m_soldier = soldier;
	}

	private void	OnClick()
	{
		m_soldier.RemoveFromHelicopter();

		FEScreenManager.Instance().SendMessageToActiveScreensAndLayers("OnSoldierUnassigned", m_soldier);
	}
}
