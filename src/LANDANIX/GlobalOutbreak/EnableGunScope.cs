/*
 * PlayMaker action that, on entering its state, turns the owner's scope sight on or off if the
 * owner has one, then finishes at once.
 */
using HutongGames.PlayMaker;

namespace LANDANIX.GlobalOutbreak
{
    [ActionCategory("GlobalOutbreak - Guns")]
    public class EnableGunScope : FsmStateAction
    {
		public bool m_enable = true;
        
		public override void OnEnter()
		{
			GunScopeSight scopeSight = Owner.GetComponent<GunScopeSight>();
			if (scopeSight != null)
			{
				scopeSight.SetSightEnabled(m_enable);
			}
			
			Finish();
		}
	}
}
