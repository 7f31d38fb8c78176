/*
 * Deactivates the owner when OnDeathSequenceFinished is received.
 */
using UnityEngine;

public class DisableOnDeathSequenceFinished : MonoBehaviour 
{
	public GameObject m_owner;
	
	void OnDeathSequenceFinished()
	{
		m_owner.SetActive( false );
	}
}
