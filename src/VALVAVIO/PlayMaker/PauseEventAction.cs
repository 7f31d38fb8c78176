/*
 * PlayMaker action that adds or removes a pause request for the FSM's owner object on
 * TimeScaleController and then finishes.
 */
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
	[ActionCategory("GO Flow")]
    public class PauseEventAction : FsmStateAction
    {
        public enum ePauseAction
        {
            ADD_REQUEST, //!< Add a pause request
            REMOVE_REQUEST, //!< Remove a pause request
        };

        public ePauseAction m_action;

        public PauseEventAction()
        {
		}

       	public override void OnEnter()
		{
            // Without a TimeScaleController the action does nothing but still finishes.
            if (TimeScaleController.Instance() != null)
            {
                if (m_action == ePauseAction.ADD_REQUEST)
                {
                    // The request is keyed by the owner, so the REMOVE_REQUEST action must run on
                    // an FSM with the same owner to cancel it.
                    TimeScaleController.Instance().AddPauseRequest(this.Owner, 0.0f);
                }
                else
                {
                    TimeScaleController.Instance().RemovePauseRequest(this.Owner);
                }
            }

            Finish();
		}
    }
}
