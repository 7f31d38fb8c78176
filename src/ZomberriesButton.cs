/*
 * A purchase button that shows a zomberry price in its green label; clicking plays the Purchase
 * clip and sends m_functionName to m_target. Awake hides any red price label and removes any
 * UIButtonAudioClip, then shows the starting price.
 */
using UnityEngine;

class ZomberriesButton : MonoBehaviour
{
	const string GOLD_AUDIO_ID = "Purchase";

	public GameObject m_target;
	public string m_functionName = "OnZomberriesSpent";
	public int m_requiredZomberries = 123456789;
	public string m_itemDescription = string.Empty;

	private UILabel m_numZomberriesGreenLabel;
	
	void Awake() {
		m_numZomberriesGreenLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "GreenZomberriesLabel", true);
		
		UILabel redLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RedZomberriesLabel", true);
		if (redLabel != null) {
			Debug.LogWarning("REMOVE RED LABEL", this);
			GameObjectUtils.SetActiveRecursively(redLabel.gameObject, false);
		}
		
		UIButtonAudioClip audioClip = gameObject.GetComponent<UIButtonAudioClip>();
		if (audioClip != null) {
			Debug.LogWarning("REMOVE AUDIO CLIP", this);
			Destroy(audioClip);
		}
		
		SetNumZomberriesNeeded(m_requiredZomberries, m_itemDescription);		
	}
	
	void OnEnable(){
		m_numZomberriesGreenLabel.text = string.Empty + m_requiredZomberries;
	}
	
	public void SetNumZomberriesNeeded(int num, string itemDescription) {
		m_requiredZomberries = num;
		m_itemDescription = itemDescription;
		
		// The label lookup can fail, so a missing label only skips the text update.
		if (m_numZomberriesGreenLabel != null) {
			m_numZomberriesGreenLabel.text = string.Empty + m_requiredZomberries;	
		}
	}
	
	void OnClick() {
		// No we don't actually check if it's enough or not...
		

		// Play audio clip and... do whatever wanted too.		
		GeneralAudioManager.Instance().PlayClip(GOLD_AUDIO_ID, 1f, false);
		
		// DontRequireReceiver keeps SendMessage from logging an error when m_target has no such
		// method; m_target itself must be assigned.
		m_target.SendMessage(m_functionName, SendMessageOptions.DontRequireReceiver);
	}
}
