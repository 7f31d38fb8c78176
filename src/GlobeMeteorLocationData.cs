/*
 * Sits beside a GlobeLocationData on a meteor site and records whether the meteor was destroyed,
 * in which order and when. It fades its activity out over TIME_ACTIVE after destruction and saves
 * that state under a section named by its id.
 */
using UnityEngine;

public class GlobeMeteorLocationData : MonoBehaviour
{
	private const float TIME_ACTIVE = 4.0f * 60.0f * 60.0f;
	private const float TIME_ACTIVE_RECIP = 1.0f / TIME_ACTIVE;
	
	private GlobeLocationData m_location;
	private int m_id = -1;
	
	/// <summary>
	/// -1 means not destroyed; IsDestroyed checks for a value of 0 or more.
	/// </summary>
	private int m_destroyOrder = -1;
	private float m_timeDestroyed = -1.0f;
	
	private void Awake()
	{
		m_location = gameObject.GetComponent<GlobeLocationData>();
	}

	public void Init( int id )
	{
		m_id = id;
	}
	
	public int GetMeteorID()
	{
		return m_id;
	}
	
	public Quaternion GetCoords()
	{
		return m_location.GetCoords();
	}
	
	public bool IsDestroyed()
	{
		return m_destroyOrder >= 0;
	}
	
	public int GetDestoyedOrder()
	{
		return m_destroyOrder;
	}
	
	/// <summary>
	/// Activity falls linearly from 1 to 0 over 14400 time units: 7200 after destruction gives 1 -
	/// 0.5 = 0.5, and anything past 14400 gives 0.
	/// </summary>
	public float GetActivity()
	{
		return 1.0f - Mathf.Clamp01( ( TimeData.Instance().GetTimePassed() - m_timeDestroyed ) * TIME_ACTIVE_RECIP );
	}
	
	public void DestroyMeteor( int destoryOrder )
	{
		m_destroyOrder = destoryOrder;
		m_timeDestroyed = TimeData.Instance().GetTimePassed();
		
		SigslotController.SendSignal( "OnMeteorDestroyed", this );
	}
	
	public void Reset()
	{
		m_destroyOrder = -1;
		m_timeDestroyed = -1.0f;
	}
		
	public void Serialise( HashTableSerialiser profile )
	{
		if( profile.Push( m_id.ToString() ) )
		{
			profile.Serialise( "m_destroyOrder", ref m_destroyOrder );
			profile.Serialise( "m_timeDestroyed", ref m_timeDestroyed );
			if( profile.IsReading() )
			{
				int dummy = -1;
				// The saved id goes into a throwaway, so the id set by Init is kept.
				profile.Serialise( "m_id", ref dummy );
			}
			else
			{
				profile.Serialise( "m_id", ref m_id );
			}
		}
		profile.Pop();
	}
}
