/*
 * PlayMaker action that looks up localisationId through Localization.Get, writes the text into
 * storeResult and finishes in the same OnEnter call.
 */
using System;
using HutongGames.PlayMaker;

namespace LANDANIX
{
	/// <summary>
	/// Gets the requested Localised String.
	/// </summary>
	[ActionCategory("String")]
	public class GetLocalisedString : HutongGames.PlayMaker.FsmStateAction
	{
		[RequiredField]
		public HutongGames.PlayMaker.FsmString localisationId;

		[UIHint(HutongGames.PlayMaker.UIHint.Variable)]
	    [RequiredField]
		public HutongGames.PlayMaker.FsmString storeResult;

		public override void OnEnter()
		{
			storeResult.Value = Localization.Get(localisationId.Value);
			Finish();
		}
	}
}
