/*
 * Runs a character as three step lists built in InitBehaviour: a passive routine that walks to the
 * TV, sits, sleeps, walks to the fridge and eats before starting over; a chase that alternates
 * shooting and running at a target; and a noise check that walks to the nearest noise and turns
 * around. Update hands the list held in current_behaviour to Process every frame while the
 * character lives. Alert and NoiseAlert reset a list and switch to it from outside, and
 * ChaseFinish and look_around switch back to the passive routine. The steps share timer, hit,
 * currentTarget and noises. Start must run before Update, since the lists are empty and
 * current_behaviour is null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Nicoplv.Characters;

public class Human : Character_Base
{
    /// <summary>
    /// Range of every line-of-sight raycast in the chase and of firing; run_to_target goes back to
    /// shooting below 0.75 of it, so below 3.75 units at the default 5.
    /// </summary>
    public float shootingDistance = 5;
    /// <summary>
    /// When the target is in clear sight yet farther than this, run_to_target ends the chase.
    /// </summary>
    public float brokenChaseDistance = 20;


    [SerializeField]
    private NavMeshAgent nmAgent;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private NMA_Walker walker;

    [SerializeField]
    private FaceAnimator faceAnimator;

    [SerializeField]
    private AlertDetector alertDetector;

    [Space]
    [SerializeField]
    private string debug_state = "";

    [Space]
    [SerializeField]
    private Transform restPoint;
    [SerializeField]
    private Transform sleepPoint;
    [SerializeField]
    private Transform fridgePoint;

    [SerializeField]
    private int sitNum;
    [SerializeField]
    private int sleepNum;
    [SerializeField]
    private int happyNum;

    [SerializeField]
    private GameObject sleepFX;

    /// <summary>
    /// Steps run in the order they are added: go_to_tv, look_tv, sleep, go_to_fridge, eat. Eat's
    /// end_func resets the list, so the routine loops.
    /// </summary>
    private List<TaskStep> passive = new List<TaskStep>();

    private TaskStep go_to_tv = new TaskStep();
    private TaskStep look_tv = new TaskStep();
    private TaskStep sleep = new TaskStep();
    private TaskStep go_to_fridge = new TaskStep();
    private TaskStep eat = new TaskStep();

    private List<TaskStep> chase = new List<TaskStep>();

    private TaskStep try_shot = new TaskStep();
    private TaskStep run_to_target = new TaskStep();

    private List<TaskStep> noise_alert = new List<TaskStep>();

    private TaskStep go_to_noise = new TaskStep();
    private TaskStep look_around = new TaskStep();

    /// <summary>
    /// Non-null only while a chase runs; Alert ignores new alerts while it is set, and ChaseFinish
    /// clears it.
    /// </summary>
    private AlertTarget currentTarget;

    private AlertTarget noiseTarget;

    [Space]
    public IK_Controller ikController;
    public Gun passiveGun;
    public Gun activeGun;

    public LayerMask obstaclesMask;

    /// <summary>
    /// Shared by every raycast here, so it holds only the result of the last cast.
    /// </summary>
    private RaycastHit hit;

    private List<TaskStep> current_behaviour; // current behaviour

    /// <summary>
    /// Shared by look_tv, sleep and eat; each of their start functions sets it back to 0.
    /// </summary>
    private float timer;

    private NoiseSource targetNoise;

    private Vector3 tmp_forward;

    /// <summary>
    /// Copy of the detector's sources taken when NoiseAlert switches lists; look_around clears it
    /// when the turn is done.
    /// </summary>
    private List<NoiseSource> noises = new List<NoiseSource>();

    void Start()
    {
        // This Start hides Character_Base.Start, so it switches the ragdoll off itself.
        OnStart();
        // The lists are filled here, so this must come before current_behaviour is set.
        InitBehaviour();

        current_behaviour = passive;

        // The Human starts with the passive gun shown and the hands' IK goals on its points.
        OffActiveGun();
    }

    /// <summary>
    /// OnEnable runs before Start on the first activation, when the lists are still empty; on later
    /// re-enables this ends a chase left open, restarts the routine from go_to_tv and turns the
    /// agent back on in case look_tv or sleep left it off.
    /// </summary>
    void OnEnable()
    {
        if (passive != null)
        {
            if (currentTarget != null)
            {
                ChaseFinish();
            }
            nmAgent.enabled = true;
            passive.ResetAll();
            current_behaviour = passive;
        }
    }
    void OnDisable()
    {
        sleepFX.gameObject.SetActive(false);
        alertDetector.gameObject.SetActive(false);
    }
    void Update()
    {
        // A dead Human runs no more steps.
        if (IsLife == false)
        {
            return;
        }

        current_behaviour.Process();
    }

    void InitBehaviour()
    {
        // Go to TV 
        go_to_tv.start_func = delegate
        {
            debug_state = "go_to_tv";
            walker.StartMovement(restPoint.position);

            // The detector turns on with this walk and stays on while watching TV; sleep turns it
            // off and sleep's end_func turns it back on.
            alertDetector.gameObject.SetActive(true);
        };

        go_to_tv.process_func = delegate
        {
            go_to_tv.complete = walker.DestinationIsReached();
        };

        // look_tv
        look_tv.start_func = delegate
        {
            animator.SetFloat("blend_idle", sitNum);

            // The agent is turned off so it does not move the transform placed on restPoint below;
            // it stays off through sleep until sleep's end_func.
            nmAgent.enabled = false;

            transform.position = restPoint.position;
            transform.rotation = restPoint.rotation;

            debug_state = "look_tv";
            timer = 0;
        };

        look_tv.process_func = delegate
        {
            timer += Time.deltaTime;
            // Sits for 30 seconds of accumulated frame time before sleep starts.
            look_tv.complete = timer >= 30;
        };

        // sleep
        sleep.start_func = delegate
        {
            debug_state = "sleep_start";

            // Placed directly on sleepPoint; the agent is still off from look_tv.
            transform.position = sleepPoint.position;
            transform.rotation = sleepPoint.rotation;

            animator.SetFloat("blend_idle", sleepNum);
            faceAnimator.SetEye(FaceAnimator.EyeExpressions.Relieved);
            faceAnimator.SetMouth(FaceAnimator.MouthExpressions.Confused);

            timer = 0;

            sleepFX.SetActive(true);

            alertDetector.gameObject.SetActive(false);
        };

        sleep.process_func = delegate
        {
            debug_state = "sleep_process";
            timer += Time.deltaTime;
            // Sleeps for 120 seconds; end_func undoes the face, effect and detector changes made
            // in start_func.
            sleep.complete = timer >= 120;
        };

        sleep.end_func = delegate
        {
            debug_state = "sleep_end";
            faceAnimator.SetEye(FaceAnimator.EyeExpressions.Default);
            faceAnimator.SetMouth(FaceAnimator.MouthExpressions.Default);

            animator.SetFloat("blend_idle", 0);

            sleepFX.SetActive(false);

            // The agent must be on again before go_to_fridge asks the walker for a path.
            nmAgent.enabled = true;

            alertDetector.gameObject.SetActive(true);
        };


        // go to fridge
        go_to_fridge.start_func = delegate
        {
            debug_state = "go_to_fridge";

            animator.SetFloat("blend_idle", 0);

            walker.StartMovement(fridgePoint.position);
        };

        go_to_fridge.process_func = delegate
        {
            go_to_fridge.complete = walker.DestinationIsReached();
        };

        // eat
        eat.start_func = delegate
        {
            debug_state = "eat";

            // The blend value is set before the trigger, so the action that fires uses the
            // happyNum variant.
            animator.SetFloat("blend_action", happyNum);
            animator.SetTrigger("action");

            timer = 0;
        };

        eat.process_func = delegate
        {
            timer += Time.deltaTime;
            eat.complete = timer >= 10;
        };

        eat.end_func = delegate
        {
            // Resetting the whole list sends the routine back to go_to_tv, which makes it loop.
            passive.ResetAll();
        };

        // passive list
        passive.Add(go_to_tv);
        passive.Add(look_tv);
        passive.Add(sleep);
        passive.Add(go_to_fridge);
        passive.Add(eat);

        // Chase
        try_shot.start_func = delegate
        {
            debug_state = "try_shot";

            // A chase can start while the agent is off from sitting or sleeping; turning it on
            // first lets PauseMovement set isStopped on an active agent.
            nmAgent.enabled = true;
            walker.PauseMovement();

            animator.SetFloat("blend_idle", 0);
            animator.SetFloat("blend_movement", 0);

            faceAnimator.SetEye(FaceAnimator.EyeExpressions.Angry);
            faceAnimator.SetMouth(FaceAnimator.MouthExpressions.Angry);

            // Switches to the active gun, so that activeGun can be aimed and fired below.
            OnActiveGun();
        };

        try_shot.process_func = delegate
        {
            //Target is destroyed
            if (!currentTarget.enabled)
            {
                ChaseFinish();
                return;
            }

            // Target is not on sight
            if (Physics.Raycast(transform.position + Vector3.up * 0.3f, currentTarget.transform.position - transform.position, out hit, shootingDistance, obstaclesMask))
            {
                // Something other than the target lies on the ray, cast from 0.3 above the feet
                // within shootingDistance, so the target is out of sight and the step is skipped
                // in favour of running.
                if (hit.collider.gameObject != currentTarget.gameObject)
                {
                    try_shot.Skip();
                    return;
                }
            }

            // Focus on target
            if (!transform.SmoothRotationToPoint(currentTarget.transform.position, Time.deltaTime * 10 * 8))
            {
                // The body turns toward the target at 80 times deltaTime; until that call reports
                // true, the step waits for later frames.
                return;
            }

            // Distance of try shot.
            if (transform.position.Distance(currentTarget.transform.position) < shootingDistance)
            {
                debug_state = "shooting distance correct";
                // The gun then turns toward the target's center point, and firing waits for this
                // too.
                if (!activeGun.transform.SmoothRotationToVector(currentTarget.center.position - activeGun.transform.position, Time.deltaTime * 5 * 10))
                {
                    return;
                }

                // The muzzle ray uses the bullet's own obstacle layers, so a shot is tried only
                // when the first thing a bullet would meet is the target. Returning keeps this
                // step running for further shots.
                if (Physics.Raycast(activeGun.muzzlePoint.position, activeGun.muzzlePoint.forward, out hit, shootingDistance, activeGun.bulletPrefab.obstaclesLayer))
                {
                    if (hit.collider.gameObject == currentTarget.gameObject)
                    {
                        activeGun.TryShoot();
                        return;
                    }
                }

                // The aimed ray met something else, or nothing, within range.
                try_shot.Skip();
            }
            else
            {
                // Out of range: run after the target.
                try_shot.Skip();
            }
        };

        // Run
        run_to_target.start_func = delegate 
        {
            debug_state = "run_to_target";

            // The walk goes to where the target stands now; process_func sends it there again each
            // time that point is reached, since the target may have moved.
            walker.StartMovement(currentTarget.transform.position);
        };

        run_to_target.process_func = delegate 
        {
            // The null and enabled checks are needed because ChaseFinish clears currentTarget
            // while this list may still be running; a target disabled meanwhile ends the chase.
            if (currentTarget != null)
            {
                if (currentTarget.enabled)
                {
                    if (Physics.Raycast(transform.position + Vector3.up * 0.3f, currentTarget.transform.position - transform.position, out hit, shootingDistance, obstaclesMask) && hit.collider.gameObject != currentTarget.gameObject)
                    {
                        // Out of sight: keep walking to the last point, and head for the target's
                        // new position once it is reached.
                        if (walker.DestinationIsReached()) 
                        {
                            walker.StartMovement(currentTarget.transform.position);
                        }
                        
                        return;
                    }
                    else
                    {
                        float distance = Vector3.Distance(transform.position, currentTarget.transform.position);

                        // The 0.75 factor leaves a margin, so the target is still inside
                        // shootingDistance when try_shot checks it. For example, with 5, a target
                        // 3.7 away restarts shooting and one 4 away does not.
                        if (distance < shootingDistance * 0.75f)
                        {
                            // Resetting both steps restarts the chase list at try_shot.
                            try_shot.Reset();
                            run_to_target.Reset();
                            return;
                        }
                        else if (distance > brokenChaseDistance)
                        {
                            ChaseFinish();
                            return;
                        }
                        else if (walker.DestinationIsReached()) 
                        {
                            walker.StartMovement(currentTarget.transform.position);
                        }
                    }
                }
                else
                {
                    ChaseFinish();
                }
            }
        };

        chase.Add(try_shot);
        chase.Add(run_to_target);

        // Go to noise
        go_to_noise.start_func = delegate 
        {
            animator.SetFloat("blend_idle", 0);
            animator.SetFloat("blend_movement", 0);

            // Walks to the nearest of the noises copied in NoiseAlert.
            targetNoise = transform.position.NearestMonobehaviour(noises.ToArray()) as NoiseSource;

            // The alert can arrive while the agent is off from sitting or sleeping.
            nmAgent.enabled = true;

            walker.StartMovement(targetNoise.transform.position);

            alertDetector.gameObject.SetActive(true);
        };

        go_to_noise.process_func = delegate
        {
            go_to_noise.complete = walker.DestinationIsReached();
        };

        // look_around

        look_around.start_func = delegate
        {
            // Facing at the start of the turn, used to measure how far the Human has spun.
            tmp_forward = transform.forward;
        };

        look_around.process_func = delegate
        {
            // Spins in place at 100 degrees per second about the vertical axis, so a full turn
            // takes about 3.6 seconds.
            transform.RotateAround(transform.position, Vector3.up, Time.deltaTime * 100);

            if (Mathf.Abs(Vector3.SignedAngle(tmp_forward, transform.forward, Vector3.up).NormalizeAngle()) > 350)
            {
                // When the turn ends, the remembered noises are dropped and control returns to the
                // passive routine at its first step.
                noises.Clear();

                look_around.complete = true;
                passive.ResetAll();
                current_behaviour = passive;
            }
        };

        noise_alert.Add(go_to_noise);
        noise_alert.Add(look_around);
    }

    /// <summary>
    /// Each of these two methods switches which gun is shown and moves both hands' IK goals onto
    /// that gun's points together.
    /// </summary>
    void OnActiveGun()
    {
        activeGun.gameObject.SetActive(true);
        passiveGun.gameObject.SetActive(false);

        ikController.UpdateIKGoal(AvatarIKGoal.LeftHand, activeGun.leftHandPoint, activeGun.leftHandPoint, 1);
        ikController.UpdateIKGoal(AvatarIKGoal.RightHand, activeGun.rightHandPoint, activeGun.rightHandPoint, 1);
    }

    void OffActiveGun()
    {
        activeGun.gameObject.SetActive(false);
        passiveGun.gameObject.SetActive(true);

        ikController.UpdateIKGoal(AvatarIKGoal.LeftHand, passiveGun.leftHandPoint, passiveGun.leftHandPoint, 1);
        ikController.UpdateIKGoal(AvatarIKGoal.RightHand, passiveGun.rightHandPoint, passiveGun.rightHandPoint, 1);
    }

    /// <summary>
    /// Starts a chase against the detector's target nearest the Human, unless a chase is already
    /// running or the detector holds no targets. The old list is reset before the switch, so it
    /// starts from its first step when it runs again.
    /// </summary>
    public void Alert()
    {
        if (currentTarget != null)
        {
            return;
        }

        if (alertDetector.CurrentTargets.Count > 0)
        {
            currentTarget = transform.position.NearestMonobehaviour(alertDetector.CurrentTargets.ToArray()) as AlertTarget;

            current_behaviour.ResetAll();
            current_behaviour = chase;
        }
    }

    /// <summary>
    /// Clearing currentTarget lets Alert start a new chase and makes run_to_target's null check
    /// stop. Both lists are reset, so the next chase begins at try_shot and the routine starts
    /// again at go_to_tv.
    /// </summary>
    void ChaseFinish()
    {
        currentTarget = null;

        chase.ResetAll();
        passive.ResetAll();
        current_behaviour = passive;

        faceAnimator.SetEye(FaceAnimator.EyeExpressions.Default);
        faceAnimator.SetMouth(FaceAnimator.MouthExpressions.Default);

        OffActiveGun();
    }

    public void StopAllFX()
    {
        // Undoes the sleep look and the idle and movement blends; NoiseAlert calls it before the
        // Human walks off.
        sleepFX.SetActive(false);

        animator.SetFloat("blend_idle", 0);
        animator.SetFloat("blend_movement", 0);

        faceAnimator.SetEye(FaceAnimator.EyeExpressions.Default);
        faceAnimator.SetMouth(FaceAnimator.MouthExpressions.Default);
    }

    public void NoiseAlert(NoiseDetector detector)
    {
        // Ignored during a chase or a noise check already running, so a chase keeps priority and a
        // second noise does not restart the walk. Otherwise the detector's current sources are
        // copied, because go_to_noise picks from them when it starts.
        if (current_behaviour != chase && current_behaviour != noise_alert)
        {
            StopAllFX();

            noise_alert.ResetAll();
            current_behaviour = noise_alert;

            noises.Clear();
            noises.AddRange(detector.CurrentTargets);
        }
    }
}
