/*
 * Decides whether to show the starter pack or a numbered special offer. Offer contents, the offer
 * ID and the mission threshold are tweak values read and written under the SpecialOfferData path.
 * The player's last seen ID and starter-pack flag are saved through OnSerialise, while the
 * per-session shown flag is not saved.
 */
using System;
using UnityEngine;

public class SpecialOfferData : MonoBehaviour
{
	[Serializable]
	public class OfferDetails
	{
		public int m_gold = 1;

		public int m_credits = 2;

		public int m_rp = 1;
	}

	private static SpecialOfferData g_instance = null;

	public int m_offerId;

	private int m_lastSeenId;

	private bool m_givenStarterPack;

	private bool m_shownOfferThisSession;

	public OfferDetails m_starterPack = new OfferDetails();

	public OfferDetails m_offerPack = new OfferDetails();

	public int m_missionsToShowStarterPack = 10;

	public static SpecialOfferData Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnSaveTweaks( SaveProfileUtil profile )
	{
		profile.PushPath( "SpecialOfferData" );
		profile.SerialiseValue<OfferDetails>( "m_starterPack", ref m_starterPack );
		profile.SerialiseValue<OfferDetails>( "m_offerPack", ref m_offerPack );
		profile.SerialiseValue<int>( "m_offerId", ref m_offerId );
		profile.SerialiseValue<int>( "m_missionsToShowStarterPack", ref m_missionsToShowStarterPack );
		profile.PopPath();
	}

	private void OnLoadTweaks( LoadProfileUtil profile )
	{
		profile.PushPath( "SpecialOfferData" );
		profile.SerialiseValue<OfferDetails>( "m_starterPack", ref m_starterPack );
		profile.SerialiseValue<OfferDetails>( "m_offerPack", ref m_offerPack );
		profile.SerialiseValue<int>( "m_offerId", ref m_offerId );
		profile.SerialiseValue<int>( "m_missionsToShowStarterPack", ref m_missionsToShowStarterPack );
		profile.PopPath();
	}

	private void OnSerialise( HashTableSerialiser profile )
	{
		profile.Serialise( "m_lastSeenId", ref m_lastSeenId );
		profile.Serialise( "m_givenStarterPack", ref m_givenStarterPack );
	}

	public void DisableStarterPack()
	{
		m_givenStarterPack = true;
	}

	public bool IsOfferWaiting()
	{
		// A pending starter pack always counts as waiting. Otherwise an offer waits when its ID is
		// positive, differs from the last seen one, and none has been shown this session. Example:
		// offer 3, last seen 0 and starter given gives true; accepting stores 3, so the result
		// stays false until m_offerId changes.
		return ( m_lastSeenId != m_offerId && m_offerId > 0 && !m_shownOfferThisSession ) || !m_givenStarterPack;
	}

	public void OfferRejected()
	{
		// The first answer, either way, uses up the starter pack; later answers record the offer
		// ID instead.
		if( !m_givenStarterPack )
		{
			m_givenStarterPack = true;
		}
		else
		{
			m_lastSeenId = m_offerId;
		}
		m_shownOfferThisSession = true;
		// The ID goes into the shared analytics parameter dictionary before LogEvent is called
		// with null.
		AnalyticsTracker.Instance().GetParamsDictionary().Add( "ID", string.Empty + m_offerId );
		AnalyticsTracker.Instance().LogEvent( "Special Offer Rejected", null );
	}

	public OfferDetails GetOfferDetails()
	{
		if( IsStarterPack() )
		{
			return m_starterPack;
		}
		return m_offerPack;
	}

	public bool IsStarterPack()
	{
		return !m_givenStarterPack;
	}

	public void OfferAccepted()
	{
		m_shownOfferThisSession = true;
		if( !m_givenStarterPack )
		{
			m_givenStarterPack = true;
		}
		else
		{
			m_lastSeenId = m_offerId;
		}
		AnalyticsTracker.Instance().GetParamsDictionary().Add( "ID", string.Empty + m_offerId );
		AnalyticsTracker.Instance().LogEvent( "Special Offer Accepted", null );
	}
}
