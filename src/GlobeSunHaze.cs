/*
 * Rotates this object with the camera and adds a tilt when the camera faces away from a sun flare.
 * Start is a coroutine that waits one frame at a time until GlobeCamera exists. It then caches the
 * camera's transform and a child named "SunStarFlare" under the nearest GlobeController among its
 * parents. Update does nothing until both transforms are found.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GlobeSunHaze : MonoBehaviour
{
	private Transform m_camera = null;
	private Transform m_sunFlare = null;
	
	public float m_angleScaleX = -140.0f;
	public float m_angleScaleY = -155.7143f;

	private float m_rootHalf = Mathf.Sqrt(0.5f);

	private IEnumerator Start()
	{
		if(m_camera == null)
		{
			while(GlobeCamera.Instance() == null)
			{
				yield return 0;
			}
			
			m_camera = GlobeCamera.Instance().transform;
		}
		
		if(m_sunFlare == null)
		{
			GlobeController controller = GameObjectUtils.FindComponentInParents<GlobeController>(this.transform);
			if (controller != null)
			{
				m_sunFlare = GameObjectUtils.FindChildTransform(controller.transform, "SunStarFlare");
			}
		}
	}

	private void Update()
	{
		if(m_camera != null && m_sunFlare != null)
		{
			float dot = Vector3.Dot(m_camera.forward, m_sunFlare.forward);

			Vector3 euler = Vector3.zero;
			if(dot < 0.0f)
			{
				Vector3 viewCross = Vector3.Cross(m_camera.forward, m_sunFlare.forward);
				
				// With r = √0.5, half ends up in [-1, -r], and the next line turns it into a
				// weight from 0 to 1. For example, dot = -0.85 gives 1 - (-0.85 + 0.707) /
				// (-0.293) ≈ 0.51. A dot of -r gives 1 and a dot of -1 gives 0. Any dot above
				// about -0.414 clamps to -1 and also gives 0.
				float half = dot < -m_rootHalf ? dot : Mathf.Clamp(-dot - 2.0f * m_rootHalf, -1.0f, -m_rootHalf);
				half = 1.0f - (half + m_rootHalf) / (-1.0f + m_rootHalf);

				euler.x = viewCross.x * m_angleScaleX * half * Mathf.Sign(m_sunFlare.forward.z);
				euler.y = viewCross.y * m_angleScaleY * half;

				euler.x *= 1.0f + Mathf.Abs(viewCross.x) - Mathf.Abs(viewCross.y);
			}

			// When dot is 0 or more, euler stays zero, so this is exactly the camera's rotation.
			transform.rotation = m_camera.rotation * Quaternion.Euler(euler);
		}
	}
}
