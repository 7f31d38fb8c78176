/*
 * Modal yes/no prompt for spending gold: Init shows the dialog and pauses time, either button
 * hides it and reports the choice through the stored callback, and OnDisable lifts the pause.
 */
using UnityEngine;

public class ConfirmSpendGoldDialog : MonoBehaviour
{
	private ConfirmSpendGoldDialog.SpendGoldCallback m_callback;

	public delegate void SpendGoldCallback(bool confirmed);

	public void Init(ConfirmSpendGoldDialog.SpendGoldCallback callback)
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, true);
		this.m_callback = callback;
		// The pause request is keyed by this GameObject, and OnDisable passes the same object back
		// to release it.
		TimeScaleController.Instance().AddPauseRequest(base.gameObject, 0f);
	}

	private void OnDisable()
	{
		TimeScaleController.Instance().RemovePauseRequest(base.gameObject);
	}

	private void OnYesClicked()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		if (this.m_callback != null)
		{
			this.m_callback(true);
		}
	}

	private void OnNoClicked()
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		if (this.m_callback != null)
		{
			this.m_callback(false);
		}
	}
}
