/*
 * Keeps the list of visible pickup icons and draws them all in one GL quad batch with the
 * PickupIcons material. OnEnable waits a frame at a time until a GUIManager exists and then
 * registers RenderIcons. OnDisable unregisters it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class PickupIconController : MonoBehaviour 
{
	public Material m_material;
	public float m_iconSize = 0.05f;
	
	List<PickupIcon> m_icons = new List<PickupIcon>(32);
	
	static PickupIconController g_instance = null;
	public static PickupIconController Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
		
		// Any material set in the inspector is replaced by the one loaded from Resources.
		m_material = Resources.Load("Materials/PickupIcons", typeof(Material)) as Material;
	}
	
	void OnEnable()
	{
		StartCoroutine( AddToGUIManager() );
	}
	
	IEnumerator AddToGUIManager()
	{
		while( GUIManager.Instance() == null )
		{
			yield return 0;	
		}
		GUIManager.Instance().RegisterGUIRenderer( new OnGUIRenderCallback( RenderIcons ) );
	}

	void OnDisable()
	{
		if( GUIManager.Instance() != null )
		{
			// A new delegate to the same method on the same object compares equal to the one
			// registered in AddToGUIManager.
			GUIManager.Instance().UnRegisterGUIRenderer( new OnGUIRenderCallback( RenderIcons ) );
		}
	}
	
	public void Add( PickupIcon icon )
	{
		Debug.Log("ADD ICON " + icon.name );
		// The Contains check keeps an icon from being listed twice when visibility events repeat.
		if( !m_icons.Contains( icon ) )
		{
			m_icons.Add( icon );
		}
	}
	
	public void Remove( PickupIcon icon )
	{
		Debug.Log("REMOVE ICON " + icon.name );
		m_icons.Remove( icon );
	}
	
	void RenderIcons()
	{
		m_material.SetPass(0);
		GL.Color( Color.white );          
		GL.Begin( GL.QUADS );                 
		foreach( PickupIcon icon in m_icons )
		{
			// Destroyed icons compare equal to null in Unity, so they are skipped.
			if( icon != null )
			{
				icon.Render();
			}
		}						
		GL.End();      	
	}
}
