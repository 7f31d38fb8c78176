using UnityEngine;
using System;

/// <summary>
/// Serializable so it can be edited as a field in the inspector.
/// </summary>
[Serializable]
class SFXClip
{
	// the actual audio clip
	public AudioClip	m_clip;
		
	public bool m_highPriority;
	
	public float m_volume = 1.0f;
}
