/*
 * PlayMaker action that opens the yes/no dialog with localised text and finishes straight away.
 * The dialog's answer later raises the confirm or cancel event, whose names are set on the action.
 */
using System;
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
    public class ConfirmDialogAction : FsmStateAction
    {
        public String m_textId = string.Empty;
        public String m_confirmEvent = "ON_CONFIRM";
        public String m_cancelEvent = "ON_CANCEL";

       	public override void OnEnter()
		{
            YesNoDialog.InitScreen(Localization.Get(m_textId), OnConfirmed);
            FEScreenManager.Instance().PushScreen( "YesNoDialog" );

            // Finishes without waiting; the result reaches the FSM only through OnConfirmed.
            Finish();
		}

        private void OnConfirmed(bool yes)
        {            
            Fsm.Event(yes ? m_confirmEvent : m_cancelEvent);
        }
    }
}
