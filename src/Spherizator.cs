/*
 * A capture gun: while the primary attack is held it casts a ray from the muzzle, and keeping the
 * ray on one enabled character fills a progress value until that character is put in a pooled
 * SphereCage. The aim hooks keep the aim camera and aim point on the gun root and turn the gun to
 * match the aim camera, while PlayerCamera turns the aim point from look input. Progress lives in
 * timer and currentTarget, and it restarts whenever the ray leaves the target or meets another
 * one.
 */
using UnityEngine;

public class Spherizator : Weapon_Base
{
    public float maxDistance = 10;
    public Transform rootGun;
    public Transform muzzle;
    public LineRenderer laser;
    public LayerMask castMask;
    public UI_HelpWidget progressWidget;
    public float forceMassPerSec = 0.1f;
    public ParticleSystem spherizationProcessPS;
    public SphereCage sphereSagePrefab;

    Quaternion startLocalRotation;
    bool attack;
    Character_Base currentTarget;
    float timer;
    float accumulatedForce;
    AudioTemplate magnetSound;


    void Start()
    {
        progressWidget.gameObject.SetActive(false);
        // The laser's Z scale stands for beam length: 1 + maxDistance when nothing is hit, 1 + hit
        // distance otherwise.
        laser.transform.localScale = Vector3.one + Vector3.forward * maxDistance;
    }

    private void OnDisable()
    {
        attack = false;   
    }

    public override void AimStart(Player player)
    {
        // Saved so AimFinish can return the gun to its rest pose.
        startLocalRotation = rootGun.localRotation;
        player.myCamera.aimCamera.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.rotation = Quaternion.LookRotation(rootGun.forward);
        player.myCamera.AimMode = true;
        progressWidget.myCamera = player.myCamera.camera;
    }

    public override void AimUpdate(Player player)
    {
        player.myCamera.aimCamera.transform.position = rootGun.position;
        player.myCamera.aimPoint.transform.position = rootGun.position;
        // The gun copies the aim camera's rotation each frame, so the muzzle ray follows where the
        // player looks.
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
        // Kept so AttackFinish can stop this sound.
        magnetSound = AudioManager2.main.PlayAudioInWorld("magnet", AudioType.World, transform.position, transform);
    }

    public override void AttackFinish(Player player)
    {
        attack = false;
        progressWidget.gameObject.SetActive(false);
        magnetSound.Stop();
    }

    private void Update()
    {
        if(attack)
        {
            laser.gameObject.SetActive(true);
            if(Physics.Raycast(muzzle.position, muzzle.forward.normalized, out RaycastHit hit, maxDistance, castMask))
            {
                if(hit.collider.gameObject.TryGetComponent<Character_Base>(out Character_Base character))
                {
                    if(character.enabled)
                    {
                        // A new target restarts progress; time starts adding from the next frame.
                        if(character != currentTarget)
                        {
                            currentTarget = character;
                            timer = 0;
                            accumulatedForce = 0;
                            spherizationProcessPS.Play();
                            progressWidget.gameObject.SetActive(true);
                        }
                        else
                        {
                            timer += Time.deltaTime;
                            // Capture needs timer × forceMassPerSec above gravityMass. Example: a
                            // rate of 0.1 per second and a mass of 2 need just over 20 s of steady
                            // aim.
                            if(timer * forceMassPerSec > currentTarget.gravityMass)
                            {
                                var sphere = Pooler.Instance.GetObject(sphereSagePrefab.gameObject).GetComponent<SphereCage>();
                                // SpherizeCharacter disables the character, so the next frame's
                                // hit takes the disabled branch and cannot capture it twice.
                                sphere.SpherizeCharacter(currentTarget);
                                spherizationProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                                progressWidget.gameObject.SetActive(false);
                                currentTarget = null;
                            }
                        }

                        if(currentTarget != null)
                        {
                            // Example: timer 5, rate 0.1 and mass 2 give 0.5 × 100 / 2 = 25, shown
                            // as 25%; the cast to int truncates.
                            progressWidget.Show2(((int)((timer * forceMassPerSec) * 100 / currentTarget.gravityMass)).ToString() + "%");
                        }
                        

                        laser.transform.localScale = Vector3.one + Vector3.forward * hit.distance;
                        progressWidget.transform.position = hit.point;
                    }
                    else
                    {
                        // A disabled character, such as one already in a sphere, drops the target
                        // and blanks the widget.
                        currentTarget = null;
                        spherizationProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                        progressWidget.Show2("");
                    }
                }
                else
                {
                    currentTarget = null;
                    spherizationProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    progressWidget.Show2("");
                }
            }
            else
            {
                currentTarget = null;
                spherizationProcessPS.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                progressWidget.Show2("");
                progressWidget.gameObject.SetActive(false);
                // On a miss the widget is hidden and the beam is drawn at full length.
                laser.transform.localScale = Vector3.one + Vector3.forward * maxDistance;
            }
        }
        else
        {
            laser.gameObject.SetActive(false);
        }
    }
}
