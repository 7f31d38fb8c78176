/*
 * PlayMaker action that hands the pre-mission flag to SquadInventryScreen.InitScreen on entering
 * its state, then finishes at once so the FSM can continue.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
    [ActionCategory("GO Flow")]
    public class InitSquadInventoryScreen : FsmStateAction
    {
        /// <summary>
        /// Set per action in the FSM; defaults to true.
        /// </summary>
        public bool m_isPreMission = true;

        public override void OnEnter()
        {
            SquadInventryScreen.InitScreen(m_isPreMission);
            Finish();
        }
    }
}
