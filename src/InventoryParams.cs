/*
 * Holds two tweakable flags, reachable through a static accessor. The tweak save and load handlers
 * read and write both flags under an InventoryParams path, pushed before and popped after so the
 * keys nest beneath it.
 */
using UnityEngine;

internal class InventoryParams : MonoBehaviour 
{
	public bool m_enforceServerValues = true;
	public bool m_enforceLocalValues = true;
	/// <summary>
	/// Awake overwrites this on each instance, so the last one woken wins; Instance returns null
	/// until one has woken.
	/// </summary>
	private static InventoryParams g_instance = null;
	
	private void Awake()
	{
		g_instance = this;
	}
	
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("InventoryParams");
		
		profile.SerialiseValue("m_enforceServerValues", ref m_enforceServerValues);
		profile.SerialiseValue("m_enforceLocalValues", ref m_enforceLocalValues);
		
		profile.PopPath();
	}
	
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("InventoryParams");
		
		profile.SerialiseValue("m_enforceServerValues", ref m_enforceServerValues);
		profile.SerialiseValue("m_enforceLocalValues", ref m_enforceLocalValues);
		
		profile.PopPath();
	}
	
	public bool EnforceServerValues()
	{
		return m_enforceServerValues;
	}
	
	public bool EnforceLocalValues()
	{
		return m_enforceLocalValues;
	}
	
	public static InventoryParams Instance()
	{
		return g_instance;
	}
}
