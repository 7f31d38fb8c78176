/*
 * Tracks an object's health in the range up to 1.0 and announces changes by message. Damage lowers
 * it, and the hit that takes it to zero or below sends OnKilled once. Lighter hits send OnHurt
 * with details. Revive restores full health and sends OnRevived. It also records when damage last
 * landed and who dealt it.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    private const byte PICKUP_HEALTH = 0;
    private const byte DAMAGE = 1;

    private const byte DAMAGE_AND_KICK = 1;

    public float m_endOfLevelRecovery;

    private float m_health = 1.0f;
    /// <summary>
    /// OnEnable replaces this value, so right after enabling GetTimeSinceLastChange reports a very
    /// large interval.
    /// </summary>
    private float m_lastHealthChangeTime = -5.0f;

    private GameObject m_lastAttacker;

    private float m_localDamageAmount;


	// Use this for initialization
	void Start()
    {
	
	}

    void OnEnable()
    {
        m_lastHealthChangeTime = -1000.0f;
    }

    public void Revive()
    {
        // Health is set before reactivating, so receivers of OnRevived see a living object.
        m_health = 1.0f;
        enabled = true;
        gameObject.SetActive(true);
        gameObject.SendMessage("OnRevived");
    }

    public void Suicide()
    {
        // Deals exactly the remaining health, leaving it at zero, which counts as dead. For
        // example, 0.4 health takes 0.4 damage. This is not credited to the player. It does
        // nothing if health is already zero or less.
        Damage(transform.position, transform.forward, gameObject, m_health, false);
    }

    /// <summary>
    /// Bypasses the damage path: no messages are sent and the timestamp is not updated.
    /// </summary>
    public void SetHealth(float newHealth)
    {
        m_health = newHealth;
    }

    public float Damage(Vector3 hitPosition, Vector3 hitTangent, GameObject attackingObject, float damage, bool causedByPlayer)
    {
        if (damage > 0)
        {
            // Zero or negative damage is ignored. Positive damage is added to the running total
            // even when the object is already dead.
            m_localDamageAmount += damage;
            return DoDamageAction(hitPosition, hitTangent, attackingObject, damage, causedByPlayer);
        }
        return 0;
    }

    public bool IsDead()
    {
        return m_health <= 0.0f;
    }

    float DoDamageAction(Vector3 hitPosition, Vector3 hitNormal, GameObject attackingObject, float damage, bool causedByPlayer)
    {
        // A dead object ignores further damage, so OnKilled fires once per life.
        if (IsDead() == true)
        {
            return 0;
        }

        // The returned value is the full requested damage, even past zero. For example, 0.2 health
        // hit for 0.5 returns 0.5.
        m_health -= damage;
        m_lastHealthChangeTime = Time.time;
        m_lastAttacker = attackingObject;

        if (IsDead() == true)
        {
            // Every death leaves health at exactly -1, whatever the overkill.
            m_health = -1.0f;
            gameObject.SendMessage("OnKilled", causedByPlayer, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            OnHurtParams param;
            param.m_damage = damage;
            param.m_attacker = attackingObject;
            param.m_newHealth = m_health;
            param.m_hitPoint = hitPosition;
            param.m_hitNormal = hitNormal;
            gameObject.SendMessage("OnHurt", param, SendMessageOptions.DontRequireReceiver);
        }
        return damage;
    }

    /// <summary>
    /// Capped at 1.0 with no lower bound. It sends no OnRevived, so healing a dead object only
    /// changes the number.
    /// </summary>
    public void AwardHealth(float amount)
    {
        m_health = Mathf.Min(m_health + amount, 1.0f);
    }

    public float GetHealth()
    {
        return m_health;
    }

    /// <summary>
    /// Only the damage path updates the timestamp. For example, a hit at 10 seconds read at 12
    /// gives 2.
    /// </summary>
    public float GetTimeSinceLastChange()
    {
        return Time.time - m_lastHealthChangeTime;
    }

    public GameObject GetLastAttacker()
    {
        return m_lastAttacker;
    }
}
