/*
 * Plays target-lock reticles on the HUD: AddTarget queues a pooled reticle for a target, Update
 * starts queued animations 0.2 seconds apart and keeps each playing reticle over its target, and a
 * finished animation hides the target's blob shadow and shows a target icon. RemoveTarget undoes
 * this for one target.
 */
using UnityEngine;
using System.Collections.Generic;

class TargetReticles : MonoBehaviour
{
    public Camera m_hudCamera;
	public GameObject m_reticlePrefab;
	
	List<GameObject> m_reticlePool = new List<GameObject>(5);
	GameObjectPool m_targetIconPool;
	
	struct ReticleAnim
	{
		public GameObject m_reticle;
		public Transform m_target;
	}
	List<ReticleAnim> m_animQueue = new List<ReticleAnim>(5);
	List<ReticleAnim> m_playingAnims = new List<ReticleAnim>(5);
	float m_playTimer;
	
	static TargetReticles g_instance = null;
	void Awake()
	{
		g_instance = this;
		// The pool size equals the list's initial capacity of 5; each reticle sits under this
		// object's parent on the HUD layer, inactive.
		for(int i=0; i<m_reticlePool.Capacity; i++)
		{
			GameObject reticle = Instantiate(m_reticlePrefab) as GameObject;
            reticle.transform.parent = transform.parent;
			GameObjectUtils.SetLayersRecursive(reticle.transform, LayerMask.NameToLayer("HUD"));
			GameObjectUtils.SetActiveRecursively(reticle, false);
			m_reticlePool.Add(reticle);	
		}
		GameObject targetIconPrefab = Resources.Load("Extraction15/UI/TargetIcon", typeof(GameObject)) as GameObject;
		m_targetIconPool = new GameObjectPool(targetIconPrefab, transform, 16, true);
	}
	
	void Update()
	{
		for(int i=m_playingAnims.Count-1; i>=0; --i)
		{
			ReticleAnim anim = m_playingAnims[i];
			if(anim.m_reticle.GetComponent<Animation>().isPlaying)
			{
				// Projects the target through the main camera to screen space, then back out
				// through the HUD camera so the reticle overlays it.
				Vector3 targetPos = Camera.main.WorldToScreenPoint(anim.m_target.transform.position);
				anim.m_reticle.transform.position = m_hudCamera.ScreenToWorldPoint(targetPos);
			}
			else if(anim.m_target.gameObject.activeInHierarchy)
			{
				EndTargetAnim(anim);
			}
		}
		if(m_animQueue.Count > 0)
		{
			m_playTimer -= Time.deltaTime;
			// The timer is zero whenever the queue was empty, so the first queued entry starts at
			// once and later ones follow 0.2 seconds apart; an entry with no reticle is dropped
			// with a warning.
			if(m_animQueue.Count > 0 && m_playTimer <= 0)
			{
				if(m_animQueue[0].m_reticle != null)
				{
					GameObjectUtils.SetActiveRecursively(m_animQueue[0].m_reticle, true);
	            	m_animQueue[0].m_reticle.GetComponent<Animation>().Play();
					m_playingAnims.Add(m_animQueue[0]);
				}
				else
				{
					Debug.LogWarning("NULL reticule");
				}

				m_animQueue.RemoveAt(0);
				m_playTimer = 0.2f;
			}
		}
		else
		{
			m_playTimer = 0;
		}
	}
	
	public void AddTarget(Transform target)
	{
		// The queue holds at most 5 entries; further targets are ignored until it drains.
		if(m_animQueue.Count < m_animQueue.Capacity)
		{
			ReticleAnim anim = new ReticleAnim();
			// get a free reticle
			foreach(GameObject reticle in m_reticlePool)
			{
				// A reticle is free when it is not animating and not reserved by a queued entry;
				// if none is free the entry is queued without one.
				if(!reticle.GetComponent<Animation>().isPlaying && !m_animQueue.Exists(a => a.m_reticle == reticle))
				{
					anim.m_reticle = reticle;
					break;
				}
			}
			if(m_animQueue.Count == 0 && anim.m_reticle != null)
			{
				GameObjectUtils.SetActiveRecursively(anim.m_reticle, true);
            	anim.m_reticle.GetComponent<Animation>().Play();
			}
			anim.m_target = target;
			m_animQueue.Add(anim);
		}
	}
	
	public void RemoveTarget(Transform target)
	{
		RemoveTargetFromList(target, m_playingAnims);
		RemoveTargetFromList(target, m_animQueue);
		Transform shadow = target.FindChild("BlobShadow");
		if(shadow != null)
		{
			shadow.GetComponent<MeshRenderer>().enabled = true;
		}

		RemoveTargetIcon(target);
	}
	
	void RemoveTargetFromList(Transform target, List<ReticleAnim> list)
	{
		// Only the first entry for the target is removed; returning right after Remove stops the
		// foreach from continuing over the changed list.
		foreach(ReticleAnim anim in list)
		{
			if(anim.m_target == target)
			{
				GameObjectUtils.SetActiveRecursively(anim.m_reticle, false);
				list.Remove(anim);
				return;
			}
		}
	}
	
	void EndTargetAnim(ReticleAnim anim)
	{
		Transform shadow = anim.m_target.FindChild("BlobShadow");
		if(shadow != null)
		{
			shadow.GetComponent<MeshRenderer>().enabled = false;
		}
		TargetIcon targetIcon = anim.m_target.GetComponentInChildren<TargetIcon>();
		if(targetIcon == null)
		{
			m_targetIconPool.Instantiate(anim.m_target, Vector3.up * 0.2f, Quaternion.identity);
		}
		else
		{
			GameObjectUtils.ToggleRendering(targetIcon.transform, true);
		}
		GameObjectUtils.SetActiveRecursively(anim.m_reticle, false);
		m_playingAnims.Remove(anim);
	}

	public void RemoveTargetIcon(Transform root, TargetIcon icon=null)
	{
		if(icon == null)
		{
			icon = root.GetComponentInChildren<TargetIcon>();
		}
		if(icon != null)
		{
			// Pooled icons go back to the pool; others stay attached with rendering off, which
			// EndTargetAnim turns back on.
			if(icon.m_isPooled)
			{
                m_targetIconPool.ReturnToPool(icon.gameObject);
			}
			else
			{
				GameObjectUtils.ToggleRendering(icon.transform, false);
			}
		}
	}
	
	public static TargetReticles Instance()
	{
		return g_instance;
	}

}
