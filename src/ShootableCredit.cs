/*
 * A credit that the player can shoot. It reports death through its Health component and lets a
 * caller scale the player's damage through CanBeShotByPlayer. It also carries the camera anchor
 * and the role and name text shown for it.
 */
using UnityEngine;

class ShootableCredit : MonoBehaviour
{
    public Transform m_cameraPosition;
    public string m_roleString = "Music";
    public string m_creditString = "Hello";

    private Health m_health;
    private CanBeShotByPlayer m_shotByPlayer;

    private void Awake()
    {
        m_health = gameObject.GetComponent<Health>();
        m_shotByPlayer = gameObject.GetComponent<CanBeShotByPlayer>();
    }

    /// <summary>
    /// Starts the credit's death animation and then hides it.
    /// </summary>
    private void OnKilled(bool killedByPlayer)
    {
        PlayDeathAnimation();

        // Deactivation happens in the same call as the crossfade request.
        gameObject.SetActive(false);
    }

    private void PlayDeathAnimation()
    {
        Animation anim = gameObject.GetComponentInChildren<Animation>();
        anim.CrossFade("Death_SR");
    }

    public bool IsDead()
    {
        // CreditsManager polls this every frame to move the credit into its display queue.
        return m_health.IsDead();
    }

    public void SetDamageScale(float scale)
    {
        // CreditsManager sets 0 to make shots harmless and 10 otherwise.
        m_shotByPlayer.m_damageScale = scale;
    }
}
