/*
 * Shows a timed hint message with a pop-up animation. ShowHelp stores the message and activates
 * the object so that Update runs. Update waits until no animation is playing, then sets the text,
 * plays the animation forward and starts a timer. When the timer ends, the animation plays in
 * reverse and the object is deactivated.
 */
using UnityEngine;
using System.Collections;

public class HintBar : MonoBehaviour {

	static HintBar g_instance = null;
	public static HintBar Instance() {
		return g_instance;
	}

	UILabel m_text;
	UILabelTicker m_textTicker;

	string m_pendingMessage;

	AnimationState m_anim;

	void Awake() {
		g_instance = this;
	}

	void Start() {
		m_text = gameObject.GetComponentInChildren<UILabel>();
		m_textTicker = gameObject.GetComponentInChildren<UILabelTicker>();
		m_anim = gameObject.animation["SmallPopUpAnim"];
		// Start hides the bar, so it begins inactive.
		KillMessage();
	}

	public bool IsShowingMessage() {
		return gameObject.activeInHierarchy;
	}

	float m_pendingMessageTime = 0.0f;
	public void ShowHelp(string message, float time) {
		m_pendingMessage = message;
		m_pendingMessageTime = time;
		gameObject.SetActive(true);
	}

	public void Update() {
		if (m_pendingMessage != null && !gameObject.animation.isPlaying) {
			Debug.Log("Check special weapon tutorial is not showing");
			m_text.text = m_pendingMessage;
			m_textTicker.Setup(m_text);
			GameObjectUtils.SetActiveRecursively(gameObject, true);

			m_anim.time = 0.0f;
			m_anim.speed = 1.0f;
			gameObject.animation.Play();
			// Cancels any earlier hide timer, so a new message gets its full duration.
			StopAllCoroutines();
			
			StartCoroutine(DisableAfterTime(m_pendingMessageTime));
			m_pendingMessage = null;
		}
	}

	public void KillMessage() {
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

	IEnumerator DisableAfterTime(float time) {
		yield return new WaitForSeconds(time);		

		m_anim.time = m_anim.length;
		// Starting at the clip's end with negative speed plays the pop-up in reverse.
		m_anim.speed = -1.0f;
		gameObject.animation.Play();

		while (gameObject.animation.isPlaying) {
			yield return 0;
		}

		gameObject.SetActive(false);
	}
}
