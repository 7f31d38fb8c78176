/*
 * Plays a pressure-release effect at a location until outbreak pressure stops being applied.
 */
using UnityEngine;

public class GlobeLocationPressureBoostEffect : MonoBehaviour
{
	private PlayMakerFSM m_fsm;
	
	void Awake()
	{
		m_fsm = gameObject.GetComponent<PlayMakerFSM>();
		// Disabled so that Update does not run before Init.
		this.enabled = false;
	}
	
	public void Init( Transform location )
	{
		// Change to local space
		Transform previousParent = transform.parent;
		transform.parent = location;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(-90,0,0);
		transform.localScale = Vector3.one * 0.5f;
		transform.parent = previousParent;

		this.enabled = true;
		SetReleasing(true);
	}
	
	void Update()
	{
		if (!OutbreakPressureControl.Instance().IsApplyingPressure())
		{
			SetReleasing(false);
			this.enabled = false;
		}
	}
	
	private void SetReleasing( bool releasing )
	{
		m_fsm.FsmVariables.FindFsmBool("releasing").Value = releasing;
	}
}
