/*
 * Deals area damage and knockback around this object, once in Start and again whenever it receives
 * OnKilled. ExplosionUtils returns how many objects the blast killed. That count is credited to
 * missile-drone stats if the parent carries a Missile, and otherwise to explosion stats and
 * achievements.
 */
using UnityEngine;

class DeadlyExplosion : MonoBehaviour
{
    public float m_damage = 0.5f;
    public float m_exlosionRadius = 5.0f;
    public float m_knockBackImpulse = 1.0f;

	// for external testing
    void SetRadius(float radius)
    {
        m_exlosionRadius = radius;
    }

    void SetDamage(float damage)
    {
        m_damage = damage;
    }

    /// <summary>
    /// Unlike Start, this path credits the stats even when the blast kills nothing, and it forwards
    /// the killer flag it receives instead of assuming the player.
    /// </summary>
    void OnKilled(bool causedByPlayer)
    {   
        int kills = ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, causedByPlayer);
        // The Missile check runs on the direct parent only, so a Missile higher up the hierarchy
        // does not redirect the credit.
        if (transform.parent != null && transform.parent.GetComponent<Missile>() != null)
        {
            StatsData.Instance().OnMissileDroneKill(kills);
        }
        else
        {
            StatsData.Instance().OnExplosionKill(kills);
            StatsAndAchievements.Instance().OnExplosionKill(kills);          
        }
    }

    void Start()
    {
        // The initial blast is always attributed to the player.
        int kills = ExplosionUtils.CreateExplosion(transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, true);

        // With zero kills nothing is recorded and no HUD message appears. For example, 3 kills on
        // a non-missile explosion shows the localized explosive-kill text with 3 for three
        // seconds.
        if (kills > 0)
        {
            if (transform.parent != null && transform.parent.GetComponent<Missile>() != null)
            {
                StatsData.Instance().OnMissileDroneKill(kills);
            }
            else
            {

                string secString = Localization.Get("TEXT_Hud_Msg_Explosive_Kill", kills);
                HudWidget_PopupMessage.Instance().AddSecondaryMessage(secString, 3.0f, HudWidget_PopupMessage.MessageType.POSITIVE);
     
                StatsData.Instance().OnExplosionKill(kills);
                StatsAndAchievements.Instance().OnExplosionKill(kills);
            }
        }
    }
}
