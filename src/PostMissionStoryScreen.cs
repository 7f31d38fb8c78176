/*
 * Marks the tutorial as played on Start. On Escape or a skip click, it tells the game state
 * controller to start the meta-game tutorial, then loads the front end.
 */
using UnityEngine;

public class PostMissionStoryScreen : MonoBehaviour
{
	private void Start()
	{
		PettyData.Instance().m_playedThroughTutorial = true;
	}
	
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Finished();
		}
	}

	private void OnSkipClicked()
	{
		Finished();
	}
	
	public void Finished()
	{
		GameStateDataController.Instance().BroadcastMessage("OnStartMetaGameTutorial");

		// Now load frontend
		FlowController.Instance().LoadFrontEnd();
	}
}
