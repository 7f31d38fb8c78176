using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleAI.Navigation;

/// <summary>
/// Moves one squad soldier along a waypoint list. It takes a straight line when a sphere cast finds
/// the way clear and requests a path otherwise. It also turns the body toward the shooting target,
/// the melee direction or the velocity.
/// </summary>
[RequireComponent(typeof(Player))]
class LocalPlayerMovement : MonoBehaviour
{
    PlayerState m_playerState;

    WaypointMarker m_wayPointMarker;

    SimplePathRequester m_pathRequester;

    public float m_runSpeed = 5;

    List<Vector3> m_wayPoints = new List<Vector3>(128);

    /// <summary>
    /// Time until which the soldier keeps facing his shooting target instead of his run direction.
    /// Each aim or shoot request pushes it one second past the current time.
    /// </summary>
    float m_timeToLookInRunDirection = -1;

    Ray m_ray = new Ray();

    // Set in update when we have a target position then
    // compared to the new target to determine when we
    // need to change direction, or if we can move directly
    // to the target.
    Vector3 m_lastTargetDirection = Vector3.forward;
    Vector3 m_lastTargetPosition = Vector3.zero;

    /// <summary>
    /// LOST means a path request is outstanding or being followed. While LOST, small target moves
    /// are ignored and only a jump of more than 20 units triggers a new request.
    /// </summary>
    enum eState { MOVING, LOST };

    eState m_state;

    bool[] m_roomsVisited = null;

    void Awake()
    {
        m_playerState = this.gameObject.GetComponent<PlayerState>();
        m_wayPointMarker = this.gameObject.GetComponent<WaypointMarker>();
        m_pathRequester = this.gameObject.GetComponent<SimplePathRequester>();
    }

    /// <summary>
    /// Waits until the world grid exists and is ready, because the visited-room array is sized from
    /// its block count. Until then m_roomsVisited stays null and room tracking is skipped.
    /// </summary>
    IEnumerator Start()
    {
        while (WorldGrid.Instance() == null ||
                !WorldGrid.Instance().IsReady())
            yield return 0;

        m_roomsVisited = new bool[WorldGrid.Instance().GetNumBlocks()];
        for (int i = 0; i < m_roomsVisited.Length; i++)
        {
            m_roomsVisited[i] = false;
        }
    }

    void OnEnable()
    {
        m_wayPoints.Clear();
        // Starting from the current position means no target change is seen on the first frame
        // after enabling.
        m_lastTargetPosition = this.transform.position;
    }

    void OnDisable()
    {
        m_wayPoints.Clear();
    }
    
    void Update()
    {
        if (WorldGrid.Instance() == null)
            return;

        // If the player is shooting, wants to shoot, or wants to
        // aim, then give him some time to stand still and look
        // toward hist shooting target.
        if (m_playerState.IsWantingToShoot() ||
            m_playerState.IsWantingToAim())
        {
            m_timeToLookInRunDirection = Time.time + 1;
        }

        // Melee attacking always has highest priority
        if (m_playerState.m_isActuallyPerformingMelee)
        {
            m_playerState.m_lookDirection = m_playerState.m_actualMeleeDirection;
        }
        else if (Time.time < m_timeToLookInRunDirection)
        {
            Vector3 toTarget = m_playerState.m_desiredShootingTarget - m_playerState.transform.position;
            toTarget.y = 0;
            if (toTarget.sqrMagnitude > float.Epsilon)
            {
                m_playerState.m_lookDirection = toTarget.normalized;
            }
        }
        else
        {
            Vector3 velocityDir = m_playerState.rigidbody.velocity;

            velocityDir.y = 0;
            // Only speeds above 0.5 set the facing, so a soldier drifting to a stop keeps his last
            // heading.
            if (velocityDir.sqrMagnitude > (0.5f * 0.5f))
            {
                m_playerState.m_lookDirection = velocityDir.normalized;
            }
        }

        // Do Pathing ahead
        if (m_state == eState.LOST)
        {
            if (m_wayPoints.Count == 0)
            {
                m_state = eState.MOVING;
            }
            else if ((m_playerState.m_targetMovePosition - m_lastTargetPosition).sqrMagnitude > (20 * 20))
            {
                if (RequestPath(m_playerState.m_targetMovePosition))
                {
                    m_lastTargetPosition = m_playerState.m_targetMovePosition;
                }
            }
        }

        if (m_state != eState.LOST)
        {

            Vector3 toTarget = m_playerState.m_targetMovePosition - this.transform.position;
            if (toTarget == Vector3.zero)
            {
                // No target, so no path.
                m_wayPoints.Clear();
                m_lastTargetPosition = m_playerState.m_targetMovePosition;
                m_lastTargetDirection = Vector3.zero;
            }
            else if ((m_playerState.m_targetMovePosition - m_lastTargetPosition).sqrMagnitude > (0.1f))
            {
                m_wayPoints.Clear();

                m_ray.origin = this.transform.position;
                m_ray.direction = toTarget;
                // The ray direction is normalized, so this dot product is the full distance to the
                // target.
                float toTargetDistance = Vector3.Dot(m_ray.direction, toTarget);

                // If there is no collision, then assume there are no obstacles,
                // so go directly to directly to your target, then update
                // the pathing immediately.
                if (Physics.SphereCast(m_ray, 0.25f, toTargetDistance, LayerManager.m_playerMovementLayers))
                {
                    // If there is a (convex shape-y) hull between me and my target
                    // then figure the path.
                    if (RequestPath(m_playerState.m_targetMovePosition) && (LocalPlayer.Instance().gameObject != this.gameObject))
                    {
                        m_state = eState.LOST;
                    }
                }
                else
                {
                    m_state = eState.MOVING;
                    m_wayPointMarker.AddMarker(m_playerState.m_targetMovePosition);
                    m_wayPoints.Add(m_playerState.m_targetMovePosition);

                    // Cancel any active pathings
                    m_pathRequester.CancelActiveRequest();
                }

                // Since we have a new target, update the track variables
                m_lastTargetPosition = m_playerState.m_targetMovePosition;
                // A zero direction turns off the overshoot test below until the soldier has moved
                // toward the new waypoint once.
                m_lastTargetDirection = Vector3.zero;
            }
        }

        // Update the sphere cast each frame
        if (m_wayPoints.Count > 1)
        {
            m_ray.origin = this.transform.position;
            Vector3 toTarget = m_wayPoints[1] - this.transform.position;
            m_ray.direction = toTarget;
            float toTargetDistance = Vector3.Dot(m_ray.direction, toTarget);

            // If I find my second target in my field of view, then head
            // straight for that and clear the way point stack.
            if (!Physics.SphereCast(m_ray, 0.45f, toTargetDistance, LayerManager.m_playerMovementLayers))
            {
                m_wayPoints.RemoveAt(0);
            }
        }

        if (m_wayPoints.Count > 0 && !m_playerState.m_isActuallyPerformingMelee)
        {
            Vector3 toTarget = m_wayPoints[0] - this.transform.position;

            if (toTarget.sqrMagnitude < (0.1f) ||
                (Vector3.Dot(m_lastTargetDirection, toTarget) < 0))
            {
                m_wayPoints.RemoveAt(0);
                m_lastTargetDirection = Vector3.zero;

                if (m_wayPoints.Count == 0)
                {
                    m_wayPointMarker.SetMoving(false);
                    return;
                }

                toTarget = m_wayPoints[0] - this.transform.position;
            }

            if (toTarget.sqrMagnitude > 0.05f)
            {
                Vector3 toTargetNormalized = toTarget.normalized;

                // How forward are we going?
                float fSpeed = 0.5f * (Vector3.Dot(toTargetNormalized, transform.forward) + 1);

                // Drop off the slowdown
                fSpeed = 0.5f + (0.5f * fSpeed);

                // If the player is wanting to shoot or wanting to aim, slow him down.
                if (LocalPlayer.Instance() != null)
                {
                    PlayerState thisState = LocalPlayer.Instance().GetState();

                    if (thisState.IsWantingToAim())
                    {
                        fSpeed = Mathf.Min(fSpeed, 0.4f);
                    }
                    else if (thisState.IsWantingToShoot())
                    {
                        fSpeed = Mathf.Min(fSpeed, 0.7f);
                    }
                }

                Vector3 targetVelocity = toTargetNormalized * (m_runSpeed * fSpeed);

                // Halfway blending each frame smooths out changes in direction.
                this.rigidbody.velocity = Vector3.Lerp(this.rigidbody.velocity, targetVelocity, 0.5f);

                m_lastTargetDirection = toTargetNormalized;
            }
        }
        else
        {
            // With no waypoint, velocity decays by 30% per frame instead of stopping dead.
            this.rigidbody.velocity = this.rigidbody.velocity * 0.7f;
        }

        this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.LookRotation(m_playerState.m_lookDirection), 15 * Time.deltaTime);

        // Update the rooms that I've visited.
        if (m_roomsVisited != null)
        {
            // Only the upper bound is checked here. The index returned by GetRoomIndex is assumed
            // to be non-negative.
            int myBlock = WorldGrid.Instance().GetRoomIndex(this.transform.position);
            if (myBlock < m_roomsVisited.Length)
            {
                m_roomsVisited[myBlock] = true;
            }
        }
    }

    public bool RequestPath(Vector3 targetPosition)
    {
        // A target outside every room is refused without asking the path requester.
        if (!WorldGrid.Instance().IsPositionInARoom(targetPosition))
        {
            return false;
        }
        return m_pathRequester.RequestPath(
            this.transform.position,
            targetPosition,
            OnPathAgentRequestSucceeded,
            OnPathAgentRequestFailed);
    }

    public bool HasPath()
    {
        return (m_wayPoints.Count > 0 || m_pathRequester.IsRequestActive());
    }

    public bool HasVisitedRoom(int i)
    {
        if (m_roomsVisited == null ||
            i >= m_roomsVisited.Length ||
            i < 0)
        {
            return false;
        }

        return m_roomsVisited[i];
    }

    public void OnPathAgentRequestSucceeded(IPathTerrain terrain, IPathRequestQuery request)
    {
        // The solution path fills m_wayPoints by reference. The marker goes on its last point,
        // which assumes the path has at least one point.
        request.GetSolutionPath(terrain, ref m_wayPoints, false);
        m_wayPointMarker.AddMarker(m_wayPoints[m_wayPoints.Count - 1]);
    }

    public void OnPathAgentRequestFailed()
    {
        m_wayPoints.Clear();
        m_wayPointMarker.SetMoving(false);
        m_state = eState.MOVING;
    }
}
