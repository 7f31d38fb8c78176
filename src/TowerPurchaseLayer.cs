using UnityEngine;

/// <summary>
/// Simple wrapper class to hook up cancel button.
/// </summary>
public class TowerPurchaseLayer : MonoBehaviour
{
	/// <summary>
	/// Sends ON_CANCEL to the front-end flow; this does nothing else.
	/// </summary>
	public void			OnCancel()
	{
		FEFlowController.Instance().SendFlowEvent("ON_CANCEL");
	}
}
