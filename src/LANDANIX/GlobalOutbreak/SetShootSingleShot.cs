/*
 * PlayMaker action that, on entry, queues one ShootSingleShot volley or cancels a pending one,
 * depending on m_shoot, then finishes at once; the firing itself happens in the Update of
 * ShootSingleShot.
 */
using HutongGames.PlayMaker;


namespace LANDANIX.GlobalOutbreak
{
    [ActionCategory("GlobalOutbreak - Guns")]
    public class SetShootSingleShot : FsmStateAction
    {
		public bool m_shoot = true;
	
		public override void OnEnter()
		{
            ShootSingleShot shootController = Owner.GetComponent<ShootSingleShot>();
            if (m_shoot)
            {
                shootController.Shoot();
            }
            else
            {
                shootController.CancelShot();
            }

			Finish();
		}
	}
}
