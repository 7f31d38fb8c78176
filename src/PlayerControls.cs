using System.Collections.Generic;
using UnityEngine;

public delegate float BidForScreenTouchCallback(Vector2 screenPosition);
public delegate void BeginScreenTouchCallback(Vector2 screenPosition);
public delegate void UpdateScreenTouchCallback(Vector2 screenPosition);
public delegate void EndScreenTouchCallback(Vector2 screenPosition);

/// <summary>
/// What the player asks of the squad this frame, written by the input components; and the screen
/// touches: each new touch goes to the registered actor with the highest bid (a negative bid
/// declines), which then gets its updates and its end.
/// </summary>
public class PlayerControls : MonoBehaviour
{
	class Actor
	{
		public BidForScreenTouchCallback m_bid;
		public BeginScreenTouchCallback m_begin;
		public UpdateScreenTouchCallback m_update;
		public EndScreenTouchCallback m_end;
	}

	static PlayerControls g_instance = null;

	public bool m_ignorePlayerInput = false;
	public Vector3 m_moveTarget = Vector3.zero;
	public bool m_action = false;
	public bool m_wantsToShoot = false;
	public bool m_cancelShooting = false;
	public Vector3 m_shootTargetPosition = Vector3.zero;

	List<Actor> m_actors = new List<Actor>();
	/// <summary>
	/// The actor that owns each touch in progress, by touch id.
	/// </summary>
	Dictionary<int, Actor> m_touches = new Dictionary<int, Actor>();

	public static PlayerControls Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void AddActor(BidForScreenTouchCallback bid, BeginScreenTouchCallback begin, UpdateScreenTouchCallback update, EndScreenTouchCallback end)
	{
		Actor actor = new Actor();
		actor.m_bid = bid;
		actor.m_begin = begin;
		actor.m_update = update;
		actor.m_end = end;
		m_actors.Add(actor);
	}

	/// <summary>
	/// Matches the callbacks by delegate equality; touches the actor owns are dropped without an
	/// end call.
	/// </summary>
	public void RemoveActor(BidForScreenTouchCallback bid, BeginScreenTouchCallback begin, UpdateScreenTouchCallback update, EndScreenTouchCallback end)
	{
		Actor actor = m_actors.Find(a => a.m_bid == bid && a.m_begin == begin && a.m_update == update && a.m_end == end);
		if (actor == null)
		{
			return;
		}
		m_actors.Remove(actor);
		foreach (int touchId in new List<int>(m_touches.Keys))
		{
			if (m_touches[touchId] == actor)
			{
				m_touches.Remove(touchId);
			}
		}
	}

	public void BeginTouch(int touchId, Vector2 screenPosition)
	{
		Actor best = null;
		float bestBid = 0.0f;
		foreach (Actor actor in m_actors.ToArray())
		{
			float bid = actor.m_bid(screenPosition);
			if (bid >= 0.0f && (best == null || bid > bestBid))
			{
				best = actor;
				bestBid = bid;
			}
		}
		m_touches.Remove(touchId);
		if (best != null)
		{
			m_touches[touchId] = best;
			best.m_begin(screenPosition);
		}
	}

	public void UpdateTouch(int touchId, Vector2 screenPosition)
	{
		Actor actor;
		if (m_touches.TryGetValue(touchId, out actor))
		{
			actor.m_update(screenPosition);
		}
	}

	public void EndTouch(int touchId, Vector2 screenPosition)
	{
		Actor actor;
		if (m_touches.TryGetValue(touchId, out actor))
		{
			m_touches.Remove(touchId);
			actor.m_end(screenPosition);
		}
	}

	/// <summary>
	/// True while an actor owns the touch, so the player's own input leaves it alone.
	/// </summary>
	public bool IsTouchUsed(int touchId)
	{
		return m_touches.ContainsKey(touchId);
	}
}
