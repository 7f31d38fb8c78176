/*
 * PlayMaker action that shows a tutorial movie. On entry it maps the two fade flags to a fade
 * mask, sets up TutorialMovieDialog and pushes its screen. Each update then finishes the action
 * once the dialog reports it is no longer playing.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace VALVAVIO.PlayMaker
{
	[ActionCategory("VALVAVIO")]
	public class PlayTutorialMovie : FsmStateAction
	{
		public FsmString m_movieID = string.Empty;
		public FsmBool m_fullscreen = false;
		public FsmBool m_fadeMusic = true;
		public FsmBool m_fadeSFX = true;

		public override void OnEnter()
		{
			// Both flags give BOTH, music alone gives MUSIC_ONLY, SFX alone gives SFX_ONLY, and
			// neither gives NEITHER.
			if (m_fadeMusic.Value && m_fadeSFX.Value)
			{
				TutorialMovieDialog.InitScreen(m_movieID.Value, m_fullscreen.Value, PlayerPreferences.eFadeMask.BOTH);
			}
			else if (m_fadeMusic.Value)
			{
				TutorialMovieDialog.InitScreen(m_movieID.Value, m_fullscreen.Value, PlayerPreferences.eFadeMask.MUSIC_ONLY);
			}
			else if (m_fadeSFX.Value)
			{
				TutorialMovieDialog.InitScreen(m_movieID.Value, m_fullscreen.Value, PlayerPreferences.eFadeMask.SFX_ONLY);
			}
			else
			{
				TutorialMovieDialog.InitScreen(m_movieID.Value, m_fullscreen.Value, PlayerPreferences.eFadeMask.NEITHER);
			}

			FEScreenManager.Instance().PushScreen("TutorialMovieDialog");
		}

		public override void OnUpdate()
		{
			if (!TutorialMovieDialog.Instance().IsPlaying())
			{
				Finish();
			}
		}
	}
}
