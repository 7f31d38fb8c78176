/*
 * Drives the control remapping screen. The child PauseWidget_ControlMapping rows are collected
 * once, and each page (interface, globe, player one, player two) assigns its operation list to
 * them in order and hides any rows left over. The interface, globe and player one pages use player
 * index 0, and player two uses 1. Entering the screen opens the interface page, or the player one
 * page when an in-game camera exists. ResetToDefaults restores and saves the ButtonConfig
 * defaults, then redraws the current page.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseWidget_ControlMappingScreen : MonoBehaviour
{
	private List<PauseWidget_ControlMapping> m_widgets = new List<PauseWidget_ControlMapping>();
	private enum Page { Interface, Globe, PlayerOne, PlayerTwo };
	/// <summary>
	/// The last page shown, kept so that ResetToDefaults can redraw it.
	/// </summary>
	private Page m_page;
	
	private ButtonConfig.ControlOperation[] interfaceOperations = new ButtonConfig.ControlOperation[]
	{
		ButtonConfig.ControlOperation.SelectionUp, 
		ButtonConfig.ControlOperation.SelectionDown, 
		ButtonConfig.ControlOperation.SelectionLeft, 
		ButtonConfig.ControlOperation.SelectionRight, 
		ButtonConfig.ControlOperation.Confirm, 
		ButtonConfig.ControlOperation.Cancel, 
		ButtonConfig.ControlOperation.Pause
	};
	
	private ButtonConfig.ControlOperation[] globeOperations = new ButtonConfig.ControlOperation[]
	{
		ButtonConfig.ControlOperation.RotateGlobeLeft, 
		ButtonConfig.ControlOperation.RotateGlobeRight, 
		ButtonConfig.ControlOperation.TiltGlobeUp, 
		ButtonConfig.ControlOperation.TiltGlobeDown, 
		ButtonConfig.ControlOperation.ZoomGlobeIn, 
		ButtonConfig.ControlOperation.ZoomGlobeOut, 
		ButtonConfig.ControlOperation.SpeedUpTimeMedium, 
		ButtonConfig.ControlOperation.SpeedUpTimeFast, 
		ButtonConfig.ControlOperation.ShowObjective, 
		ButtonConfig.ControlOperation.JumpToAlertLocation
	};
	
	private ButtonConfig.ControlOperation[] playerOperations = new ButtonConfig.ControlOperation[]
	{
		ButtonConfig.ControlOperation.WalkUp, 
		ButtonConfig.ControlOperation.WalkDown, 
		ButtonConfig.ControlOperation.WalkLeft, 
		ButtonConfig.ControlOperation.WalkRight, 
		ButtonConfig.ControlOperation.Aim, 
		ButtonConfig.ControlOperation.GrenadeAimModifier,
		ButtonConfig.ControlOperation.AimUp, 
		ButtonConfig.ControlOperation.AimDown, 
		ButtonConfig.ControlOperation.AimLeft, 
		ButtonConfig.ControlOperation.AimRight, 
		ButtonConfig.ControlOperation.Shoot, 
		ButtonConfig.ControlOperation.AllShoot, 
		ButtonConfig.ControlOperation.Reload, 
		ButtonConfig.ControlOperation.CycleSoldier, 
		ButtonConfig.ControlOperation.PrimaryWeapon, 
		ButtonConfig.ControlOperation.SecondaryWeapon, 
		ButtonConfig.ControlOperation.FallbackWeapon, 
		ButtonConfig.ControlOperation.Grenades, 
		ButtonConfig.ControlOperation.Map, 
		ButtonConfig.ControlOperation.RequestExtraction
	};
	
	void Awake() {
		// Inactive children are included so that rows hidden by a previous page, or switched off
		// in the scene, are still found. Sorting by object name fixes which row gets which
		// operation.
		m_widgets.AddRange(GetComponentsInChildren<PauseWidget_ControlMapping>(true));
		m_widgets.SortAscending(a => a.name);
	}
	
	void OnTransitionInStarted() {
		if (InGameCamera.Instance() == null)
		{
			ShowInterfaceControls();
		}
		else
		{
			// in-game, only allow player 1 controls
			ShowPlayerOneControls();
		}
	}
	
	/// <summary>
	/// Row i shows operations[i]. With, say, 20 rows, the 7 interface operations fill rows 0 to 6
	/// and rows 7 to 19 are deactivated, while the 20 player operations use every row. Operations
	/// beyond the row count are not shown.
	/// </summary>
	private void SetOperations(ButtonConfig.ControlOperation[] operations, int player) {
		for (int i = 0; i < m_widgets.Count; ++i) {
			if (i < operations.Length) {
				m_widgets[i].gameObject.SetActive(true);
				m_widgets[i].SetOperation(operations[i], player);
			}
			else {
				m_widgets[i].gameObject.SetActive(false);
			}
		}
	}
	
	void Update() {
	}
	
	private void ShowPage(Page page) {
		m_page = page;
		switch (page) {
			case Page.Interface:
			SetOperations(interfaceOperations, 0);			
			break;
			case Page.Globe:
			SetOperations(globeOperations, 0);
			break;
			case Page.PlayerOne:
			SetOperations(playerOperations, 0);
			break;
			case Page.PlayerTwo:
			SetOperations(playerOperations, 1);
			break;
		}
	}
	
	public void ShowInterfaceControls() {
		ShowPage(Page.Interface);
	}
	
	public void ShowGlobeControls() {
		ShowPage(Page.Globe);
	}
	
	public void ShowPlayerOneControls() {
		ShowPage(Page.PlayerOne);
	}
	
	public void ShowPlayerTwoControls() {
		ShowPage(Page.PlayerTwo);
	}
	
	public void ResetToDefaults() {
		ButtonConfig.Instance().SetDefaultConfig();
		ButtonConfig.Instance().Save();
		// Redrawing the same page makes every row reread its mapping, which is now the default.
		ShowPage(m_page);
	}
}
