/*
 * In LateUpdate, after every Update of the frame, places the helicopter and location selection
 * markers in "Upper" or "Lower" states so their visuals do not overlap. When the helicopter is at
 * the selected location, both go Lower. Otherwise the code acts only when the helicopter marker
 * lies to the right and any of their bounds intersect. It first lowers whichever marker is lower
 * on screen, and raises the other only if they still overlap. The markers are fetched once in
 * Start, so both instances must exist by then.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreventSelectionMarkersFromOverlapping : MonoBehaviour
{
	HelicopterSelectionMarker m_helicopterMarker;
	LocationSelectionMarker m_locationMarker;
	
	void Start()
	{
		m_helicopterMarker = HelicopterSelectionMarker.Instance();
		m_locationMarker = LocationSelectionMarker.Instance();
	}
	
	void LateUpdate()
	{
		// Nothing changes unless both markers have a selection.
		if(!m_helicopterMarker.HasSelection() || !m_locationMarker.HasSelection())
		{
			return;
		}
		
		if(m_helicopterMarker.GetCurrentHelicopter().GetLocationID() == m_locationMarker.GetCurrentLocation().GetID() && m_helicopterMarker.GetCurrentHelicopter().IsAtLocation())
		{
			m_helicopterMarker.SetState("Lower");
			m_locationMarker.SetState("Lower");
			return;
		}
		
		// Only the case where the helicopter marker lies to the right of the location marker in
		// world x is handled.
		if(m_helicopterMarker.transform.position.x <= m_locationMarker.transform.position.x)
		{
			return;
		}
		
		if(!AreMarkersIntersecting())
		{
			return;
		}
		
		// When the helicopter is higher, the location marker is the one tried lower first.
		if(m_helicopterMarker.transform.position.y > m_locationMarker.transform.position.y)
		{
			if(!m_locationMarker.IsState("Lower"))
			{
				m_locationMarker.SetState("Lower");
				// Raises the helicopter only if the re-check still reports overlap after lowering
				// the location marker.
				if(AreMarkersIntersecting())
				{
					m_helicopterMarker.SetState("Upper");
				}
			}
			else
			{
				// The location marker is already lower and they still overlap, so the helicopter
				// goes up.
				m_helicopterMarker.SetState("Upper");
			}
		}
		else
		{
			if(!m_helicopterMarker.IsState("Lower"))
			{
				m_helicopterMarker.SetState("Lower");
				if(AreMarkersIntersecting())
				{
					m_locationMarker.SetState("Upper");
				}
			}
			else
			{
				m_locationMarker.SetState("Upper");
			}
		}
	}
	
	bool AreMarkersIntersecting()
	{
		// Any single pair of intersecting bounds counts as overlap. An empty list on either side
		// gives false.
		List<Bounds> helicopterBoundsList = m_helicopterMarker.GetVisualBounds();
		List<Bounds> locationBoundsList = m_locationMarker.GetVisualBounds();
		
		foreach(Bounds helicopterBounds in helicopterBoundsList)
		{
			if(locationBoundsList.FindIndex((Bounds a) => { return a.Intersects(helicopterBounds); } ) != -1)
			{
				return true;
			}
		}
		return false;
	}
}
