/*
 * PlayMaker action that sets the trigger of ShootWithRecoil to m_shoot on entry and finishes at
 * once; the gun keeps firing until another action clears the trigger.
 */
using HutongGames.PlayMaker;

namespace LANDANIX.GlobalOutbreak
{
    [ActionCategory("GlobalOutbreak - Guns")]
    public class SetShootWithRecoil : FsmStateAction
    {
        public bool m_shoot = true;
        
        public override void OnEnter()
        {
            ShootWithRecoil shootController = Owner.GetComponent<ShootWithRecoil>();
            shootController.SetShooting(m_shoot);
            
            Finish();
        }
    }
}
