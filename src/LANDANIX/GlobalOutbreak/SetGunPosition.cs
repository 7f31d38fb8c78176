/*
 * PlayMaker action that writes m_setUp into the gun-up request of the owner's SoldierGunState on
 * entry and finishes immediately; the owner must carry that component.
 */
using HutongGames.PlayMaker;

namespace LANDANIX.GlobalOutbreak
{
    [ActionCategory("GlobalOutbreak - Guns")]
    public class SetGunPosition : FsmStateAction
    {
        public bool m_setUp = true;
        
        public override void OnEnter()
        {
            SoldierGunState gunState = Owner.GetComponent<SoldierGunState>();
            gunState.m_wantsGunUp = m_setUp;
            
            Finish();
        }
    }
}
