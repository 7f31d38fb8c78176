/*
 * Base enemy component. It registers with EnemyUpdateController while enabled, remembers where it
 * started, and sends a one-time difficulty scale to sibling components by message. On death it
 * removes its target icon, hides its blob shadow and reports to the controller; OnEnable shows the
 * shadow again. EnemyFlash swaps a renderer to a tinted material and fades the tint in and out.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{	
	public UpdateInRangePerFrameCallback m_inRangeCallback;
	public UpdateOwnedRoundRobinCallback m_roundRobinCallback;
    public EnemyUpdateController.EnemySpawnSpec m_spawnSpec;
    public float m_dangerLevel = 0.1f;
    /// <summary>
    /// Guards against a second application, since receivers such as BullEnemy multiply their values
    /// in place.
    /// </summary>
    bool m_appliedDifficultyScale = false;
	public bool m_allowRespawning = true;
	public bool m_forceInRangeUpdate = false;
	private float m_timeLastFlashed = -1000.0f;
	private Vector3 m_spawnPoint = Vector3.zero;

    void Start()
    {
		// Taken in Start, so it is the position at the first frame, not wherever a pooled reuse
		// later places the enemy.
		m_spawnPoint = transform.position;
    }

    void OnEnable()
    {
        EnemyUpdateController.Instance().AddEnemy(this);
		GameObject blobShadow = GameObjectUtils.FindChildGameObject(transform, "BlobShadow");
		if(blobShadow != null)
		{
			blobShadow.SetActive(true);
		}
    }

    void OnDisable()
    {
        EnemyUpdateController.Instance().RemoveEnemy(this);
    }
    
    public void ApplyDifficultyScale(float difficultyScale)
    {
        if(!m_appliedDifficultyScale)
        {
            gameObject.SendMessage("OnApplyDifficultyScale", difficultyScale, SendMessageOptions.DontRequireReceiver);
            m_appliedDifficultyScale = true;
        }
    }


	/// <summary>
	/// True once more than 3 seconds have passed since the last flash; the initial -1000 makes the
	/// first check true.
	/// </summary>
	public bool NeedsToFlash()
	{
		return (Time.time - m_timeLastFlashed) > 3.0f;
	}

	public Vector3 GetSpawnPoint() { return m_spawnPoint; }

	/// <summary>
	/// The timestamp only changes when a flasher child exists, so without one NeedsToFlash stays
	/// true.
	/// </summary>
	public void Flash()
	{
		EnemyFlash flasher = GetComponentInChildren<EnemyFlash>();
		if(flasher)
		{
			m_timeLastFlashed = Time.time;
			flasher.Play();
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(m_spawnPoint, 1f);
	}

	void OnKilled(bool causedByPlayer)
	{
		TargetIcon targetIcon = GameObjectUtils.GetComponentInChildrenInactive<TargetIcon>(transform);
		if(targetIcon != null)
		{
			targetIcon.RemoveIcon();
		}

		GameObject blobShadow = GameObjectUtils.FindChildGameObject(transform, "BlobShadow");
		if(blobShadow != null)
		{
			blobShadow.SetActive(false);
		}
        
        EnemyUpdateController.Instance().OnEnemyKilled(this);
	}
}

public class EnemyFlash : MonoBehaviour
{
	public Shader m_flashShader;
	public float m_flashSpeed = 2.0f;
	public Color m_flashColor = Color.red;

	private Material m_originalMaterial;
	private Material m_flashMaterial;
	private float m_flashTimer = -1f;

	/// <summary>
	/// Clones the shared material, so the flash shader and colour do not change the original.
	/// </summary>
	void Awake()
	{
		m_originalMaterial = renderer.sharedMaterial;
		m_flashMaterial = new Material(m_originalMaterial);
		m_flashMaterial.shader = m_flashShader;
		m_flashMaterial.SetColor("_Color", m_flashColor);
	}

	void Update()
	{
		if(m_flashTimer > 0f)
		{
			// The timer runs from 1 down to 0 at m_flashSpeed per second, so v goes from 0 to π
			// and sin(v) rises to 1 halfway, then falls back; at the default speed of 2 a flash
			// lasts 0.5 s.
			float v = (1f - m_flashTimer) * Mathf.PI;

			m_flashMaterial.SetFloat("_LerpDelta", Mathf.Sin(v));
			m_flashTimer -= Time.deltaTime * m_flashSpeed;

			if(m_flashTimer < 0f)
			{
				// Restores the original material once the timer passes zero.
				renderer.material = m_originalMaterial;
			}
		}
	}

	public void Play()
	{
		// Restarts from full even if a flash is already running.
		m_flashTimer = 1.0f;
		renderer.material = m_flashMaterial;
	}
}
