using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hierarchy helpers. Child searches go depth first through all descendants; with includeInactive
/// false they skip inactive children and everything under them.
/// </summary>
public static class GameObjectUtils
{
	/// <summary>
	/// Sets the object and all its descendants active or inactive (the Unity 4 behaviour).
	/// </summary>
	public static void SetActiveRecursively(GameObject go, bool active)
	{
		go.SetActiveRecursively(active);
	}

	/// <summary>
	/// Sets each direct child active or inactive; the object itself is left as it is.
	/// </summary>
	public static void SetChildrenActive(Transform parent, bool active)
	{
		foreach (Transform child in parent)
		{
			child.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Sets each direct child active or inactive, on its own or with all its descendants.
	/// </summary>
	public static void EnableChildren(Transform parent, bool enable, bool recursive)
	{
		foreach (Transform child in parent)
		{
			if (recursive)
			{
				child.gameObject.SetActiveRecursively(enable);
			}
			else
			{
				child.gameObject.SetActive(enable);
			}
		}
	}

	/// <summary>
	/// The T on the first descendant (or the transform itself) named childName, or null.
	/// </summary>
	public static T GetChildComponent<T>(Transform parent, string childName, bool includeInactive = false) where T : Component
	{
		if (parent.name == childName)
		{
			T own = parent.GetComponent<T>();
			if (own != null)
			{
				return own;
			}
		}
		foreach (Transform child in parent)
		{
			if (!includeInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			T found = GetChildComponent<T>(child, childName, includeInactive);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Transform FindChildTransform(Transform parent, string childName)
	{
		foreach (Transform child in parent)
		{
			if (child.name == childName)
			{
				return child;
			}
			Transform found = FindChildTransform(child, childName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject FindChildGameObject(Transform parent, string childName)
	{
		Transform found = FindChildTransform(parent, childName);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// The first T on the transform itself or on one of its ancestors, or null.
	/// </summary>
	public static T FindComponentInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T found = t.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static Component FindComponentInParents(Transform t, Type type)
	{
		for (; t != null; t = t.parent)
		{
			Component found = t.gameObject.GetComponent(type);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static T GetComponentInChildren<T>(GameObject go, bool includeInactive) where T : Component
	{
		T[] found = go.GetComponentsInChildren<T>(includeInactive);
		return found.Length > 0 ? found[0] : null;
	}

	public static T GetComponentInChildrenInactive<T>(Transform t) where T : Component
	{
		return GetComponentInChildren<T>(t.gameObject, true);
	}

	/// <summary>
	/// Sends the message to every descendant, not to the transform itself; no receiver is required.
	/// </summary>
	public static void SendMessageToChildren(Transform parent, string message, object value, bool includeInactive = false)
	{
		foreach (Transform child in parent)
		{
			if (!includeInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			child.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			SendMessageToChildren(child, message, value, includeInactive);
		}
	}

	/// <summary>
	/// Instantiates the prefab as a child of parent, keeping the prefab's local position, rotation
	/// and scale.
	/// </summary>
	public static GameObject InstanitateUnderParent(Transform parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		Vector3 localPosition = go.transform.localPosition;
		Quaternion localRotation = go.transform.localRotation;
		Vector3 localScale = go.transform.localScale;
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = localRotation;
		go.transform.localScale = localScale;
		return go;
	}

	public static void SetLayersRecursive(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t)
		{
			SetLayersRecursive(child, layer);
		}
	}

	/// <summary>
	/// Orders objects by name, for Array.Sort and List.Sort.
	/// </summary>
	public static int SortByName<T>(T a, T b) where T : UnityEngine.Object
	{
		return string.CompareOrdinal(a.name, b.name);
	}

	public static void ToggleRendering(Transform t, bool visible)
	{
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}

	public static void SwitchShader(Transform t, string shaderName)
	{
		Shader shader = Shader.Find(shaderName);
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.materials)
			{
				m.shader = shader;
			}
		}
	}

	public static void SetMaterialAlpha(Transform t, float alpha)
	{
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.materials)
			{
				Color c = m.color;
				c.a = alpha;
				m.color = c;
			}
		}
	}

	/// <summary>
	/// Touches every renderer's materials so that they are loaded before they are first drawn.
	/// </summary>
	public static void ForceMaterialsToLoad(Transform t)
	{
		foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
		{
			Material[] materials = r.sharedMaterials;
		}
	}

	/// <summary>
	/// World-space bounds of all the meshes under the object; empty bounds at its position if none.
	/// </summary>
	public static Bounds GetMeshBounds(GameObject go)
	{
		Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
		bool first = true;
		foreach (MeshFilter filter in go.GetComponentsInChildren<MeshFilter>(true))
		{
			Bounds local = filter.mesh.bounds;
			Vector3 min = local.min;
			Vector3 max = local.max;
			for (int i = 0; i < 8; ++i)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				Vector3 p = filter.transform.TransformPoint(corner);
				if (first)
				{
					bounds = new Bounds(p, Vector3.zero);
					first = false;
				}
				else
				{
					bounds.Encapsulate(p);
				}
			}
		}
		return bounds;
	}

	public static void PlayAnimations(GameObject go)
	{
		foreach (Animation anim in go.GetComponentsInChildren<Animation>(true))
		{
			anim.Play();
		}
	}

	public static AnimationState FindAnimationStateInChildren(GameObject go, string stateName)
	{
		foreach (Animation anim in go.GetComponentsInChildren<Animation>(true))
		{
			AnimationState state = anim[stateName];
			if (state != null)
			{
				return state;
			}
		}
		return null;
	}

	public static void StopAllParticles(Transform t, bool recursive)
	{
		ParticleEmitter[] emitters = recursive ? t.GetComponentsInChildren<ParticleEmitter>(true) : t.GetComponents<ParticleEmitter>();
		foreach (ParticleEmitter emitter in emitters)
		{
			emitter.emit = false;
		}
	}

	/// <summary>
	/// Visibility messages go only to objects with a renderer, so the relay sits on the first
	/// skinned or plain mesh renderer under the object (on the object itself if it has none).
	/// </summary>
	public static RelayVisibilityMessages AddRelayVisibilityComponent(GameObject go)
	{
		GameObject target = go;
		SkinnedMeshRenderer skinned = GetComponentInChildren<SkinnedMeshRenderer>(go, true);
		MeshRenderer mesh = GetComponentInChildren<MeshRenderer>(go, true);
		if (skinned != null)
		{
			target = skinned.gameObject;
		}
		else if (mesh != null)
		{
			target = mesh.gameObject;
		}
		RelayVisibilityMessages relay = target.GetComponent<RelayVisibilityMessages>();
		if (relay == null)
		{
			relay = target.AddComponent<RelayVisibilityMessages>();
		}
		return relay;
	}
}
