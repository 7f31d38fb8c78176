/*
 * Holds a static instance that DrawHealthBar components register with and unregister from, and
 * hooks a render callback into the GUI manager once that manager exists. The instance that wakes
 * last replaces g_instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealthBars : MonoBehaviour {

	static HealthBars g_instance = null;
	public static HealthBars Instance() {
		return g_instance;
	}

	public Material m_lineMaterial;

	/// <summary>
	/// Bars are kept in registration order; removing a bar that was never added leaves the list
	/// unchanged.
	/// </summary>
	List<DrawHealthBar> m_healthList = new List<DrawHealthBar>(128);

	public Vector2 m_offset = Vector2.zero;
	public Vector2 m_size = Vector2.one;
	
	void Awake() {
		g_instance = this;
	}	

	public void AddHealthBar(DrawHealthBar healthBar) {		
		m_healthList.Add(healthBar);
	}
	
	public void RemoveHealthBar(DrawHealthBar healthBar) {		
		m_healthList.Remove(healthBar);
	}

	void OnEnable() {
		StartCoroutine(AddToGUIManager());
	}

	/// <summary>
	/// Polls each frame because GUIManager may not exist yet when this component is enabled.
	/// </summary>
	IEnumerator AddToGUIManager() {
		
		while (GUIManager.Instance() == null) {			
			yield return 0;
		}
		
		GUIManager.Instance().RegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
	}
	
	void OnDisable() {
		GUIManager.Instance().UnRegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
	}
	
	void RenderBars() {	
	}
}
