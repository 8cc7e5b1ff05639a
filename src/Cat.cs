/*
 * Drives a cat that never fights through two task lists. The passive list walks to and uses the
 * food, sleep and toilet points in turn. The escape list plays a scare reaction, runs to a random
 * hiding point and waits there for a set time. Update hands the active list to Process every
 * frame, and the public Alert method switches the cat into escape. Every timed step shares one
 * timer field, and the escape steps share the chosen hiding point and the aggressors taken from
 * the AlertDetector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Cat : Character_Base
{
    /// <summary>
    /// These are NavMeshAgent speeds. go_to_eat sets normalSpeed and the reaction step sets
    /// escapeSpeed, so the escape speed stays in effect until go_to_eat starts again.
    /// </summary>
    public float normalSpeed = 3;
    public float escapeSpeed = 5;
    public float secureDistance = 10;
    /// <summary>
    /// Seconds the cat stays at a hiding point before it goes back to the passive routine.
    /// </summary>
    public float hiddenTimeSec = 10;

    [Space, SerializeField] private Animator animator;
    [SerializeField] private NavMeshAgent nmAgent;
    [SerializeField] private NMA_Walker walker;
    [SerializeField] private AlertDetector alertDetector;

    /// <summary>
    /// These are the candidate hiding places for the escape run. The list must hold at least one
    /// point, because the pick indexes a copy of it.
    /// </summary>
    [SerializeField] private List<Transform> hiddenPoints;

    [SerializeField] private GameObject sleepFX;
    [SerializeField] private GameObject eatFX;
    [SerializeField] private GameObject toiletFX;
    [SerializeField] private GameObject scaredFX;

    [Space, SerializeField] private Transform sleepPoint;
    [SerializeField] private Transform eatPoint;
    [SerializeField] private Transform toiletPoint;
    [Space] public LayerMask obstaclesMask;


    /// <summary>
    /// The list processed each frame. It is compared by reference with passive and escape to tell
    /// which behaviour is running.
    /// </summary>
    List<TaskStep> current_behaviour;
    /// <summary>
    /// Elapsed seconds for the active timed step. Each timed step sets it to zero when it starts.
    /// </summary>
    float timer;

    [Space, SerializeField] string debug_state = "";

    void Start()
    {
        // This Start hides Character_Base.Start, so it switches the ragdoll off itself.
        OnStart();
        InitBehaviour();
        current_behaviour = passive;
    }

    /// <summary>
    /// On re-enable, the agent is switched back on, because sleep and toilet turn it off. The
    /// passive routine then restarts from its first step.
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

    /// <summary>
    /// Hides every effect and the alert detector, so none of them stays visible while the cat is
    /// disabled.
    /// </summary>
    private void OnDisable()
    {
        sleepFX.gameObject.SetActive(false);
        eatFX.gameObject.SetActive(false);
        toiletFX.gameObject.SetActive(false);
        scaredFX.gameObject.SetActive(false);
        alertDetector.gameObject.SetActive(false);
    }

    void Update()
    {
        current_behaviour.Process();
    }

    #region Behaviour

    List<TaskStep> escape = new List<TaskStep>();
    TaskStep reaction = new TaskStep();
    TaskStep run_to_hidden_place = new TaskStep();
    TaskStep sit_hidden_place = new TaskStep();

    List<TaskStep> passive = new List<TaskStep>();

    TaskStep go_to_eat = new TaskStep();
    TaskStep eat = new TaskStep();
    TaskStep go_to_sleep = new TaskStep();
    TaskStep sleep = new TaskStep();
    TaskStep go_to_toilet = new TaskStep();
    TaskStep toilet = new TaskStep();

    /// <summary>
    /// Fills both lists once, from Start. Each step gets a start function and a per-frame process
    /// function that sets complete when the step is done; toilet also gets an end function. Steps
    /// are added in the order they are meant to run.
    /// </summary>
    void InitBehaviour()
    {
        #region Passive_Behaviour

        {
            go_to_eat.start_func = () =>
            {
                nmAgent.speed = normalSpeed;
                walker.StartMovement(eatPoint.transform.position);
                // The detector is on while the cat walks and eats, and off while it sleeps.
                alertDetector.gameObject.SetActive(true);
            };
            go_to_eat.process_func = () =>
            {
                go_to_eat.complete = walker.DestinationIsReached();
            };
            eat.start_func = () =>
            {
                // The cat turns to face the way the eat point faces, then eats for 5 seconds of
                // accumulated frame time.
                walker.LookAtVector(eatPoint.forward);
                eatFX.SetActive(true);
                timer = 0;
            };
            eat.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer >= 5)
                {
                    eat.complete = true;
                    eatFX.SetActive(false);
                }
            };
            go_to_sleep.start_func = () =>
            {
                walker.StartMovement(sleepPoint.transform.position);
            };
            go_to_sleep.process_func = () =>
            {
                go_to_sleep.complete = walker.DestinationIsReached();
            };
            sleep.start_func = () =>
            {
                // The agent is disabled first so it does not override the position and rotation
                // copied from the sleep point. It is re-enabled when the 5 seconds end.
                nmAgent.enabled = false;
                transform.position = sleepPoint.transform.position;
                transform.rotation = sleepPoint.transform.rotation;
                sleepFX.SetActive(true);
                timer = 0;
                alertDetector.gameObject.SetActive(false);
            };
            sleep.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer >= 5)
                {
                    sleep.complete = true;
                    sleepFX.SetActive(false);
                    nmAgent.enabled = true;
                    alertDetector.gameObject.SetActive(true);
                }
            };

            go_to_toilet.start_func = () =>
            {
                walker.StartMovement(toiletPoint.transform.position);
            };
            go_to_toilet.process_func = () =>
            {
                go_to_toilet.complete = walker.DestinationIsReached();
            };
            toilet.start_func = () =>
            {
                // As with sleep, the agent is off while the cat is snapped onto the toilet point.
                // Unlike sleep, the detector stays on.
                nmAgent.enabled = false;
                transform.position = toiletPoint.transform.position;
                transform.rotation = toiletPoint.transform.rotation;
                toiletFX.SetActive(true);
                timer = 0;
            };
            toilet.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer >= 5)
                {
                    toilet.complete = true;
                    toiletFX.SetActive(false);
                    nmAgent.enabled = true;
                }
            };
            // Resetting passive after its last step makes the routine loop through eat, sleep and
            // toilet again.
            toilet.end_func = () =>
            {
                passive.ResetAll();
            };

            passive.Add(go_to_eat);
            passive.Add(eat);
            passive.Add(go_to_sleep);
            passive.Add(sleep);
            passive.Add(go_to_toilet);
            passive.Add(toilet);
        }
        #endregion

        #region Escape_Scenario

        {
            reaction.start_func = () =>
            {
                // Clears whichever activity effect was showing and re-enables the agent, since the
                // alert may have interrupted sleep or toilet while the agent was off.
                sleepFX.gameObject.SetActive(false);
                eatFX.gameObject.SetActive(false);
                toiletFX.gameObject.SetActive(false);
                nmAgent.enabled = true;
                nmAgent.speed = escapeSpeed;

                scaredFX.SetActive(true);
                timer = 0;

                AudioManager2.main.PlayAudioInWorld("cat-reaction", AudioType.World, transform.position);
            };
            // The scare lasts 2 seconds before the run begins.
            reaction.process_func = () =>
            {
                timer += Time.deltaTime;
                if (timer >= 2f)
                {
                    reaction.complete = true;
                    scaredFX.SetActive(false);
                }
            };

            run_to_hidden_place.start_func = () =>
            {
                nmAgent.enabled = true;
                alertDetector.meshRenderer.enabled = true;

                // Hiding points are drawn without repeats from a work list that refills from
                // hiddenPoints only when it is empty. With three points, three runs use each point
                // once before any repeats.
                if (hiddenPointsWorkList.Count == 0)
                    hiddenPointsWorkList.AddRange(hiddenPoints);

                targetHiddenPlace = hiddenPointsWorkList[Random.Range(0, hiddenPointsWorkList.Count)];
                hiddenPointsWorkList.Remove(targetHiddenPlace);
                walker.StartMovement(targetHiddenPlace.position);
            };
            run_to_hidden_place.process_func = () =>
            {
                // On arrival the cat checks its line of sight to the aggressors. If none is
                // visible, the run completes. Otherwise the step is reset, so it starts over and
                // picks another point.
                if (walker.DestinationIsReached())
                {
                    if (AgressorsContacted() == false)
                    {
                        run_to_hidden_place.complete = true;
                    }
                    else
                    {
                        run_to_hidden_place.Reset();
                    }

                }
            };
            sit_hidden_place.start_func = () =>
            {
                timer = 0;
                alertDetector.meshRenderer.enabled = false;
                transform.rotation = targetHiddenPlace.rotation;
            };
            sit_hidden_place.process_func = () =>
            {
                timer += Time.deltaTime;
                // After hiddenTimeSec (10 by default), the escape list is reset and the cat
                // returns to passive. Alert already reset passive when it switched away, so the
                // routine restarts at go_to_eat.
                if (timer >= hiddenTimeSec)
                {
                    escape.ResetAll();
                    current_behaviour = passive;
                    alertDetector.meshRenderer.enabled = true;
                    // Cleared here because Alert's entry path appends to this list without
                    // clearing it.
                    agressors.Clear();
                }
            };

            escape.Add(reaction);
            escape.Add(run_to_hidden_place);
            escape.Add(sit_hidden_place);
        }
        #endregion
    }

    List<Transform> hiddenPointsWorkList = new List<Transform>();
    Transform targetHiddenPlace;

    /// <summary>
    /// Targets the AlertDetector reported when the alert came in. They are used for the
    /// line-of-sight check on arrival.
    /// </summary>
    List<AlertTarget> agressors = new List<AlertTarget>();

    /// <summary>
    /// If the cat is already escaping, this refreshes the aggressors, restarts escape and skips the
    /// reaction, so the cat runs straight to a new point. Otherwise it resets the running list,
    /// pauses the walker and starts escape from its reaction step.
    /// </summary>
    public void Alert()
    {
        if (current_behaviour == escape)
        {
            agressors.Clear();
            agressors.AddRange(alertDetector.CurrentTargets);
            escape.ResetAll();
            reaction.Skip();
        }
        else
        {
            if (current_behaviour != null)
                current_behaviour.ResetAll();
            walker.PauseMovement();
            current_behaviour = escape;
            escape.ResetAll();
            agressors.AddRange(alertDetector.CurrentTargets);
        }
    }

    /// <summary>
    /// Returns true if any enabled aggressor is directly visible. A ray from the cat toward the
    /// aggressor's center, up to 20 units against obstaclesMask, must first hit that aggressor's
    /// own object. An aggressor therefore counts only if its collider is on a layer in
    /// obstaclesMask.
    /// </summary>
    private bool AgressorsContacted()
    {
        bool agressor_contacted = false;
        for (int i = 0; i < agressors.Count; i++)
        {
            RaycastHit hit;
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
    /// Empty override: hits have no effect on the cat.
    /// </summary>
    public override void Hit(float damage, Vector3 pos, Vector3 vectorHit)
    {
    }
    #endregion
}
