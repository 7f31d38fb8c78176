// Stand-in for the Unity engine (Camera): the projection is real, nothing is drawn. Written from the
// project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> g_all = new List<Camera>();

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool isOrthoGraphic;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;

		public Camera()
		{
			g_all.Add(this);
		}

		// The enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				g_all.RemoveAll(c => c.m_destroyed);
				foreach (Camera c in g_all)
				{
					if (c.enabled && c.gameObject != null && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		// The camera rendering now: set by the frame loop around a camera's render callbacks.
		public static Camera current { get; internal set; }

		public float aspect
		{
			get
			{
				float h = Screen.height * rect.height;
				return h > 0f ? Screen.width * rect.width / h : 1f;
			}
		}

		// Half the view's height and width at one unit in front (perspective) or in all (orthographic).
		void HalfSize(float depth, out float halfW, out float halfH)
		{
			halfH = isOrthoGraphic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfW, halfH;
			HalfSize(local.z, out halfW, out halfH);
			return new Vector3(0.5f + 0.5f * local.x / halfW, 0.5f + 0.5f * local.y / halfH, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float halfW, halfH;
			HalfSize(position.z, out halfW, out halfH);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return t.position + t.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			v.z = nearClipPlane;
			Vector3 origin = ViewportToWorldPoint(v);
			Transform t = transform;
			return new Ray(origin, isOrthoGraphic ? t.rotation * Vector3.forward : origin - t.position);
		}

		Vector3 ScreenToViewport(Vector3 p)
		{
			float w = Screen.width * rect.width, h = Screen.height * rect.height;
			return new Vector3(w > 0f ? (p.x - rect.x * Screen.width) / w : 0f, h > 0f ? (p.y - rect.y * Screen.height) / h : 0f, p.z);
		}
	}
}
