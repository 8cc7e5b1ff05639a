/*
 * Fires pooled bullets from the muzzle, with a cooldown. TryShoot places a bullet, plays the
 * muzzle particles and shot sound, then blocks further shots until Update has counted
 * cooldownTimer back down to zero.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    public Transform leftHandPoint, rightHandPoint;

    public Transform muzzlePoint;
    public ParticleSystem muzzleShootPS;

    public Bullet bulletPrefab;

    public float cooldownSec = 1;
    public string shotSound = "";

    private float cooldownTimer = 0f;

    public bool CanShoot => cooldownTimer <= 0f;

    private void Update()
    {
        if (cooldownTimer > 0f)
        {
            cooldownTimer -= Time.deltaTime;
        }
    }

    public void TryShoot()
    {
        if (!CanShoot)
        {
            return;
        }

        Bullet bullet = Pooler.Instance.GetObject(bulletPrefab.gameObject).GetComponent<Bullet>();
        bullet.transform.position = muzzlePoint.position;
        bullet.vector = muzzlePoint.forward.normalized;
        muzzleShootPS.Play();
        // With the default cooldownSec of 1, CanShoot stays false for about one second of frame
        // time.
        cooldownTimer = cooldownSec;

        AudioManager2.main.PlayAudioInWorld(shotSound, AudioType.World, transform.position);
    }

}
