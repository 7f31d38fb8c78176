/*
 * PlayMaker action that tells FrontEndStateController to start the mission and finishes at once.
 */
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
	[ActionCategory("GO Flow")]
    public class StartMission : FsmStateAction
    {
        public StartMission()
        {
		}

       	public override void OnEnter()
		{
            FrontEndStateController.Instance().StartMission();
            Finish();
		}
    }
}
