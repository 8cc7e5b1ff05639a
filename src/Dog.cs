/*
 * Runs a guard dog through three task lists. The passive list patrols four random security points,
 * eats and sleeps, then loops. The attack list chases the nearest active aggressor and bites it
 * every 2 seconds while it stays in range. The noise list walks to the nearest noise and spins on
 * the spot. Update processes the current list each frame; Alert switches into attack and
 * NoiseAlert into the noise investigation. The steps share the timer, counter, current target and
 * aggressor list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Dog : Character_Base
{
    public NavMeshAgent nmAgent;
    public NMA_Walker walker;

    public Transform eatPoint;
    public GameObject eatFX;

    public Transform sleepPoint;
    public GameObject sleepFX;

    public List<Transform> securityPoints = new List<Transform>();

    /// <summary>
    /// Noise emitter that is switched on while the dog chases. While it is active, Update plays the
    /// bark sound.
    /// </summary>
    public NoiseSource myNoise;
    public LayerMask obstaclesMask;

    public AlertDetector alertDetector; 
    /// <summary>
    /// The chase completes when the dog is closer than this to its target, and make_attack keeps
    /// biting only while the target stays closer than this.
    /// </summary>
    public float attackDistance = 0.5f;

    List<TaskStep> current_behaviour;
    Transform currentSecurityPoint;
    float timer = 0;
    /// <summary>
    /// Number of finished stops at security points in the current patrol.
    /// </summary>
    int counter = 0;
    AlertTarget currentTarget;

    [Space, SerializeField] string debug_state = "";

    void Start()
    {
        // This Start hides Character_Base.Start, so it switches the ragdoll off itself.
        OnStart();
        InitBehaviour();
        current_behaviour = passive;
    }

    /// <summary>
    /// On re-enable, the agent is switched back on, because sleep turns it off. The passive routine
    /// then restarts from presecurity.
    /// </summary>
    private void OnEnable()
    {
        if (passive != null)
        {
            nmAgent.enabled = true;
            passive.ResetAll();
            current_behaviour = passive;
        }
    }

    private void OnDisable()
    {
        sleepFX.gameObject.SetActive(false);
        eatFX.gameObject.SetActive(false);
        alertDetector.gameObject.SetActive(false);
    }

    void Update()
    {
        current_behaviour.Process();
        // Plays dog-1 on every frame in which myNoise is active. That lasts from the start of the
        // chase until the target is reached or presecurity runs.
        if (enabled && myNoise.isActiveAndEnabled)
        {
            AudioManager2.main.PlayAudioInWorld("dog-1", AudioType.World, transform.position);
        }
    }

    #region Behaviour

    List<TaskStep> passive = new List<TaskStep>();

    TaskStep presecurity = new TaskStep();
    TaskStep security = new TaskStep();

    TaskStep go_to_eat = new TaskStep();
    TaskStep eat     = new TaskStep();

    TaskStep go_to_sleep  = new TaskStep();
    TaskStep sleep      = new TaskStep();

    List<TaskStep> attack = new List<TaskStep>();

    TaskStep chase = new TaskStep();
    TaskStep make_attack = new TaskStep();

    List<TaskStep> noise_alert = new List<TaskStep>();

    TaskStep go_to_noise = new TaskStep();
    TaskStep look_around = new TaskStep();

    /// <summary>
    /// Filled from securityPoints only when empty. Picks are never removed, so the same point can
    /// come up twice in a row.
    /// </summary>
    List<Transform> securityPoints_WorkList = new List<Transform>();

    void InitBehaviour()
    {
        #region Passive_Behaviour
        {
            // This step has no start function. On its first process call it resets the stop
            // counter, turns on the detector, silences the noise and completes immediately.
            presecurity.process_func = () =>
            {
                debug_state = "presecurity";
                counter = 0;
                presecurity.complete = true;
                alertDetector.gameObject.SetActive(true);
                myNoise.gameObject.SetActive(false);
            };
            security.start_func = () =>
            {
                debug_state = "security";
                if (securityPoints_WorkList.Count == 0)
                    securityPoints_WorkList.AddRange(securityPoints);

                currentSecurityPoint = securityPoints_WorkList[Random.Range(0, securityPoints_WorkList.Count)];
                walker.StartMovement(currentSecurityPoint.position);
                timer = 0;
            };
            // Idle time counts only after the dog has arrived and the turn toward the point's
            // facing reports done. After more than 5 seconds a stop is counted. Below 4 stops the
            // step is reset to start over at a new point; the fourth stop completes it.
            security.process_func = () =>
            {
                if (walker.DestinationIsReached() && transform.SmoothRotationToVector(currentSecurityPoint.forward.ToY(0), Time.deltaTime * 300))
                {
                    timer += Time.deltaTime;
                    if (timer > 5)
                    {
                        counter++;
                        if (counter >= 4)
                        {
                            security.complete = true;
                        }
                        else
                        {
                            security.Reset();
                        }
                    }
                }
            };
            go_to_eat.start_func = () =>
            {
                debug_state = "go_to_eat";
                walker.StartMovement(eatPoint.position);
            };
            go_to_eat.process_func = () =>
            {
                // Completes only once the dog has arrived and finished turning to face the way the
                // eat point faces.
                go_to_eat.complete = walker.DestinationIsReached() && transform.SmoothRotationToVector(eatPoint.forward.ToY(0), Time.deltaTime * 200);
            };

            eat.start_func = () =>
            {
                debug_state = "eat";
                eatFX.SetActive(true);
                timer = 0;
            };
            eat.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer > 10f)
                {
                    eatFX.SetActive(false);
                    eat.complete = true;
                }
            };

            go_to_sleep.start_func = () =>
            {
                debug_state = "go_to_sleep";
                walker.StartMovement(sleepPoint.position);
            };
            go_to_sleep.process_func = () =>
            {
                go_to_sleep.complete = walker.DestinationIsReached();
            };

            sleep.start_func = () =>
            {
                debug_state = "sleep";
                sleepFX.SetActive(true);
                timer = 0;
                // The agent is off while the dog lies down, so the sleep point's rotation is
                // applied directly. The detector is also off while it sleeps.
                nmAgent.enabled = false;
                transform.rotation = sleepPoint.rotation;
                alertDetector.gameObject.SetActive(false);
            };
            sleep.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer > 10f)
                {
                    sleepFX.SetActive(false);
                    sleep.complete = true;
                    // Keeps only the yaw, so the dog stands upright after taking the sleep
                    // rotation. Then it resets passive so the routine loops from presecurity.
                    transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
                    nmAgent.enabled = true;
                    alertDetector.gameObject.SetActive(true);
                    passive.ResetAll();
                }
            };

            passive.Add(presecurity);
            passive.Add(security);
            passive.Add(go_to_eat);
            passive.Add(eat);
            passive.Add(go_to_sleep);
            passive.Add(sleep);

            #endregion
        }

        #region Attack_Scenario

        {
            chase.start_func = () =>
            {
                debug_state = "chase";
                eatFX.SetActive(false);
                sleepFX.SetActive(false);
                nmAgent.enabled = true;
                myNoise.gameObject.SetActive(true);

                // Targets the nearest of the aggressors returned by ActiveList. With none, the dog
                // goes straight back to a reset passive routine.
                currentTarget = (transform.position.NearestMonobehaviour(agressors.ActiveList().ToArray()) as AlertTarget);
                if(currentTarget != null)
                {
                    walker.StartMovement(currentTarget.transform.position);
                }
                else
                {
                    passive.ResetAll();
                    current_behaviour = passive;
                }
            };
            chase.process_func = () =>
            {
                // Acts only once the walker reports arrival. Within attackDistance the chase
                // completes. In every case the path is then renewed: toward the current target if
                // it is still visible, otherwise toward the first other visible aggressor. If no
                // aggressor is visible, the dog returns to passive.
                if (currentTarget != null && walker.DestinationIsReached())
                {
                    if (Vector3.Distance(transform.position, currentTarget.transform.position) < attackDistance)
                    {
                        chase.complete = true;
                        myNoise.gameObject.SetActive(false);
                    }

                    if(AgressorContacted(currentTarget))
                    {
                        walker.StartMovement(currentTarget.transform.position);
                    }
                    else
                    {
                        for (int i = 0; i < agressors.Count; i++)
                        {
                            if (agressors[i] != null && agressors[i].enabled && AgressorContacted(agressors[i]))
                            {
                                currentTarget = agressors[i];
                                walker.StartMovement(currentTarget.transform.position);
                                return;
                            }
                        }
                        passive.ResetAll();
                        current_behaviour = passive;
                    }
                }
            };

            make_attack.start_func = () =>
            {
                debug_state = "make_attack";
                // Starting at 2 makes the first process call go past the threshold, so the first
                // bite lands at once and later bites come every 2 seconds.
                timer = 2;
            };
            make_attack.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer > 2)
                {
                    timer = 0;
                    // Once the target is out of reach or gone the attack list restarts from chase,
                    // without a bite.
                    if (!(currentTarget.enabled && Vector3.Distance(transform.position, currentTarget.transform.position) < attackDistance))
                    {
                        attack.ResetAll();
                        return;
                    }
                    if (currentTarget.gameObject.TryGetComponent(out Character_Base ch))
                    {
                        // Deals 0.1 damage at the target's center, with the direction running from
                        // the dog to that center.
                        ch.Hit(0.1f, currentTarget.center.position, currentTarget.center.position - transform.position);
                    }
                }
            };

            attack.Add(chase);
            attack.Add(make_attack);

            #endregion
        }
        #region Noise_Scenario

        {
            go_to_noise.start_func = () =>
            {
                // Heads for the nearest of the noises collected by NoiseAlert. The agent is
                // re-enabled because the dog may have been asleep.
                currentNoise = (transform.position.NearestMonobehaviour(noises.ToArray()) as NoiseSource);
                nmAgent.enabled = true;
                walker.StartMovement(currentNoise.transform.position);
                alertDetector.gameObject.SetActive(true);
            };
            go_to_noise.process_func = () =>
            {
                go_to_noise.complete = walker.DestinationIsReached();
            };

            look_around.start_func = () =>
            {
                // Stores the facing at the start, to measure how far the dog has turned.
                tmp_forward = transform.forward;
            };
            look_around.process_func = () =>
            {
                // Spins at 100 degrees a second around the vertical axis. Once the normalized
                // angle from the stored facing exceeds 350, the noises are cleared and passive
                // restarts.
                transform.RotateAround(transform.position, Vector3.up, Time.deltaTime * 100);
                if (Mathf.Abs(Vector3.SignedAngle(tmp_forward, transform.forward, Vector3.up).NormalizeAngle()) > 350)
                {
                    noises.Clear();
                    look_around.complete = true;
                    passive.ResetAll();
                    current_behaviour = passive;
                }
            };

            noise_alert.Add(go_to_noise);
            noise_alert.Add(look_around);

            #endregion
        }
    }

    /// <summary>
    /// Ignored while the dog is already attacking, so a running chase keeps its target. Otherwise
    /// the attack list restarts with the detector's current targets.
    /// </summary>
    public void Alert()
    {
        if (current_behaviour == attack)
            return;

        attack.ResetAll();
        current_behaviour = attack;
        agressors.Clear();
        agressors.AddRange(alertDetector.CurrentTargets);
    }

    private bool AgressorsContacted()
    {
        bool agressor_contacted = false;
        for (int i = 0; i < agressors.Count; i++)
        {
            RaycastHit hit = default;
            if (agressors[i].enabled && Physics.Raycast(transform.position, agressors[i].center.transform.position - transform.position, out hit, 20, obstaclesMask))
            {
                if (hit.collider.gameObject == agressors[i].gameObject)
                {
                    agressor_contacted = true;
                }
            }
        }
        return agressor_contacted;
    }

    /// <summary>
    /// Returns true only if the target is enabled and a ray from the dog toward its center, up to
    /// 20 units on obstaclesMask, first hits the target's own object.
    /// </summary>
    private bool AgressorContacted(AlertTarget target)
    {
        RaycastHit hit = default;
        if (target.enabled && Physics.Raycast(transform.position, target.center.transform.position - transform.position, out hit, 20, obstaclesMask))
        {
            if (hit.collider.gameObject == target.gameObject)
            {
                return true;
            }
        }
        return false;
    }

    List<AlertTarget> agressors             = new List<AlertTarget>();
    List<NoiseSource> noises = new List<NoiseSource>();
    NoiseSource currentNoise;
    Vector3 tmp_forward;

    /// <summary>
    /// Starts an investigation only when the dog is neither attacking nor already investigating; a
    /// noise during either is ignored. The noise list is replaced with the detector's current
    /// targets.
    /// </summary>
    public void NoiseAlert(NoiseDetector detector)
    {
        if (current_behaviour != attack && current_behaviour != noise_alert)
        {
            sleepFX.SetActive(false);
            eatFX.SetActive(false);
            noise_alert.ResetAll();
            current_behaviour = noise_alert;
            noises.Clear();
            noises.AddRange(detector.CurrentTargets);
        }
    }

    /// <summary>
    /// Empty override: hits have no effect on the dog.
    /// </summary>
    public override void Hit(float damage, Vector3 pos, Vector3 vectorHit)
    {
    }
    #endregion
}
