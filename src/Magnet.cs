/*
 * A player weapon that, while either attack is held, casts a ray from the muzzle each frame and
 * pulls the first rigidbody it hits toward the gun, or pushes it away for the second attack. A
 * newly hit body becomes currentTarget and is moved from the next frame on while it stays under
 * the ray. The beam effect is stretched to the hit distance, or to maxDistance when nothing is
 * hit. While aiming, the player's camera sits at the gun and the gun follows the camera's
 * rotation; the gun's local rotation is put back when aiming ends.
 */
using UnityEngine;

public class Magnet : Weapon_Base
{
    [Space]
    public float maxDistance = 10;
    public float forceMassPerSec = 0.1f;
    public Transform rootGun;
    public Transform muzzle;
    public ParticleSystem magnetRay;
    /// <summary>
    /// Sign of the force: AttackStart sets +1 to pull, and Attack1Start sets -1 to push.
    /// </summary>
    float forceMultiplier = 1;

    public LayerMask castMask;
    public ParticleSystem magnetProcessPS;
    /// <summary>
    /// Kept from AimStart so that AimFinish can put the gun back.
    /// </summary>
    Quaternion startLocalRotation;

    bool attack;

    public Rigidbody currentTarget;

    AudioTemplate magnetSound;

    void Start()
    {
        // The beam effect is stretched to full range: with the default 10, its z scale is 11 and
        // its start lifetime is 10.
        magnetRay.transform.localScale = Vector3.one + Vector3.forward * maxDistance;
        magnetRay.startLifetime = maxDistance;
    }
    void OnDisable()
    {
        // Once the weapon is enabled again, Update takes the non-attack branch, hiding the beam
        // and dropping the target instead of pulling.
        attack = false;
    }

    public override void AimStart(Player player)
    {
        startLocalRotation = rootGun.localRotation;

        player.myCamera.aimCamera.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.rotation = Quaternion.LookRotation(rootGun.forward);
        player.myCamera.AimMode = true;
    }
    public override void AimUpdate(Player player)
    {
        player.myCamera.aimCamera.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.position = rootGun.position;
        rootGun.rotation = player.myCamera.aimCamera.transform.rotation;
    }
    public override void AimFinish(Player player)
    {
        player.myCamera.AimMode = false;

        rootGun.localRotation = startLocalRotation;
    }

    public override void AttackStart(Player player)
    {
        attack = true;
        forceMultiplier = 1;
        magnetRay.gameObject.SetActive(true);

        // The sound is kept so that the finish call can stop it.
        magnetSound = AudioManager2.main.PlayAudioInWorld("magnet", AudioType.World, transform.position, transform);
    }
    public override void AttackFinish(Player player)
    {
        attack = false;
        magnetSound.Stop();

        magnetRay.gameObject.SetActive(false);
        magnetRay.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public override void Attack1Start(Player player)
    {
        attack = true;
        forceMultiplier = -1;
        magnetRay.gameObject.SetActive(true);

        magnetSound = AudioManager2.main.PlayAudioInWorld("magnet", AudioType.World, transform.position, transform);
    }
    public override void Attack1Finish(Player player)
    {
        attack = false;
        magnetSound.Stop();

        magnetRay.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        magnetRay.gameObject.SetActive(false);
    }

    void Update()
    {
        if (attack)
        {
            if (Physics.Raycast(muzzle.position, muzzle.forward.normalized, out RaycastHit hit, maxDistance, castMask))
            {
                if (hit.collider.gameObject.TryGetComponent(out Rigidbody rb))
                {

                    // A body hit for the first time only becomes the target; force starts on the
                    // next frame it is hit again.
                    if (rb != currentTarget)
                    {
                        currentTarget = rb;
                        magnetProcessPS.Play();
                    }
                    else
                    {
                        // The direction is the offset to the gun with its vertical part counted
                        // twice, then normalized. Scaling by mass gives every body the same speed
                        // change, 11 times deltaTime per frame. For example, a body of mass 2 at
                        // 60 frames per second gets an impulse of about 0.37 and changes speed by
                        // about 0.18 units per second that frame.
                        currentTarget.AddForce(forceMultiplier * (transform.position - currentTarget.position + Vector3.up * (transform.position.y - currentTarget.transform.position.y)).normalized * currentTarget.mass * Time.deltaTime * 11, ForceMode.Impulse);
                    }

                    // The beam is shortened to end on the hit body.
                    magnetRay.transform.localScale = Vector3.one + Vector3.forward * hit.distance;
                    magnetRay.startLifetime = hit.distance;
                }
                else
                {
                    // Hitting something without a rigidbody releases the target and stops the hold
                    // effect.
                    currentTarget = null;
                    magnetProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                }

                // The effect shows only on a body the magnet holds.
                if (currentTarget != null)
                {
                    magnetProcessPS.Play();
                }
                // The hold effect is moved to the hit point.
                magnetProcessPS.gameObject.transform.position = hit.point;
            }
            else
            {
                // Nothing in range: release the target and restore the full-length beam.
                currentTarget = null;

                magnetRay.transform.localScale = Vector3.one + Vector3.forward * maxDistance;
                magnetRay.startLifetime = maxDistance;

                magnetProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
        else
        {
            // Not attacking: the target is released, and the beam and hold effect are kept off
            // every frame.
            currentTarget = null;
            magnetRay.gameObject.SetActive(false);

            magnetProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
