/*
 * Picks a looping clip for a character each time UpdateAnimation is called, based on the
 * rigidbody's velocity and how recently OnFiredGun was called. Awake finds the Animation component
 * and caches the run and strafe AnimationStates of both sets, so it must run before the first
 * update. SetAnimationSet then chooses which set is read. Moving within a second of a shot strafes
 * or runs gun-up, moving later runs gun-down, and standing still plays standing fire within 0.2
 * seconds of a shot or idle otherwise.
 */
using System;
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{
    [Serializable]
    public class AnimationSet
    {
        public string m_runAnimation = "Run (gun up)";
        public string m_runGunDownAnimation = "Run (gun down)";
        public string m_strafeLeftAnimation = "Strafe left (gun up)";
        public string m_strafeRightAnimation = "Strafe right (gun up)";

        public string m_idle = "Idle 1 (gun down)";
        public string m_standingFire = "Standing firing 1";
        public string m_melee = "Melee_with_rifle";

        /// <summary>
        /// Only the run and strafe clips get cached states, because only their speed is changed;
        /// idle, standing fire and melee are played by name alone.
        /// </summary>
        public void Init(Animation animatedChild) 
        {
            m_runState = animatedChild[m_runAnimation];
            m_runGunDownState = animatedChild[m_runGunDownAnimation];

            m_strafeLeftState = animatedChild[m_strafeLeftAnimation];
            m_strafeRightState = animatedChild[m_strafeRightAnimation];
        }

        public AnimationState m_runState { get; set; }
        public AnimationState m_strafeLeftState { get; set; }
        public AnimationState m_strafeRightState { get; set; }
        public AnimationState m_runGunDownState { get; set; }
    };

    /// <summary>
    /// The values index m_animationSets directly, so TWO_HANDED_GUN selects element 0 and HAND_GUN
    /// selects element 1.
    /// </summary>
    public enum eSetType
    {
        TWO_HANDED_GUN,
        HAND_GUN,
    }

    public Animation m_animatedChild;
    public AnimationSet[] m_animationSets = new AnimationSet[2];

    private AnimationSet m_currentSet;
    private Rigidbody m_rigidBody;
    /// <summary>
    /// A clip plays at normal rate when the matching velocity component equals this factor times
    /// the x scale. With factor 5 and scale 1, a forward speed of 2.5 plays the clip at 0.5.
    /// </summary>
    public float m_runSpeedFactor = 5;
    public float m_strafeSpeedFactor = 5;
    /// <summary>
    /// Starting far in the past means the character begins in the gun-down and idle states rather
    /// than the firing ones.
    /// </summary>
    private float m_timeOfLastShot = -1000;

    void Awake()
    {
        m_rigidBody = rigidbody;

        if (m_animatedChild == null)
        {
            m_animatedChild = gameObject.GetComponentInChildren<Animation>();
        }

        // Both sets are initialised because SetAnimationSet can later switch to either one.
        m_animationSets[0].Init(m_animatedChild);
        m_animationSets[1].Init(m_animatedChild);

        m_currentSet = m_animationSets[0];
    }

    public void SetAnimationSet(eSetType type)
    {
        m_currentSet = m_animationSets[(int)type];
    }

    public void OnFiredGun()
    {
        m_timeOfLastShot = Time.time;
    }

    public void OnMelee()
    {
        Debug.LogWarning("Melee needs implementing");
    }

    public void UpdateAnimation()
    {
        float speed = m_rigidBody.velocity.magnitude;

        float timeSinceLastShot = Time.time - m_timeOfLastShot;

        // Below 0.025 units per second the character counts as standing still.
        if (speed > 0.025f)
        {
            // The velocity is projected onto the facing and right axes. With an unrotated
            // transform, velocity (3,0,4) gives forwardAmount 4 and sideAmount 3.
            float forwardAmount = Vector3.Dot(transform.forward, m_rigidBody.velocity);
            float sideAmount = Vector3.Dot(transform.right, m_rigidBody.velocity);

            if (timeSinceLastShot < 1.0f)
            {
                // Strafing is chosen once sideways speed is more than half the forward speed,
                // about 26.6 degrees off the facing axis. With side 3 and forward 4, 6 > 4, so it
                // strafes.
                if (Mathf.Abs(sideAmount) * 2 > Mathf.Abs(forwardAmount))
                {
                    // strafe
                    if (sideAmount > 0)
                    {
                        float strafeRightSpeed = m_strafeSpeedFactor * transform.localScale.x;
                        m_animatedChild.CrossFade(m_currentSet.m_strafeRightAnimation);
                        m_currentSet.m_strafeRightState.speed = sideAmount / strafeRightSpeed;
                    }
                    else
                    {
                        float strafeLeftSpeed = m_strafeSpeedFactor * transform.localScale.x;
                        m_animatedChild.CrossFade(m_currentSet.m_strafeLeftAnimation);
                        // sideAmount is negative on this branch, so negating it gives a positive
                        // playback speed.
                        m_currentSet.m_strafeLeftState.speed = -sideAmount / strafeLeftSpeed;
                    }
                }
                else
                {
                    // run
                    float runSpeed = m_runSpeedFactor * transform.localScale.x;
                    m_animatedChild.CrossFade(m_currentSet.m_runAnimation);
                    m_currentSet.m_runState.speed = forwardAmount / runSpeed;
                }
            }
            else
            {
                // run
                float runSpeed = m_runSpeedFactor * transform.localScale.x;
                // More than a second after the last shot, every moving direction uses the gun-down
                // run clip, timed by forward speed only.
                m_animatedChild.CrossFade(m_currentSet.m_runGunDownAnimation);
                m_currentSet.m_runGunDownState.speed = forwardAmount / runSpeed;
            }
        }
        else if (timeSinceLastShot < 0.2f)
        {
            // standing fire
            m_animatedChild.CrossFade(m_currentSet.m_standingFire);
        }
        else
        {
            // idle
            m_animatedChild.CrossFade(m_currentSet.m_idle);
        }
    }

}
