/*
 * Holds the campaign's starting doomsday days and credits, and serialises each child object under
 * a path pushed with that child's name so their keys stay separate.
 */
using UnityEngine;

public class GlobalOutbreakState : MonoBehaviour
{
	public float m_startDoomsdayDays = 2;
	public int m_startCredits = 100;
	
	void OnSerialise(HashTableSerialiser serialiser)
	{
		foreach( Transform child in transform )
		{
			serialiser.Push(child.name);
			child.SendMessage("OnSerialise", serialiser, SendMessageOptions.DontRequireReceiver);
			serialiser.Pop();
		}
	}

	public void StartCampaign()
	{
		// The second argument is the start days plus the pressure control's maximum, e.g. 2 + max
		// days.
		TimeData.Instance().Init(m_startDoomsdayDays, m_startDoomsdayDays + OutbreakPressureControl.Instance().GetMaxDoomsdayDays());
		PlayerData15.Instance().SetCredits(m_startCredits);
	}
}
