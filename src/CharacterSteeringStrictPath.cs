/*
 * Fills in a route whenever a steering character cannot see its next waypoint. Once the world
 * grid's simple path data is complete, and while the character has a target and no request is
 * pending, it requests a path to that waypoint. The solution is then put at the start of the
 * steering's waypoints.
 */
using UnityEngine;
using SimpleAI.Navigation;


public class CharacterSteeringStrictPath : MonoBehaviour
{
	CharacterSteering m_steering;
	SimplePathRequester m_pathRequester;

	void Start()
	{
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_pathRequester = gameObject.AddComponent<SimplePathRequester>();
	}

	void Update()
	{
		if (!WorldGrid.Instance().IsSimplePathComplete())
		{
			return;
		}

		if (m_steering.HasTarget() && !m_pathRequester.IsRequestActive())
		{
			if (!m_steering.CanSeeNextWayPoint())
			{
				m_pathRequester.RequestPath(transform.position, 
					m_steering.GetNextWayPointPosition(),
					OnPathAgentRequestSucceeded, 
					OnPathAgentRequestFailed);
			}
		}
	}

	public void OnPathAgentRequestSucceeded(IPathTerrain terrain, IPathRequestQuery request)
	{
		Vector3[] solution = request.GetSolutionPath(terrain);

		m_steering.AddWayPointsToStart(solution);
	}

	public void OnPathAgentRequestFailed()
	{
		Debug.LogWarning("Civilian cant find a path, he's probably close too a wall or something gay like that - " + this.name);
	}
}
