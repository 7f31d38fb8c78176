using UnityEngine;

//'Missions' have any number of 'objectives', which map internally to a concept in the backend like Weaponized PCs, etc.
//using a tracked object because we allow it to be instantiated multiple times if need be
public class HudWidget_MissionObjective : TrackedObject<HudWidget_MissionObjective>
{
	private UILabel m_objectiveLabel = null;
	private UILabel m_remainingLabel = null;
	
	/// <summary>
	/// The label is looked up lazily, so these setters work on any of several instances whenever
	/// they are called.
	/// </summary>
	public void SetObjective(string objectiveText)
	{
		if(m_objectiveLabel == null)
		{
			m_objectiveLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "CODE_ObjectiveLabel", true);
		}
		m_objectiveLabel.text = objectiveText;
	}
	
	//if total is zero, we assume the caller doesn't want a fraction
	public void SetRemaining(int numRemaining, int total = 0)
	{
		if(m_remainingLabel == null)
		{
			m_remainingLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "CODE_ObjectiveNumber", true);
		}
		
		// With a total, the label reads, for example, "3/10". Otherwise it shows only the
		// remaining count.
		if(total > 0)
		{
			m_remainingLabel.text = numRemaining + "/" + total;
		}
		else
		{
			m_remainingLabel.text = numRemaining.ToString();
		}
	}
}
