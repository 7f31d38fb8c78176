/*
 * A PlayMaker action that, on entering its state, has the MusicManager singleton switch to the
 * music chosen by m_action: mission success, mission failure or the high-intensity front end. It
 * then finishes immediately.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
	[ActionCategory( "GO Audio" )]
	public class PlayMusic : FsmStateAction
	{
		public enum eAction
		{	
			MISSION_SUCCESS,
			MISSION_FAILED,
			FRONTEND_HIGH_INTENSITY,
		}

		/// <summary>
		/// Defaults to mission success; any value outside the three cases plays nothing and still
		/// finishes.
		/// </summary>
		public eAction m_action = eAction.MISSION_SUCCESS;

		// Code that runs on entering the state.
		public override void OnEnter()
		{
			switch( m_action )
			{
				case ( eAction.MISSION_SUCCESS ):
					MusicManager.Instance().OnSuccessfullMission();
					break;
				case ( eAction.MISSION_FAILED ):
					MusicManager.Instance().OnFailedMission();
					break;
				case ( eAction.FRONTEND_HIGH_INTENSITY ):
					MusicManager.Instance().OnFrontEndHighIntensity();
					break;
			}
			Finish();
		}
	}
}
