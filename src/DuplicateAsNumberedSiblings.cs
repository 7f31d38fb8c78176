using UnityEngine;
using System.Collections.Generic;

/// <summary>

/// DuplicateAsNumberedSiblings, duplicate this object.

/// 

/// Usage -- Attach to an active object in the Scene, edit Inspector settings to produce desired results.
/// 

/// 'Create Siblings' will:	Create 'Count' - 1 new game objects as siblings, each named with a 2 digit number
/// 
/// 'Delete Siblings' will:	Delete ALL siblings excluding this object
/// 
/// </summary>

[ExecuteInEditMode]
public class DuplicateAsNumberedSiblings : MonoBehaviour
{
	public bool deleteSiblings = false;

	public bool createSiblings = false;

	/// <summary>
	/// One or less makes no copies.
	/// </summary>
	public int count = 1;
	
	void Update()
	{
		if (createSiblings) {
			// Cleared before copying so it fires once, and each copy, which carries this
			// component, starts with it off rather than copying again.
			createSiblings = false;

			// Loop from one up to count - this object counts as number zero, so count - 1 copies are made.
			for (int i=1;i<count;i++) 
			{
				// copy this gameObject
				GameObject _object = Instantiate(gameObject) as GameObject;
				// restructure name for numbers
				 _object.name = i.ToString("D2");
				// move it to hierarchy position
				_object.transform.parent = transform.parent;
				// update scale
				_object.transform.localScale = transform.localScale;
			}
		}
		
		if (deleteSiblings) 
		{
			deleteSiblings = false;
			
			// Gathered first, since destroying children while walking the parent would change the
			// list mid-walk.
			List<GameObject> children = new List<GameObject>();

			// iterate through transforms in the hierarchy
			foreach (Transform child in transform.parent) 
			{
				// do not destroy the script's gameObject
				if(child == transform) 
				{ 

				} else {
					// create a reference for each found object except this one
					children.Add(child.gameObject); 
				}
			}
			
			// perform the destruction
			foreach(GameObject child in children) 
			{ 
				// Deferred Destroy is not allowed in edit mode.
				DestroyImmediate(child);
			}
		}
	}
}
