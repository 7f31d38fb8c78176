/*
 * PlayMaker action that asks FlowController to load the main menu and finishes at once.
 */
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
    public class ExitToMainMenuAction : FsmStateAction
    {
        public ExitToMainMenuAction()
        {
		}

       	public override void OnEnter()
		{
            FlowController.Instance().LoadMainMenu();
            Finish();
		}
    }
}
