/*
 * Tints the first mesh material bright green for a leader and dark green otherwise, starting dark;
 * without a MeshRenderer both steps do nothing.
 */
using UnityEngine;

public class PlayerTargetIcon : MonoBehaviour
{
	Material m_material;

	Color m_leaderColor = new Color(0.0f,1.0f,0.0f);
	Color m_followerColor = new Color(0.0f,0.25f,0.0f);

	// Use this for initialization
	void Awake()
	{
		// Get material
		MeshRenderer meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			m_material = meshRenderer.materials[0];
			m_material.SetColor( "_color",  m_followerColor);			
		}
	}
	
	public void SetLeader(bool isLeader)
	{
		if (m_material != null)
		{
			m_material.SetColor( "_color",  isLeader ? m_leaderColor : m_followerColor);
		}
	}
}
