/*
 * Drives a Gun from the player's aim and attack calls. While aiming, the aim camera and aim point
 * are kept at the gun and the gun turns with the aim camera. AimFinish restores the local rotation
 * saved by AimStart, so each AimFinish needs an AimStart before it.
 */
using UnityEngine;

public class AlienGun : Weapon_Base
{
    public Gun gun;
    Quaternion startLocalRotation;

    public override void AimStart(Player player)
    {
        startLocalRotation = gun.transform.localRotation;
        player.myCamera.aimCamera.transform.position = gun.transform.position;
        player.myCamera.aimPoint.transform.position = gun.transform.position;
        player.myCamera.aimPoint.transform.rotation = Quaternion.LookRotation(gun.transform.forward);
        player.myCamera.AimMode = true;
    }
    public override void AimUpdate(Player player)
    {
        player.myCamera.aimCamera.transform.position = gun.transform.position;
        player.myCamera.aimPoint.transform.position = gun.transform.position;
        gun.transform.rotation = player.myCamera.aimCamera.transform.rotation;
    }

    public override void AimFinish(Player player)
    {
        player.myCamera.AimMode = false;
        gun.transform.localRotation = startLocalRotation;
    }

    public override void AttackStart(Player player)
    {
        gun.TryShoot();
    }
}
